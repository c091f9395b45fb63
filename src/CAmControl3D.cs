/*
 * Moves a camera from UI button calls. Each direction method sets dir and lock1, and Update then
 * calls Inc every frame to step the camera until MouseUp clears lock1 or a limit is passed. Startv
 * must run first to set the limits and the height baseline, and ExitView hands control back to
 * MainControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class CAmControl3D : MonoBehaviour {

	public GameObject MainControl;
	
	public Transform CamTrans;
	float Spd = 1;
	bool lock1;
	Vector3 dir, CamPos, CamIntPos,CamPosTemp;
	Vector3 limitP, limitN;
	public RayCast camSC;
	public Manager3D manager;

	float TmpFwd, Fwd, TmpSide, Sidew;
	Vector3 FwdV;

	void OnEnable () {
		MainControl.SetActive (false);
	}

	/// <summary>
	/// A nonzero cmlimts sets new limits and uses the current position as the baseline. If both
	/// vectors are zero, only the baseline is reset. Otherwise cmlimtsN itself becomes the
	/// baseline.
	/// </summary>
	public void Startv(Vector3 cmlimts, Vector3 cmlimtsN){
		Fwd = 0;
		Sidew = 0;
		TmpFwd = 0;
		TmpSide = 0;
		if (cmlimts != Vector3.zero) {
			limitP = cmlimts;
			limitN = cmlimtsN;
			CamIntPos = CamTrans.position;
			CamPosTemp = CamIntPos;
		}  else if (cmlimtsN == Vector3.zero) {
			CamIntPos = CamTrans.position;
			CamPosTemp = CamIntPos;
		} else {
			CamIntPos = cmlimtsN;
			CamPosTemp = cmlimtsN;
		}
	}

	public void Right () {
		dir = new Vector3 (1, 0, 0);
		lock1 = true;
	}
	public void Left () {
		dir = new Vector3 (-1, 0, 0);
		lock1 = true;
	}
	public void Up () {
		dir = new Vector3 (0, 0, 1);
		lock1 = true;
	}
	public void Down () {
		dir = new Vector3 (0, 0, -1);
		lock1 = true;
	}
	public void MouseUp () {
		lock1 = false;
	}
	public void ZoomIn () {
		dir = new Vector3 (0, -1, 0);
		StartA ();
	}
	public void ZoomOut () {
		dir = new Vector3 (0, 1, 0);
		StartA ();
	}

	/// <summary>
	/// Restarts the zoom tally from the current position, because sideways and forward moves have
	/// shifted it since the last zoom.
	/// </summary>
	void StartA(){
		CamPos = CamTrans.position;
		CamPosTemp = CamPos;
		lock1 = true;
	}

	public void ExitView () {
		manager.BtnClick.Play ();
		camSC.CamStratPo ();
		camSC.lock6 = true;
		MainControl.SetActive (true);
		gameObject.SetActive (false);
		manager.Player.GetComponent<Rigidbody> ().useGravity = true;
	}

	/// <summary>
	/// Each frame moves one step of Spd. With limitP.z of 3, three Up frames bring Fwd to 3. On the
	/// fourth, TmpFwd reaches 4, so it is reverted to 3 and movement stops.
	/// </summary>
	void Inc () {
		if (dir.x != 0) {
			TmpSide += (dir.x * Spd);
			if (TmpSide > limitP.x || TmpSide < limitN.x) {
				TmpSide = Sidew;
				lock1 = false;
			} else {
				Sidew = TmpSide;
				// Adding 90 degrees to the yaw gives the camera's flat right direction.
				FwdV = new Vector3 (Mathf.Sin(Mathf.Deg2Rad * (CamTrans.eulerAngles.y+90)), 0, Mathf.Cos (Mathf.Deg2Rad * (CamTrans.eulerAngles.y+90)));
				CamTrans.position += FwdV * Spd * dir.x;
			}
		} else if (dir.y != 0) {
			CamPosTemp += dir * Spd;
			if (CamPosTemp.y > CamIntPos.y + limitP.y || CamPosTemp.y < CamIntPos.y + limitN.y) {
				CamPosTemp = CamPos;
				lock1 = false;
			} else {
				CamPos = CamPosTemp;
				CamTrans.position = CamPos;
			}
		} else if (dir.z != 0) {
			TmpFwd += dir.z * Spd;
			if (TmpFwd > limitP.z ||  TmpFwd < limitN.z) {
				TmpFwd = Fwd;
				lock1 = false;
			} else {
				Fwd = TmpFwd;
				FwdV = new Vector3 (Mathf.Sin(Mathf.Deg2Rad * CamTrans.eulerAngles.y), 0, Mathf.Cos (Mathf.Deg2Rad * CamTrans.eulerAngles.y));
				CamTrans.position += FwdV * Spd * dir.z;
			}
		}
	}

	void Update () {
		if (lock1) {
			Inc ();
		}
	}
}
