/*
 * On start, switches the level to button steering: rotation speed 3.5, swiping off, left and right
 * buttons shown, swipe area hidden.
 */
using UnityEngine;
public class CircLvl1 : MonoBehaviour   {

	public LvlEnvSC lvlmanager;

	void Start () {
		lvlmanager = GetComponent<LvlEnvSC>(); 
	
		lvlmanager.manager.ContrBtnSC.RtSpd = 3.5f;
		lvlmanager.manager.ContrBtnSC.SwipAct = false;
		lvlmanager.manager.ContrBtnSC.RighBtn.SetActive (true);
		lvlmanager.manager.ContrBtnSC.LeftBtn.SetActive (true);
		lvlmanager.manager.ContrBtnSC.SwipeArea.SetActive (false);
		}
		
}
