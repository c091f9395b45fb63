using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The match menu: RewAd is set by a finished rewarded ad.
/// </summary>
public class MultiMenue : MonoBehaviour
{
    public bool RewAd;

    public void LeaveSce()
    {
        SceneManager.LoadScene("Intro");
    }
}
