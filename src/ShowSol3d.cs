/*
 * Clicking toggles the solution camera using the "hint" count. While the count is 0, showing or
 * hiding is free and raises the count. After that, hiding is direct, but showing opens the ad
 * dialog with 150.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowSol3d : MonoBehaviour
{

    public GameObject SolCam;
    public Manager3D manger;
    public GameObject AdsDialog ;

    private void OnMouseDown()
    {
        int Uses = PlayerPrefs.GetInt("hint");
        if (Uses > 0)
        {
            if (SolCam.activeSelf)
            {
                SolCam.SetActive(false);
            }
            else
            {
                manger.AdsDialog.StartAdDialog(150,true,null);
            }
             
        }
        else
        {
            SolCam.SetActive(!SolCam.activeSelf);
            PlayerPrefs.SetInt("hint", Uses + 1);
        }
    }


}
