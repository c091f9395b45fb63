/*
 * Shows the manager's camera controller and restarts it with two zero vectors, or hides it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PlayerCamSc3D : MonoBehaviour
{
    public Manager3D manger;
    public void ShowCamCTRl() {
        manger.camCtrl.gameObject.SetActive(true);
        manger.camCtrl.Startv(Vector3.zero, Vector3.zero);
    }
    public void HideCamCTRl()
    {
        manger.camCtrl.gameObject.SetActive(false);
    }
}
