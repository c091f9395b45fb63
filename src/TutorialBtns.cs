/*
 * Drives tutorial hints from one button and several trigger zones, and each instance acts on the
 * first flag set, in the order checked. Entering a zone shows a hint, collects the key or saves
 * tutorial completion. Update then hides the turn hints once the player faces toAngl, and the jump
 * hint once the player rises more than one unit above its starting height.
 */
using UnityEngine;

public class TutorialBtns : MonoBehaviour {
	public bool StartTut;
	public bool EndRunColid;
	public bool StartTrnRight;
	public bool StartTrnLeft;
	public bool Key;
	public bool NxtLvl;
	public bool Jump;
	public GameObject ParentObj;
	public GameObject RunTut;
	public GameObject RightTut;
	public GameObject LeftTut;
	public GameObject JumpTut;
	public Transform PlayerTr;
	public Manager3D manager;
	public int toAngl;
	bool Used;
	bool ChkAngle;
	bool JumpS;
	float Ypos;

	void Start(){
		if(Jump){
			Ypos = PlayerTr.position.y;
		}
	}


	void OnMouseDown(){
		if(StartTut){
			ParentObj.SetActive(false);
			RunTut.SetActive(true);
		}
	}
			
	void OnTriggerEnter(Collider other){
		// Used is set after the first entry by any collider, so each zone fires only once, even
		// when no flag matches.
		if (!Used) {
			if(EndRunColid){
				RunTut.SetActive(false);
			}else if (StartTrnRight) {
				if(JumpTut){
				JumpTut.SetActive(false);
				}
				RightTut.SetActive (true);
				ChkAngle = true;
			} else if (StartTrnLeft) {
				if(JumpTut){
				JumpTut.SetActive(false);
				}
				LeftTut.SetActive (true);
				ChkAngle = true;
			} else if(Jump){
				JumpTut.SetActive(true);
				JumpS = true;
			} else if(Key){
				manager.KeyCollected();
				manager.KeyFx.Play();
				ParentObj.SetActive(false);
			}else if(NxtLvl){
				PlayerPrefs.SetInt("TutInit",1);
			}
			Used = true;
		}
	}

	void Update(){
		if (ChkAngle) {
			// The yaw is rounded to whole degrees, so the player must settle on the exact target:
			// 89.6 rounds to 90 and matches a toAngl of 90.
			if ( Mathf.RoundToInt(PlayerTr.eulerAngles.y) == toAngl) {
				ChkAngle = false;
				if(JumpTut){
				JumpTut.SetActive(false);
				}
				RightTut.SetActive (false);
				LeftTut.SetActive (false);
			}
		}
		if (JumpS) {
			if (PlayerTr.position.y - Ypos > 1) {
				JumpS = false;
				JumpTut.SetActive (false);
				RightTut.SetActive (false);
				LeftTut.SetActive (false);
			}
		}
	}

}
