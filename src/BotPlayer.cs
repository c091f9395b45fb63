/*
 * Drives a computer opponent through the generated maze one cell at a time. StartBot turns the
 * maze generator's cell-index paths into world positions and arms the first pause. These paths are
 * the walk to the key, the same walk reversed back to where it met the solution, and the rest of
 * the solution. Update then switches between two phases. While Lock2 is set it waits nxtMv seconds
 * and calls Pauses, which enters the maze, starts or retraces a random detour, or follows the
 * current path. While Lock1 is set it slides toward a raycast-found cell and, on arrival, handles
 * the exit, the key, or keeps going down single-exit corridors. Progress along the current path is
 * sent to multiManager as a 0–1 fraction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



public class BotPlayer : MonoBehaviour
{
    /// <summary>
    /// Open directions, other than the way back, found by the last KeepMoving check.
    /// </summary>
    List<int> AvailbDir = new List<int>();

    /// <summary>
    /// True while a step is being animated by Update; MoveP ignores new moves until it clears.
    /// </summary>
    bool Lock1;

    RaycastHit hit;
    /// <summary>
    /// Layer mask used by every raycast in GetHitTrans.
    /// </summary>
    int WallLyer;
    /// <summary>
    /// Offset of the ray origins in GetHitTrans; Start sets it to 0, so all rays then start at the
    /// bot's own position.
    /// </summary>
    float Scl;

    int DirCnt;
    /// <summary>
    /// Transforms hit by KeepMoving's four rays, added in direction order 0 to 3.
    /// </summary>
    List<Transform> HitsL = new List<Transform>();

    /// <summary>
    /// Seconds the pause phase waits before Pauses runs; recomputed by StartBot and by every Pauses
    /// call.
    /// </summary>
    float nxtMv = 1;

    Transform ToTarg;
    Vector3 ToTargPos;
    List<Transform> AllCellsLi = new List<Transform>();
    List<int> SolutionIndx = new List<int>();

    List<Vector3> SolutV3 = new List<Vector3>();
    List<int> KeyPath = new List<int>();
    List<Vector3> KeyPV3 = new List<Vector3>();
    /// <summary>
    /// Path that FindDirc follows and GetPercntTOsol measures: the key path first, then KeyPV3Rev,
    /// then the trimmed SolutV3.
    /// </summary>
    List<Vector3> CurrentSol = new List<Vector3>();
    Vector3 InitPos;
    float timerM;
    public float spd = 6;
    public Transform startPos;

    /// <summary>
    /// Direction of the current or last step: 0 is +z, 1 is -z, 2 is +x, 3 is -x.
    /// </summary>
    int TDir;
    float PercentTosol;
    public GameObject WaitPanel;
    public managerSC manager;
    public MazeGen MazeGenSC;
    /// <summary>
    /// Key path from its last entry back to crosspointDx, walked after the key is reached.
    /// </summary>
    List<Vector3> KeyPV3Rev = new List<Vector3>();
    public MultiPManager multiManager;
    /// <summary>
    /// Positions to step back to after a detour; RevertToPath pops them last-in first-out.
    /// </summary>
    List<Vector3> DivertLst = new List<Vector3>();
    Vector3 OrigPos;
    /// <summary>
    /// Cell at index Clmns/2; a detour started there never uses direction 1.
    /// </summary>
    Transform FirstTrStep;
    /// <summary>
    /// Random roll that lengthens pauses and makes detours more likely; at lvl 3 or more it is
    /// scaled, e.g. 0.5 at lvl 4 becomes 0.5*1.6 = 0.8.
    /// </summary>
    float ChncOfPlyrwin;
    public Image BotIcon;
    public Image PlayerIcon;
    public Image BotKeyIcon;
    /// <summary>
    /// Last index at which the key path and the solution path still share a cell.
    /// </summary>
    int crosspointDx;
    int lvl;
    /// <summary>
    /// When set, a detour does not mark Reverting, so the bot is not sent straight back on the next
    /// pause.
    /// </summary>
    bool LongDivert;
    public bool Testing;
    bool Lock2;


    void Start()
    {
        // Rays hit only objects on layers 9 and 14.
        WallLyer = 1 << 9 | 1 << 14;
        Scl = 0;
        // Difficulty level saved by DiffcSlider, 0 to 4.
        lvl = PlayerPrefs.GetInt("Diffc");
    }

    public void StartBot()
    {
        ChncOfPlyrwin = Random.Range(0.2f, 0.8f);
        // lvl/2 is integer division: lvl 3 gives 1.4, lvl 4 gives 1.8.
        float lvlm = 1 + (lvl / 2) * 0.4f;
        nxtMv = Random.Range(0.5f + 2 * ChncOfPlyrwin + lvl * 0.5f, 3 + 8 * ChncOfPlyrwin);
        if (lvl >= 3)
        {
            ChncOfPlyrwin = ChncOfPlyrwin * (1 + lvl * 0.15f);
            nxtMv = nxtMv * lvlm;
            print("Chance of Player Win" + ChncOfPlyrwin + " innn " + nxtMv);
            LongDivert = true;
        } else
        {
            // The int overload of Random.Range is used, so below lvl 3 the first wait is a whole
            // number from 1 to 4 seconds.
            nxtMv = Random.Range(1, 5);
        }
        

        if (Testing)
        {
            ChncOfPlyrwin = 0.1f;
        }
        manager.Sttime = false;
        transform.position = startPos.position;
        AllCellsLi = MazeGenSC.AllCellsLi;
        SolutionIndx = MazeGenSC.SolutionIndx;
        KeyPath = MazeGenSC.AllPaths[MazeGenSC.KeypathIdx];
        bool Diverged = false;

        // Each solution index is turned into the world position of that cell's center sprite.
        for (int i = 0; i < SolutionIndx.Count; i++)
        {
            SolutV3.Add(AllCellsLi[SolutionIndx[i]].GetComponent<CellSC>().CenterSP.transform.position);
        }

        for (int j = 0; j < KeyPath.Count; j++)
        {
            KeyPV3.Add(AllCellsLi[KeyPath[j]].GetComponent<CellSC>().CenterSP.transform.position);
            // The first key-path entry more than 0.5 away from the solution entry at the same
            // index marks divergence; crosspointDx is the entry before it, and stays 0 if none
            // diverge.
            if(!Diverged && Vector3.Distance(KeyPV3[j],SolutV3[j])>0.5f)
            {
                Diverged = true;
                crosspointDx = j - 1;
            }
        }
        // Divergence at index 0 gives -1, which is clamped to the start.
        if (crosspointDx < 0)
        {
            crosspointDx = 0;
        }
        // E.g. 10 key-path entries and crosspointDx 3 give KeyPV3Rev entries 9 down to 3, seven
        // positions ending on the shared cell.
        for (int i = KeyPV3.Count-1; i >= crosspointDx; i--)
        {
            KeyPV3Rev.Add(KeyPV3[i]);
        }

        // Drops crosspointDx+1 entries, so SolutV3 starts at the cell just after the shared one;
        // FindDirc then steps onto its first entry from the end of KeyPV3Rev.
        for (int i = 0; i <= crosspointDx; i++)
        {
            SolutV3.RemoveAt(0);
        }

        if (KeyPV3.Count > 0)
        {
            // CurrentSol refers to the same list object as KeyPV3, not a copy.
            CurrentSol = KeyPV3;
        }
        FirstTrStep = AllCellsLi[MazeGenSC.Clmns / 2];
        // Starts the first pause; Update calls Pauses once nxtMv seconds pass.
        Lock2 = true;
        SelectCharPlayer();
    }

    void SelectCharPlayer()
    {
        // A random hero index from this fixed set; 0 keeps the bot's existing sprite and icon.
        int[] plyrs = { 0, 1, 7, 8, 11, 9, 16, 15 };
        int charIdx = plyrs[Random.Range(0, plyrs.Length)];
        if (charIdx!=0)
        {
            Sprite sp = manager.Heroes[charIdx];
            BotIcon.sprite = sp;
            SpriteRenderer SR = GetComponent<SpriteRenderer>();
            SR.sprite = sp;
            SR.color = Color.white;
        }

        // "Char" is the hero number saved by CHarSelect; 0 leaves the player's icon as it is.
        if (PlayerPrefs.GetInt("Char")!=0)
        {
            PlayerIcon.sprite = manager.Heroes[PlayerPrefs.GetInt("Char")];
        }
        
    }

    public void AfterMazeGen(Vector3 orpos)
    {
        OrigPos = orpos;
        transform.position = OrigPos;
    }

    /// <summary>
    /// Ignored while a move is in progress. A blocked detour ends the detour, with nothing left to
    /// retrace, and starts a new pause, so the bot cannot stall.
    /// </summary>
    void MoveP(int Dir)
    {
        if (Lock1)
        {
            return;
        }
        
        // Start point of the lerp in Update.
        InitPos = transform.position;
        if (IfCanMove(Dir))
        {
            GetHitTrans(Dir, true);
            TDir = Dir;
            Lock1 = true;
        } else
        {
            if (DivrtB)
            {
                DivrtB = false;
                Reverting = false;
                Lock2 = true;
            }
        }
    }

    /// <summary>
    /// Casts one ray in Dir and allows the move unless the hit object is tagged "wl"; if the ray
    /// hits nothing, ToTarg keeps its earlier value and that is what gets tested.
    /// </summary>
    bool IfCanMove(int Dir)
    {
        GetHitTrans(Dir, true);
        if(ToTarg.tag != "wl")
        {
            return true;
        }
        return false;
    }

    

    /// <summary>
    /// Decides whether a finished step should carry on. With exactly one open direction besides the
    /// way back, it aims at it and returns true. At a dead end it aims back the way it came but
    /// returns false, so Update stops and pauses. At a junction it returns false and leaves the
    /// target unchanged. Index i of HitsL stands for direction i, which holds when all four rays
    /// hit.
    /// </summary>
    bool KeepMoving()
    {
        AvailbDir.Clear();
        DirCnt = 0; HitsL.Clear();
        for (int i = 0; i < 4; i++)
        {
            GetHitTrans(DirCnt,false);
            DirCnt++;
        }
        int revrsDir = 0;
        int CntDir = 0;
        int CorrectDir = 0;

        // Reverse pairs are 0 and 1, and 2 and 3.
        if(TDir == 0)
        {
            revrsDir = 1;
        } else if(TDir == 1)
        {
            revrsDir = 0;
        } else if (TDir == 2)
        {
            revrsDir = 3;
        } else
        {
            revrsDir = 2;
        }

        for (int i = 0; i < HitsL.Count; i++)
        {
            if(i!=revrsDir && HitsL[i].tag != "wl")
            {
                CntDir++;
                CorrectDir = i;
                AvailbDir.Add(i);
            }
        }
        if(CntDir==1)
        {
            ToTarg = HitsL[CorrectDir];
            ToTargPos = ToTarg.position;
            TDir = CorrectDir;
            return true;
        } else
        {
            if(CntDir == 0)
            {
                ToTarg = HitsL[revrsDir];
                ToTargPos = ToTarg.position;
                TDir = revrsDir;
                return false;
               
            }
        }

        return false;
    }

    

    /// <summary>
    /// Casts a ray of length 10 in direction DirCnt. With Single set, the hit becomes the move
    /// target; otherwise it is appended to HitsL.
    /// </summary>
    void GetHitTrans(int DirCnt, bool Single)
    {
        Vector3 Pos, DirVector;

        if(DirCnt == 0)
        {
            DirVector = Vector3.forward;
            Pos = new Vector3(transform.position.x,transform.position.y,transform.position.z);
        } else if(DirCnt == 1)
        {
            DirVector = Vector3.back;
            Pos = new Vector3(transform.position.x,transform.position.y-Scl, transform.position.z);
        } else if(DirCnt == 2)
        {
            DirVector = Vector3.right;
            Pos = new Vector3(transform.position.x + Scl,transform.position.y, transform.position.z);
        } else
        {
            DirVector = Vector3.left;
            Pos = new Vector3(transform.position.x -Scl,transform.position.y, transform.position.z);
        }
        if (Physics.Raycast(Pos, DirVector, out hit, 10, WallLyer))
        {
            
            if(!Single)
            {
                HitsL.Add(hit.transform);
            } else
            {
                ToTarg = hit.transform;
                ToTargPos = ToTarg.position;
            }
        }
    }

    /// <summary>
    /// Stops the move phase where the bot stands, without snapping to the target.
    /// </summary>
    public void StopPlayer()
    {
        Lock1 = false;
    }

    public void DeActivSP()
    {
        multiManager.InvisDialog();
        // Hides the bot's sprite only when multiManager reports the opponent as invisible.
        if (multiManager.EnmInvis)
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    bool InMz;
    /// <summary>
    /// Two-stage entry into the maze. The first call steps in direction 2, rearms the pause and
    /// asks multiManager to hide the bot. The second call steps in direction 0 and marks the bot as
    /// inside. Both return false, so Pauses plans nothing else during entry.
    /// </summary>
    bool GetPInMaze()
    {
        if(!InMz)
        {
            if (inMzC == 0)
            {
                MoveP(2);
                Lock2 = true;
                multiManager.GoInvisible(gameObject);
            } else
            {
                MoveP(0);
                InMz = true;
            }
            inMzC++;
            return false;
        } 
        return true;
    }

    bool Reverting;

    int inMzC;

    bool DivrtB;
    bool KeyColl;
    int SolPathCount;
    void Pauses()
    {
        // Takes 1 − PercentTosol below, so long pauses shrink as the bot nears the end of the
        // path.
        GetPercntTOsol();
        int Roll = Random.Range(0, 6);
        // 1 in 6 chance of a long pause: with ChncOfPlyrwin 0.5 and PercentTosol 0.2 it is (1.5 to
        // 5.5) × 0.8, about 1.2 to 4.4 seconds; otherwise 0.35 to 1.3 seconds.
        if(Roll == 2)
        {
            nxtMv = Random.Range(0.5f + 2 * ChncOfPlyrwin, 3 + 5 * ChncOfPlyrwin) * (1 - PercentTosol);
        }
        else
        {
            nxtMv = Random.Range(0.1f + 0.6f * ChncOfPlyrwin, 0.8f + 1 * ChncOfPlyrwin);
        }

        // Integer range, so a 1 in (10 − lvl) chance, applied only before halfway: with
        // ChncOfPlyrwin 0.5 this gives 5 to 7 seconds.
        int EarlyRoll = Random.Range(0, 10-lvl);
        if(EarlyRoll == 2 & PercentTosol < 0.5f)
        {
            nxtMv = Random.Range(4 + 2 * ChncOfPlyrwin, 3 + 8 * ChncOfPlyrwin);
        }

        

        if (GetPInMaze())
        {
            // The roll is lower when ChncOfPlyrwin is higher: 0.5 gives Max 2, a roll from 0 to 4,
            // and a detour only on 0, i.e. 1 in 5.
            int Max = Mathf.CeilToInt(4 * (1 - ChncOfPlyrwin));
            int DivertRoll;

            if (ChncOfPlyrwin <= 1)
            {
                DivertRoll = Random.Range(0, 3 + Max);
            } else
            {
                DivertRoll = Random.Range(0, 5-Mathf.CeilToInt(lvl * 0.5f));
            }
            
            // Past 60% of the path, no new detours are started.
            if(PercentTosol>0.6f)
            {
                DivertRoll = 100;
            }
            if (DivertRoll != 0 || Reverting)
            {
                // Recorded detour points are retraced before the bot follows the path again.
                if (DivertLst.Count > 0)
                    RevertToPath();
                else
                    FindDirc();
            }
            else
            {
                // Reverting makes the next Pauses head back instead of rolling again.
                if(!LongDivert)
                    Reverting = true;

                DivrtB = true;
                int DivertDir = Random.Range(0, 4);
                if (Vector3.Distance(transform.position, FirstTrStep.position) < 0.5f)
                {
                    print("first step   ****");
                    int[] DivertDirs = { 0, 2, 3 };
                    DivertDir = DivertDirs[Random.Range(0, DivertDirs.Length)];
                }
                MoveP(DivertDir);
            }
        }
    }

    void DirtoPos(int dirtpos)
    {
    }

    /// <summary>
    /// Steps toward the most recent detour point and removes it; Reverting stays true while more
    /// points remain.
    /// </summary>
    void RevertToPath()
    {
        int presentDir = PosToDir(DivertLst[DivertLst.Count - 1]);
        DivertLst.RemoveAt(DivertLst.Count - 1);

        if (DivertLst.Count > 0)
        {
            Reverting = true;
        } else
        {
            Reverting = false;
        }
        MoveP(presentDir);
    }

    /// <summary>
    /// Checks x before z with a 0.1 tolerance; anything that is not clearly +x, −x or +z, including
    /// the same spot, yields 1.
    /// </summary>
    int PosToDir(Vector3 toPos)
    {
        if (toPos.x - transform.position.x > 0.1f)
        {
            return 2;
        }
        else if (toPos.x - transform.position.x < -0.1f)
        {
            return 3;
        }
        else if (toPos.z - transform.position.z > 0.1f)
        {
            return 0;
        }
        else
        {
                return 1;
        }
    }

    /// <summary>
    /// Uses the first path entry within 0.5 of the bot: entry 5 of 11 gives 5/10 = 0.5. If no entry
    /// is that close, the last value is kept.
    /// </summary>
    void GetPercntTOsol()
    {
        for (int i = 0; i < CurrentSol.Count; i++)
        {
            float Dist = Vector3.Distance(CurrentSol[i], transform.position);
            if (Dist < 0.5f)
            {
                PercentTosol = (float)i / (CurrentSol.Count - 1);
                break;
            }
        }
    }

    /// <summary>
    /// Aims at the path entry after the one the bot stands on, or at entry 0 if it stands on none.
    /// Differences in x are checked before z.
    /// </summary>
    void FindDirc()
    {
        int newIdx = 0;
        for (int i = 0; i < CurrentSol.Count; i++)
        {
            float Dist = Vector3.Distance(CurrentSol[i], transform.position);
            if (Dist < 0.5f)
            {
                newIdx = i+1;
                break;
            }
        }
        if(newIdx<CurrentSol.Count)
        {
            if(CurrentSol[newIdx].x - transform.position.x>0.1f)
            {
                MoveP(2);
                return;
            }
            
            if (CurrentSol[newIdx].x - transform.position.x < -0.1f)
            {
                MoveP(3);
                return;
            }
            
            if (CurrentSol[newIdx].z - transform.position.z > 0.1f)
            {
                MoveP(0);
                return;
            }
            
            if (CurrentSol[newIdx].z - transform.position.z < -0.1f)
            {
                MoveP(1);
                return;
            }
        } else
        {
            // At the end of a path it switches once to KeyPV3Rev, with a progress-bar change, then
            // once to SolutV3, and calls itself to take the first step; after both switches it
            // does nothing.
            if(newIdx>=CurrentSol.Count& SolPathCount<2)
            {
                SolPathCount++;
                if (SolPathCount == 1)
                {
                    multiManager.ChangeProgressBarS();
                    CurrentSol = KeyPV3Rev;
                } else
                {
                    CurrentSol = SolutV3;
                }
                FindDirc();
            }
        }
        
    }

    /// <summary>
    /// Stops both phases, so the bot stays where it is.
    /// </summary>
    public void MainPlyrWon()
    {
        Lock1 = false;
        Lock2 = false;
    }

    void GameOver()
    {
        
        multiManager.RecievedGameoVer();
    }

    void Update()
    {
        // Pause phase: once timerB reaches nxtMv it resets, clears Lock2 and lets Pauses choose
        // the next action.
        if (Lock2)
        {
            timerB += Time.deltaTime;
            if(timerB>= nxtMv)
            {
                timerB = 0;
                Lock2 = false;
                Pauses();
            }
        }

        if (Lock1)
        {
            // Scaled by spd, so a step takes 1/spd seconds: about 0.17 s at 6.
            timerM += Time.deltaTime * spd;
            transform.position = Vector3.Lerp(InitPos, ToTargPos, timerM);

            if (timerM >= 1)
            {

                // Snaps exactly onto the target and records where the step began, which a detour
                // may store as its way back.
                timerM = 0;
                prevPos = InitPos;
                InitPos = ToTarg.position;
                transform.position = ToTarg.position;
                // The hit object's parent carries the cell flags.
                CellSC cellSC = ToTarg.parent.GetComponent<CellSC>();
                if (cellSC.Exit)
                {
                    GameOver();
                    Lock2 = true;
                    Lock1 = false;
                }
                else if(cellSC.Key&!KeyColl)
                {
                    multiManager.GoVisible();
                    BotKeyIcon.color = Color.green;
                    multiManager.PlayEnemKeySFX();
                    manager.ShowMssg("Opponent collected key",2);
                    KeyColl = true;
                    // A detour that ends on the key leaves nothing to retrace.
                    DivrtB = false;
                    Reverting = false;
                    Lock1 = false;
                    Lock2 = true;
                }
                else
                {
                    // Keeps moving through corridors; otherwise the bot stops, records the
                    // detour's return point and starts a pause.
                    if (!KeepMoving())
                    {

                        if (DivrtB)
                        {
                            DivrtB = false;
                            DivertLst.Add(prevPos);
                        }
                        Lock1 = false;

                        Lock2 = true;
                    }
                }

                // On the key path and the solution, progress is the fraction reached; on the way
                // back from the key the bar resets to 0 once more than 90% of that leg is done.
                if(SolPathCount==0 || SolPathCount == 2)
                {
                    GetPercntTOsol();
                    multiManager.ProgressBaranimi(PercentTosol);
                } else
                {
                    if(SolPathCount == 1& PercentTosol>0.90f)
                    {
                        multiManager.ProgressBaranimi(0);
                    }
                }
               
            }
        }


    }

    Vector3 prevPos;

    float timerB;
}
