/*
 * Clicking the agree button saves a privacy flag and hides the panel, while other buttons show it.
 */
using UnityEngine;

public class PrivacyCS : MonoBehaviour {
	public bool AgreeBtn;
	public bool MainP;
	public GameObject PrivacyP;

	void Awake(){
	}


	void OnMouseDown(){
		if (AgreeBtn) {
			PlayerPrefs.SetInt ("Privacy",4);
			PrivacyP.SetActive ( false);
		}else{
			PrivacyP.SetActive (true);
		}

	}
}
