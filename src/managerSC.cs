using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 2D game manager: timed messages, the run's clock, the character sprites, the exit and the
/// camera that frames the maze.
/// </summary>
public class managerSC : MonoBehaviour
{
    public Text MssgTxt;
    float MssgTmr;

    // the run is on while Sttime is set; the bots and the game over turn it off
    public bool Sttime = true;

    public Sprite[] Heroes;
    public bool NoInternet;

    public GameObject GameOverP;
    public GameObject KeyObj;
    public GameObject LockObj;
    public MultiPManager multiManager;

    public Camera Cam;
    public float CellW = 1;

    public void ShowMssg(string Mssg, int Sec)
    {
        MssgTxt.text = Mssg;
        MssgTxt.gameObject.SetActive(true);
        MssgTmr = Sec;
    }

    /// <summary>
    /// The player reached the unlocked exit. In a race the opponent is told: the bot stops, an online
    /// opponent gets the game over, and the win is counted in "Twn".
    /// </summary>
    public void GameOver(Transform ExitCell)
    {
        Sttime = false;
        GameOverP.SetActive(true);
        if (multiManager)
        {
            PlayerPrefs.SetInt("Twn", PlayerPrefs.GetInt("Twn") + 1);
            if (multiManager.Bot)
            {
                multiManager.Bot.SendMessage("MainPlyrWon");
            }
            else if (multiManager.MyPhotonplayerSC)
            {
                multiManager.MyPhotonplayerSC.SendGameOver();
            }
        }
    }

    public void UnlockExit()
    {
        KeyObj.SetActive(false);
        LockObj.SetActive(false);
        ShowMssg("Exit unlocked", 2);
    }

    /// <summary>
    /// Fits the columns, and a cell on each side, across the screen's width.
    /// </summary>
    public void SetupCam(int Clmns)
    {
        Cam.orthographicSize = (Clmns + 1) * CellW * Screen.height / Screen.width / 2f;
    }

    /// <summary>
    /// Centres the camera between the first and last cell, and widens the view if the rows don't fit.
    /// </summary>
    public void AdjustCamPos(List<Transform> Cells, int Rows, int Clmns, int Diff)
    {
        Vector3 First = Cells[0].position;
        Vector3 Last = Cells[Cells.Count - 1].position;
        Cam.transform.position = new Vector3((First.x + Last.x) / 2, (First.y + Last.y) / 2, Cam.transform.position.z);
        Cam.orthographicSize = Mathf.Max(Cam.orthographicSize, (Rows + 2) * CellW / 2f);
    }

    void Update()
    {
        if (MssgTmr > 0)
        {
            MssgTmr -= Time.deltaTime;
            if (MssgTmr <= 0)
            {
                MssgTxt.gameObject.SetActive(false);
            }
        }
    }
}
