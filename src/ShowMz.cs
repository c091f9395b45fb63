/*
 * When the player enters this trigger in single player, it opens the ad dialog with 100 and this
 * object; in multiplayer, it moves the manager's camera straight to the top view. ShowTopMAze
 * turns off the player's gravity and moves the camera to the top view, or shows the solution
 * camera when ShowSolCam is set.
 */
using UnityEngine;

public class ShowMz : MonoBehaviour
{
    public bool ShowSolCam;
    public LvlEnvSC lvlenv;
    public Manager3D manager;
    public Vector3 TopViewcampos;
    public Vector3 TopViewcamRot;
    public bool Multiplayer;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {

            if (!Multiplayer)
            {
                lvlenv.manager.AdsDialog.StartAdDialog(100, false, this);
            }
            else {
                manager.MoveCamtoTop(TopViewcampos, TopViewcamRot);
                manager.camCtrl.Startv(Vector3.zero, TopViewcampos);
            }
        }
    }

    public void ShowTopMAze()
    {
        if (lvlenv.manager && !  ShowSolCam)
        {
            lvlenv.manager.Player.GetComponent<Rigidbody>().useGravity = false;
            lvlenv.manager.MoveCamtoTop(TopViewcampos, TopViewcamRot);
            lvlenv.manager.camCtrl.Startv(Vector3.zero, TopViewcampos);
        }
        else if (ShowSolCam) {
            lvlenv.manager.SolCam.gameObject.SetActive(true);
        }
    }
}
