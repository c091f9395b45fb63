// Stand-in for the AdMob ad service: it records that AdMob ads were started.
using UnityEngine;

public class AdmobSC : MonoBehaviour
{
    public bool Started;

    public void InitilizeAds()
    {
        Started = true;
    }
}
