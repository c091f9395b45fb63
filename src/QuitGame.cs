/*
 * One click handler serves three roles picked by flags, checked in this order: close the parent,
 * open a link, or quit. In the link role, enabling the object takes the ad sprite and the address
 * from the object tagged as the custom ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitGame : MonoBehaviour {
	public   DownloadAds dowloadAdsSC;
	public GameObject Parent;
	public bool Close;
	public bool GotoLink;
	public bool Quit;
	public Image AdImg;
	void  OnEnable(){
		if(GotoLink){
			GameObject CstoAdOBJ = GameObject.FindWithTag ("CustomAd");
			if (CstoAdOBJ) {
				dowloadAdsSC =  GameObject.FindWithTag ("CustomAd").GetComponent <DownloadAds >(); 
				AdImg.sprite = dowloadAdsSC.AdsSprite;
			}
		}
	}
	void OnMouseDown(){
	if (Close) {
			Parent.SetActive(false);
		}else if(GotoLink){
			// Nothing opens when no ad script was found or assigned.
			if(dowloadAdsSC){
				// An empty downloaded address falls back to a fixed store page.
				if(dowloadAdsSC.AppUrl != string.Empty){
					Application.OpenURL(dowloadAdsSC.AppUrl);
				}else{
			 		Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
				}

			}
		}else if (Quit) {
				Application.Quit();
	        	print("quit");
		}
	}
}
