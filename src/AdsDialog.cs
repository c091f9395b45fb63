using UnityEngine;

/// <summary>
/// Pays for the top view or the solution view: with coins when there are enough, else by watching a
/// rewarded ad to its end.
/// </summary>
public class AdsDialog : MonoBehaviour
{
    public Manager3D manager;
    bool Solution;
    ShowMz From;
    bool WaitAd;

    public void StartAdDialog(int Cost, bool Sol, ShowMz from)
    {
        Solution = Sol;
        From = from;
        int Coins = PlayerPrefs.GetInt("Coins");
        if (Coins >= Cost)
        {
            PlayerPrefs.SetInt("Coins", Coins - Cost);
            ShowView();
        }
        else
        {
            manager.RewAd = false;
            WaitAd = true;
            GameObject.Find("UnityAdssSC").GetComponent<UnityAdsSC>().ShowAd("rewardedVideo", true);
        }
    }

    void ShowView()
    {
        if (Solution)
        {
            manager.SolCam.gameObject.SetActive(true);
        }
        else
        {
            From.ShowTopMAze();
        }
    }

    void Update()
    {
        if (WaitAd && manager.RewAd)
        {
            WaitAd = false;
            manager.RewAd = false;
            ShowView();
        }
    }
}
