/*
 * Passes a player's first entry through this trigger to the manager. lock1 keeps it to one call.
 */
using UnityEngine;

public class EnterExitSC : MonoBehaviour {

	public bool Enter;
	bool lock1;
	public Manager3D manager;
	public LvlEnvSC lvlEnvsc;

	void Start () {
		// A manager set in the scene takes priority over the level's.
		if (manager == null) {
			manager = lvlEnvsc.manager;
		}
	}

	void OnTriggerEnter(Collider other){
		if (manager != null) {
			if (!lock1) {
				if (Enter) {
					lock1 = true;

					manager.EnterExit (Enter);
				} else {
					if (manager.KeyCollectedB) {
						lock1 = true;

					}
				}
			}
		}
	}

}
