/*
 * Keeps one persistent ad object across scenes and downloads a semicolon-separated config text
 * from LinkTxtFile. It picks Unity Ads or AdMob from that text and, when a custom ad is enabled,
 * loads its image into a sprite. OnSceneLoaded initializes a provider instead if the text was
 * never parsed and the active scene is not Intro.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System;
using UnityEngine.Events;
public class DownloadAds : MonoBehaviour {

	public string LinkTxtFile;

	public string AdImgLink;

	public bool ImgDownloaded;

	public static  bool UsingUnityAds;

	WWW www;
	WWW www2;
	public bool AdAvailable;

	public string AppUrl;

	public string AdProvider;

	public Sprite AdsSprite;

	public GameObject AdsShow;

	public Image adImage;
    public GameObject AdP;

    public  static  bool CustomAd;

    string[] Params;

    bool TxtDownloaded;

    public AdmobSC Admobads;

    public UnityAdsSC UnityAds;

    void Awake() {
        // The first instance claims the static flag and keeps its object; later instances destroy
        // theirs.
        if (!CustomAd)
        {
            name = "CutomAds";
            CustomAd = true;
        } else
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this);
    }
   
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Scene They = SceneManager.GetActiveScene();

        
            // Non-short-circuit & evaluates both sides; if parsing never set AdProvider, the else
            // branch picks AdMob.
            if (!TxtDownloaded & They.name!="Intro")
            {
                print("Innininisnfiosdnfiosdfsdf-------------");
                TxtDownloaded = true;
                if (AdProvider == "Unity")
                {
                    UnityAds.InitializedAds();
                }
                else
                {
                    Admobads.InitilizeAds();
                }
            }
        
    }
    IEnumerator Start () {

		using(WWW www2= new WWW(LinkTxtFile)){
			
			// Wait for download to complete
			
			yield return www2;

            if (string.IsNullOrEmpty(www2.error))
            {
                try
                {
                    // Field 0 must be OK; fields 1 to 4 are key|value pairs giving ad on/off,
                    // provider, image link and app URL. Fields 3 and 4 are read only when field
                    // 1's value is 1. A missing field or pipe throws and is caught below, leaving
                    // AdAvailable false.
                    Params = www2.text.Split(';');
                    if (Params[0] == "OK")
                    {
                        if (Params[1].Split('|')[1] == "1")
                        {

                            AdAvailable = true;
                            AdImgLink = Params[3].Split('|')[1];
                            AppUrl = Params[4].Split('|')[1];
                        }

                        AdProvider = Params[2].Split('|')[1];
                        TxtDownloaded = true;



                        if (AdProvider == "Unity")
                        {
                            UsingUnityAds = true;
                            UnityAds.InitializedAds();
                        }
                        else
                        {
                            Admobads.InitilizeAds();
                        }

                    }
                  
                }catch(Exception E)
                {
                    AdAvailable = false;
                    print(E);
                }

            }
		}

		// Runs only after a parse that enabled the ad; a failed image download leaves
		// ImgDownloaded false.
		if (AdAvailable) {
		using (WWW www = new WWW(AdImgLink)) {

			// Wait for download to complete

			yield return www;
				if(string.IsNullOrEmpty(www.error)){
			// The sprite spans the whole texture, with its pivot at the bottom-left corner and 100
			// pixels per unit.
			AdsSprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector3 (0.0f,0.0f,0.0f),100.0f);
			ImgDownloaded = true;
				}
		}
		}
		}
}
