/*
 * Shows this camera in a square corner viewport with an on-screen countdown, and turns itself off
 * after MaxT seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CAmSOl3d : MonoBehaviour {

	Camera thisCam;
	float timer;
	public GameObject TimerObj;
	public Text tmrTx;
	bool lock1;

	public int MaxT;
	public Manager3D manager;
	void Start () {
		thisCam = GetComponent<Camera> ();
		// At 1920x1080, diff is about 0.634. The visible viewport is then about 703 by 702 pixels.
		float diff = 1 - 0.65f * Screen.height / Screen.width;
		thisCam.rect = new Rect (diff, 0.35f, 1, 1);
	}
	void OnEnable () {
		manager.SolCamPos ();
		TimerObj.SetActive (true);
		timer = 0;
		lock1 = true;
	}
		
	void OnDisable () {
		if (TimerObj) {
			lock1 = false;
			timer = 0;
			TimerObj.SetActive (false);
		}
	}
	void Update () {
		if (lock1) {
			timer += Time.deltaTime;
			tmrTx.text = (int) (MaxT - timer) + " sec";
			if (timer > MaxT) {
				lock1 = false;
				timer = 0;
				gameObject.SetActive (false);
				TimerObj.SetActive (false);
			}
		}
	}
}
