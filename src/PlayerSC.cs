using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player that slides from cell to cell: each step lerps from InitPos to the hit cell ToTarg, then
/// picks the next cell until a junction, dead end, key or exit stops it.
/// </summary>
public class PlayerSC : MonoBehaviour {
    bool Lock1;
    public float spd = 6;

    RaycastHit2D hit;
    int WallLyer;

    // the players movement works by moving from one cube to another in a certain amount of time
    // once it reaches the target it will move towards another target cube in a given direction
    // this makes the character move in a 'stop and go' fashion rather than in a continuous stream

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

    public Image MyKeyIcon;

    public PlayerSCMulti PlayerMult;
    public bool MultiPl;

    int DirCnt;
    bool Opps;

    /// <summary>
    /// WallLyer is a raw layer mask for the raycasts; Scl offsets the ray origin by 40% of the
    /// player scale so the ray starts outside the player's own collider.
    /// </summary>
    void Start() {
        WallLyer = 16896;
        Scl = transform.localScale.x * 0.4f;
    }

    void ThrillrSettings() {
        ManualBtn.SetActive(true);
    }

    public void AfterMazeGen(Vector3 orpos) {

        //prepare player for thriller action (TA) or normal action (NA)
        Thrillr = MazeGenSC.Thriller;

        if (Thrillr) {
            ThrillrSettings();
        } else {
            TrailTr.SetActive(false);
        }


        OrigPos = orpos;
        transform.position = OrigPos;
    }


    /// <summary>
    /// Dir is 0 up, 1 down, 2 right, 3 left. Input is ignored while a step is in progress (Lock1),
    /// so a new direction can't cut a step short.
    /// </summary>
    public void MoveP(int Dir) {

        if (Lock1) { return; }

        //Dir 0 - UP, Dir 1- Down // Dir 2- Right // Dir 3- Left

        InitPos = transform.position;
        // IfCanMove already sets ToTarg and sends it to the opponent, so the second raycast below
        // aims at the same cell.
        if (IfCanMove(Dir)) {
            if (!Thrillr) {
                GetNewTrack(Dir);
            }

            GetHitTrans(Dir, true);
            TDir = Dir;    //update direction
            // Setting Lock1 starts the lerp in Update; it must come after ToTarg is set, or Update
            // would lerp towards a stale target.
            Lock1 = true;
        }
    }

    //OPPONENT ONLINE
    void SendToMulti() {
        if (MultiPl) {
            PlayerMult.SendInfo(ToTarg, 5, 0);
        }
    }

    /// <summary>
    /// Hitting an obstacle sends the player back to the maze start and ends the current step, so
    /// timerM is reset too and the next step starts from zero.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll) {

