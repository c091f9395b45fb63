/*
 * Holds the state for a grid-stepping player in a multiplayer maze. It has the same movement,
 * track, maze, arrow and sound fields as PlayerSC, plus three lists of Vector3 points.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlyrSCMainMulti : MonoBehaviour {
    bool Lock1;
    /// <summary>
    /// The default of 6 matches PlayerSC. There timerM grows by deltaTime times speed, so one step
    /// lasts about a sixth of a second.
    /// </summary>
    float spd = 6;

    RaycastHit2D hit;
    int WallLyer;

    float Scl;

    Transform ToTarg;
    Vector2 InitPos;
    float timerM;

    int TDir;


    //tracks collision
    public GameObject TrackPref;
    public Transform TracksP;
    bool DistTrack;
    public List<Transform> Tracks = new List<Transform>();
    public List<int> TrMovesL = new List<int>();

    Transform CrrntTrack;
    SpriteRenderer CrrntTrackSP;

    Vector3 TrackIniPos;

    public managerSC manager;

    //maze gen
    public MazeGen MazeGenSC;
    public List<Animator> ArrowsL = new List<Animator>();
    Vector3 OrigPos;

    //thrillr action
    bool Thrillr;
    List<int> AvailbDir = new List<int>();
    List<Transform> HitsL = new List<Transform>();
    public GameObject TrailTr;   //woosh

    public AudioSource StepSFX;
    public AudioSource ObstSFX;

    public bool Manual;
    public GameObject ManualBtn;

    PlayerSCMulti PlayerMult;
    bool MultiPl;

    List<Vector3> CurrentSol = new List<Vector3>();

    List<Vector3> SolV = new List<Vector3>();
    List<Vector3> KeySolV = new List<Vector3>();

    int DirCnt;
}
