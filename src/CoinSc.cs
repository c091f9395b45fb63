/*
 * Tags its object "Coin" at start and keeps the level's manager.
 */
using UnityEngine;

public class CoinSc : MonoBehaviour {

	public LvlEnvSC lvlEnvsc;

	Manager3D manager;

	void Start () {
		manager = lvlEnvsc.manager;
		tag = "Coin";
	}
}
