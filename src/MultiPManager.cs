using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match manager, against the bot or an online opponent: starts the match once the maze and, online,
/// both network twins are ready, and shows the opponent's progress, invisibility, key and arrival.
/// </summary>
public class MultiPManager : MonoBehaviour
{
    public PlayerSCMulti MyPhotonplayerSC;
    public GameObject Bot;
    public PlayerSC Player;
    public managerSC manager;
    public MazeGen MazeGenSC;

    public Transform StartPosA;
    public Transform StartPosB;
    public int SecondPlFM;
    public GameObject FemaleP;
    public GameObject MaleP;

    // centres of the cells on the way to the key and on the way to the exit
    public List<Vector3> KeySolV = new List<Vector3>();
    public List<Vector3> SolV = new List<Vector3>();

    public GameObject WaitPanel;
    public GameObject LostPanel;
    public Slider KeyBar;
    public Slider ExitBar;
    bool ExitStage;
    public Image BarFace;
    public GameObject InvisDialogP;
    public Image EnemKeyIcon;
    public AudioSource EnemKeySFX;

    public bool EnmInvis;
    GameObject Opponent;
    int Ready;

    /// <summary>
    /// The maze and each network twin report here. Against the bot the maze alone starts the match, on
    /// the next frame; online the other device sends the start, with its face model for the master,
    /// once all three are ready.
    /// </summary>
    public void StartGame()
    {
        Ready++;
        if (Bot)
        {
            // the bot reads its level in its own Start, so the race starts once every Start has run
            StartCoroutine(StartNextFrame());
        }
        else if (Ready == 3 && !PhotonNetwork.isMasterClient)
        {
            MyPhotonplayerSC.SendStartMatch();
        }
    }

    IEnumerator StartNextFrame()
    {
        yield return null;
        StartGameRecieved();
    }

    public void StartGameRecieved()
    {
        Centres(MazeGenSC.AllPaths[MazeGenSC.KeypathIdx], KeySolV);
        Centres(MazeGenSC.SolutionIndx, SolV);
        WaitPanel.SetActive(false);
        if (Bot)
        {
            Bot.SendMessage("StartBot");
        }
    }

    void Centres(List<int> Path, List<Vector3> To)
    {
        To.Clear();
        foreach (int i in Path)
        {
            To.Add(MazeGenSC.AllCellsLi[i].GetComponent<CellSC>().CenterSP.transform.position);
        }
    }

    /// <summary>
    /// Puts the player at the start of a rebuilt maze.
    /// </summary>
    public void SetPlayerInitPos()
    {
        if (Player)
        {
            Player.AfterMazeGen(StartPosA.position);
        }
    }

    public void ProgressBaranimi(float Prc)
    {
        (ExitStage ? ExitBar : KeyBar).value = Prc;
    }

    /// <summary>
    /// The opponent has its key: the key bar is full and the exit bar takes over.
    /// </summary>
    public void ChangeProgressBarS()
    {
        KeyBar.value = 1;
        ExitStage = true;
    }

    public void SetToBar(Sprite Face)
    {
        BarFace.sprite = Face;
    }

    /// <summary>
    /// The opponent's first move makes it invisible until it takes its key.
    /// </summary>
    public void GoInvisible(GameObject Opp)
    {
        EnmInvis = true;
        Opponent = Opp;
        Opp.SendMessage("DeActivSP");
    }

    public void InvisDialog()
    {
        InvisDialogP.SetActive(true);
    }

    public void GoVisible()
    {
        EnmInvis = false;
        InvisDialogP.SetActive(false);
        if (Opponent)
        {
            Opponent.GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    public void KeyCOllectedRecieved(bool Mine)
    {
        GoVisible();
        EnemKeyIcon.color = Color.green;
        manager.ShowMssg("Opponent collected key", 2);
    }

    public void PlayEnemKeySFX()
    {
        EnemKeySFX.Play();
    }

    /// <summary>
    /// The opponent reached the exit first.
    /// </summary>
    public void RecievedGameoVer()
    {
        if (Player)
        {
            Player.StopPlayer();
        }
        manager.Sttime = false;
        LostPanel.SetActive(true);
    }
}