        //***huge magic****
        //normally whenever colliding can create some unexplained wrong position
        //due to the physics of the game so we always hard set the player to its initial values
        //IF its colliding with a cell
        if (coll.tag == "Obst") {
            ObstSFX.Play();

            Lock1 = false;
            transform.position = OrigPos;
            InitPos = OrigPos;
            timerM = 0;
        }
    }

    /// <summary>
    /// Side effect: on success this also reports the target to the opponent, even before the move
    /// is confirmed by the caller.
    /// </summary>
    bool IfCanMove(int Dir) {
        GetHitTrans(Dir, true);
        if (ToTarg.tag != "wl") {
            SendToMulti();
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Tracks and TrMovesL stay the same length: one entry per trail segment, in the order laid.
    /// Reversing onto the last segment removes it from both lists instead of adding a new one; the
    /// GameObject itself is destroyed only when the step ends (DistTrack).
    /// </summary>
    void GetNewTrack(int Dir) {

        //if the player is moving in a direction that will anulate the last track generated,
        //then it won generate a track, instead it will delete the last track
        if (TrMovesL.Count > 0 && CheckIfOppsDir(Dir)) {
            Opps = true;
            DistTrack = true;
            Tracks.RemoveAt(Tracks.Count - 1);
            TrMovesL.RemoveAt(TrMovesL.Count - 1);
            return;
        }

        Opps = false;

        //if its a normal movement, it will generate a new track
        TrMovesL.Add(Dir);

        TrackIniPos = transform.position;
        Transform Trans = Instantiate(TrackPref, TracksP).transform;
        Trans.position = transform.position;

        Tracks.Add(Trans);

        // The track sprite points right by default, so Dir 2 needs no rotation.
        if (Dir == 0) {
            Trans.localEulerAngles = new Vector3(0, 0, 90);
        } else if (Dir == 1) {
            Trans.localEulerAngles = new Vector3(0, 0, -90);
        } else if (Dir == 3) {
            Trans.localEulerAngles = new Vector3(0, 0, 180);
        }

        CrrntTrack = Tracks[Tracks.Count - 1];
        CrrntTrackSP = CrrntTrack.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Caller must ensure TrMovesL is not empty.
    /// </summary>
    bool CheckIfOppsDir(int Dir) {

        int LastDir = TrMovesL[TrMovesL.Count - 1];

        if ((Dir == 0 && LastDir == 1) || (Dir == 1 && LastDir == 0)) {
            return true;
        } else if ((Dir == 2 && LastDir == 3) || (Dir == 3 && LastDir == 2)) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Decides whether the slide continues at a cell. The way back (DirOpps) is never counted, so a
    /// corridor with one way onward keeps moving, a dead end turns back and stops, and a junction
    /// stops and flashes the arrows for the open ways.
    /// </summary>
    bool KeepMoving() {

        AvailbDir.Clear();

        DirCnt = 0;
        HitsL.Clear();

        //raycaast will check in all directions to look for posible ways
        for (int a = 0; a < 4; a++) {
            GetHitTrans(DirCnt, false);
            DirCnt++;
        }

        //here we will check if there is only one direction to move
        //in the line of the direction it was moving

        int DirOpps = 0;

        if (TDir == 0) {
            DirOpps = 1;
        } else if (TDir == 1) {
            DirOpps = 0;
        } else if (TDir == 2) {
            DirOpps = 3;
        } else if (TDir == 3) {
            DirOpps = 2;
        }

        //will be used to keep track of available ways
        int CntDir = 0;
        int CorrectDir = 0;

        // Index i matches the direction only when all four raycasts hit; a missed ray shifts later
        // entries in HitsL.
        for (int i = 0; i < HitsL.Count; i++) {
            if (i != DirOpps) {
                if (HitsL[i].tag != "wl") {
                    CntDir++;
                    CorrectDir = i;
                    AvailbDir.Add(i);
                }
            }
        }

        //there is a way
        if (CntDir == 1) {
            // In manual mode the player only carries on straight; a bend stops the slide.
            if (Manual) {
                if (CorrectDir != TDir) {
                    return false;
                }
            }

            ToTarg = HitsL[CorrectDir];
            SendToMulti();


            if (!Thrillr) {
                GetNewTrack(CorrectDir);
            }

            TDir = CorrectDir;
            return true;
        }

        else if (CntDir == 0) {
            //there is no way to go, the sfx is played
            ToTarg = HitsL[DirOpps];
            TDir = DirOpps;

            //for thrillr only
            if (!Manual && Thrillr) {
                ArrowsL[DirOpps].Play("Arrow");
            }


            if (!Manual) {
                StepSFX.Play();
            }

            return false;
        } else {

            if (!Manual) {
                for (int i = 0; i < AvailbDir.Count; i++) {
                    ArrowsL[AvailbDir[i]].Play("Arrow");
                }
            }

            //for thrillr only

            if (!Manual && Thrillr) {
                ArrowsL[DirOpps].Play("Arrow");
            }


            if (!Manual) {
                StepSFX.Play();
            }

            return false;
        }
    }

    void GetHitTrans(int DirCnt, bool Single) {

        Vector3 Pos;
        Vector2 VectDir;

        if (DirCnt == 0) {
            VectDir = Vector2.up;
            Pos = new Vector2(transform.position.x, transform.position.y + Scl);
        } else if (DirCnt == 1) {
            VectDir = Vector2.down;
            Pos = new Vector2(transform.position.x, transform.position.y - Scl);
        } else if (DirCnt == 2) {
            VectDir = Vector2.right;
            Pos = new Vector2(transform.position.x + Scl, transform.position.y);
        } else {
            VectDir = Vector2.left;
            Pos = new Vector2(transform.position.x - Scl, transform.position.y);
        }

        RaycastHit2D Hitdir = Physics2D.Raycast(Pos, VectDir, 5, WallLyer);

        if (Hitdir) {
            if (!Single) {
                HitsL.Add(Hitdir.transform);
            } else {
                ToTarg = Hitdir.transform;
            }
        }
    }

    //////PLAYER MOVEMENT END

    //multiplayer player death
    public void StopPlayer() {
        Lock1 = false;
    }



    /////PLAYER MOVEMENT START
    void Update() {
        if (Lock1) {

            timerM += Time.deltaTime * spd;
            transform.position = Vector2.Lerp(InitPos, ToTarg.position, timerM);

            if (!Thrillr) {

                //lerps and extends the track sprite the player has been moving thought
                if (!Opps) {
                    // While laying a track it stretches from its start; while erasing one it
                    // shrinks to the distance left to the target.
                    CrrntTrackSP.size = new Vector2(Vector2.Distance(TrackIniPos, transform.position), CrrntTrackSP.size.y);
                } else {
                    CrrntTrackSP.size = new Vector2(Vector2.Distance(ToTarg.position, transform.position), CrrntTrackSP.size.y);
                }
            }

            //once its arrived to the target it will chose another direction
            if (timerM >= 1) {

                if (DistTrack) {
                    DistTrack = false;
                    // The last child of TracksP is taken to be the segment removed from Tracks in
                    // GetNewTrack.
                    Destroy(TracksP.GetChild(TracksP.childCount - 1).gameObject);
                    if (Tracks.Count > 0) {
                        CrrntTrack = Tracks[Tracks.Count - 1];
                        CrrntTrackSP = CrrntTrack.GetComponent<SpriteRenderer>();
                    }
                }



                timerM = 0;
                InitPos = ToTarg.position;
                transform.position = ToTarg.position;

                CellSC Celll = ToTarg.parent.GetComponent<CellSC>();

                // The exit ends the slide either way; while MazeGenSC.KeyB is still set the player
                // only gets a message.
                if (Celll.Exit) {
                    if (MazeGenSC.KeyB) {
                        manager.ShowMssg("Find the key to unlock", 2);
                    } else {
                        manager.GameOver(ToTarg.parent);
                    }
                    Lock1 = false;
                } else {
                    // the key is taken on the way; the stop there goes as at any other cell
                    if (Celll.Key) {
                        MazeGenSC.KeyB = false;
                        Celll.Key = false;
                        manager.UnlockExit();
                        if (MultiPl) {
                            PlayerMult.SendKeyCollected();
                        }

                        if (MyKeyIcon) {
                            MyKeyIcon.color = Color.green;
                        }
                    }
                    if (!KeepMoving()) {
                        Lock1 = false;
                    }
                }
            }
        }
    }

    /////PLAYER MOVEMENT END
}
