using UnityEngine;

public class HIntMssg : MonoBehaviour {

    public GameObject Targ1;
    bool St;
    float tmr;

    // Start is called before the first frame update
    void Start() {

        // Only counts when Spesficlvl is 0 and fewer than three hints were shown.
        if (PlayerPrefs.GetInt("Spesficlvl") == 0 & PlayerPrefs.GetInt("HntMssg") < 3) { St = true; }
        else { gameObject.SetActive(false); }
    }

    // Update is called once per frame
    void Update() {

        if (St) {
            tmr += Time.deltaTime;

            if (tmr > 180f) {
                // The saved count limits hints to three across sessions.
                PlayerPrefs.SetInt("HntMssg", PlayerPrefs.GetInt("HntMssg") + 1);
                Targ1.SetActive(true);

                St = false;
                tmr = 0;
            }
        }
    }
}
