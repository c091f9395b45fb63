/*
 * Keeps a single ad controller alive across scenes, and later copies are destroyed in Awake. After
 * each scene load it finds that scene's manager and, if DownloadAds allows Unity Ads, waits for an
 * ad and shows it. Unless ad removal was bought, that happens on loads that follow a non-intro
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

using UnityEngine;
using UnityEngine.SceneManagement;

public class UnityAdsSC : MonoBehaviour
{
	
	
	public bool BackFromMaze;
	public	Manager3D  manager3D;
	public MultiMenue MultimenuM;
	private static UnityAdsSC UnityAdInstance = null;
	void Awake(){
		if (UnityAdInstance == null){   //Check if Thers is an Instance of this Script
			gameObject.name = "UnityAdssSC";
			UnityAdInstance = this;
		
			} else {  //Destroy this script if Theres Already An Instance 
				
			Destroy(gameObject);
																
			}
	// The surviving instance must persist so that its sceneLoaded subscription keeps firing.
	DontDestroyOnLoad(this);	
	}
public void InitializedAds(){
	
	if(!Advertisement.isInitialized){
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");	
	}
}
	void OnEnable(){
	SceneManager.sceneLoaded += OnSceneLoaded;
		}
	void OnDisable(){
	SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
{
	GameObject ObjM3D = GameObject.FindGameObjectWithTag ("Manager3D");
	if (ObjM3D) {
		manager3D = ObjM3D.GetComponent<Manager3D> ();
	} else {
		GameObject MultiMenuM = GameObject.FindGameObjectWithTag ("MultiMenuMgr");
		if (MultiMenuM) {
			MultimenuM = MultiMenuM.GetComponent<MultiMenue> ();
		}
	}
		if (DownloadAds.UsingUnityAds) {
			ShowAd ();
	
		}
}
public void ShowAd(string AdTyep ="video",bool shownow =false){
		if (AdTyep == null) {
			AdTyep = "video";
		}
		StartCoroutine(ShowAdWhenReady(AdTyep,shownow));
}
	IEnumerator ShowAdWhenReady(string AdTyep , bool shownow) {
		// The readiness check runs once per frame with no time limit.
		while (! Advertisement.IsReady(AdTyep))
			yield return null;
		if(PlayerPrefs.GetInt("plyrads") != 3331){
			Scene scene = SceneManager.GetActiveScene ();
			if(BackFromMaze || shownow){
				// & binds tighter than ||, so shownow skips the multiplayer scene exclusion.
				if (scene.name != "IntroMultiPlayer" & scene.name != "MultiPlayer3D" || shownow) {
					if (AdTyep != null) {
						ShowOptions options = new ShowOptions {
							resultCallback = HandleShowResult
						};
						Advertisement.Show (AdTyep, options);
					} else {
						Advertisement.Show ();
					}

					if (BackFromMaze & !shownow) {
						BackFromMaze = false;
					}
				}
			}
			// Leaving a maze scene sets the flag, so returning to Intro shows the ad, and Intro
			// clears it again.
			if (scene.name != "Intro" & scene.name != "IntroMultiPlayer" ) {
				BackFromMaze = true;

			}else{
				BackFromMaze = false;
			}

		}else if(AdTyep == "rewardedVideo") {
			ShowOptions options = new ShowOptions {
				resultCallback = HandleShowResult
			};
			Advertisement.Show (AdTyep, options);
		}
	}
	private void HandleShowResult(ShowResult result)
	{
		// The reward goes to the 3D manager if one is present, otherwise to the multiplayer menu;
		// only a finished view grants it.
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			if(manager3D){
				manager3D.RewAd = true;
			}else if(MultimenuM){
		
			MultimenuM.RewAd = true;
			}
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
	}
}
