/*
 * Drives a computer opponent through a grid maze in three legs: along the key path to the key,
 * back along that path to where it leaves the solution, then along the rest of the solution to the
 * exit. Update alternates between two states. In a timed pause (Lock2), Pauses picks the next
 * move; in a step (Lock1), the bot slides to a cell found by raycast and keeps going along
 * corridors. Random detours are recorded in DivertLst and retraced later. StartBot must run after
 * MazeGen has filled its cell and path lists, since it copies them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Bot2d : MonoBehaviour
{
    /// <summary>
    /// Lock1 is set while a step is under way and Lock2 while a pause is being timed. InMz is set
    /// once the two entry steps are made, and KeyColl once the key is reached.
    /// </summary>
    bool Lock1, Lock2,InMz, KeyColl;
    private RaycastHit hit;
    public float spd = 6;
    /// <summary>
    /// timerM is the step's 0 to 1 progress, timerB the elapsed pause in seconds and nxtMv the
    /// pause length.
    /// </summary>
    private float timerM,timerB, nxtMv = 1;
    public Transform startPos;
    private List<int> AvailbDir = new List<int>();
    private List<Transform> HitsL = new List<Transform>();
    List<Transform> AllCellsLi = new List<Transform>();
    List<int> SolutionIndx = new List<int>(), KeyPath = new List<int>();
    /// <summary>
    /// SolPathCount counts route switches: 0 on the key path, 1 on the way back from the key, 2 on
    /// the final leg to the exit.
    /// </summary>
    int WallLyer, TDir,inMzC,SolPathCount;
    float Scl,PercentTosol;
    /// <summary>
    /// CurrentSol refers to whichever list is the current leg. KeyPV3Rev holds the key path
    /// reversed, and SolutV3 ends up holding only the solution beyond the crosspoint.
    /// </summary>
    List<Vector3> SolutV3 = new List<Vector3>(), KeyPV3 = new List<Vector3>(), CurrentSol = new List<Vector3>(), KeyPV3Rev = new List<Vector3>();
    public GameObject WaitPanel;
    public managerSC manager;
    public MazeGen MazeGenSC;
    public MultiPManager multiManager;
    Transform ToTarg, FirstTrStep;
    Vector3 OrigPos,ToTargPos;
    Vector2 InitPos;
    int DirCnt, crosspointDx, lvl;
    float ChncOfPlyrwin;
    public Image BotIcon,PlayerIcon, BotKeyIcon;
    List<Vector3> DivertLst = new List<Vector3>();
    /// <summary>
    /// LongDivert lets detours stack instead of being undone at the next pause; DivrtB marks the
    /// step in progress as a detour.
    /// </summary>
    bool LongDivert, Reverting,DivrtB;
    public bool Testing;
    /// <summary>
    /// Start cell of the last finished step; a detour that stops stores it as the point to return
    /// to.
    /// </summary>
    Vector3 prevPos;
    void Start()
    {
        // Raycasts only see layers 9 and 14.
        WallLyer = 1 << 9 | 1 << 14;
        // Rays start 0.4 of the bot's x scale from its centre, offset toward the cast direction.
        Scl = transform.localScale.x * 0.4f;
        lvl = PlayerPrefs.GetInt("Diffc");
    }
    public void StartBot()
    {
        ChncOfPlyrwin = Random.Range(0.2f, 0.8f);
        // lvl / 2 is integer division, so level 3 gives 1 + 1 * 0.4 = 1.4 and level 5 gives 1.8.
        float diffmul = 1 + (lvl / 2) * 0.4f;
        // This first delay is kept only from level 3; lower levels replace it below with a whole
        // number from 1 to 4.
        nxtMv = Random.Range(0.5f + (2f * ChncOfPlyrwin) + (lvl * 0.5f),(3f + 8 * ChncOfPlyrwin)) ;
        if (lvl >= 3)
        {
            // From level 3 the chance can exceed 1: 0.8 at level 4 becomes 0.8 * 1.6 = 1.28, which
            // switches Pauses to its level-based detour roll.
            ChncOfPlyrwin *= (1f + (lvl * 0.15f));
            nxtMv *= diffmul;            
            print("Chance of Player Win"+ ChncOfPlyrwin+" innn "+nxtMv);
            LongDivert = true;
        }
        else
        {
            nxtMv = Random.Range(1, 5);
        }
        if(Testing)
        {
            ChncOfPlyrwin = 0.1f;
        }
        manager.Sttime = false;
        transform.position = startPos.position;
        AllCellsLi = MazeGenSC.AllCellsLi;
        SolutionIndx = MazeGenSC.SolutionIndx;
        KeyPath = MazeGenSC.AllPaths[MazeGenSC.KeypathIdx];
        bool Diverged = false;
        for (int i = 0; i < SolutionIndx.Count; i++)
        {
            SolutV3.Add(AllCellsLi[SolutionIndx[i]].GetComponent<CellSC>().CenterSP.transform.position);
        }
        for(int i=0; i < KeyPath.Count; i++)
        {
            KeyPV3.Add(AllCellsLi[KeyPath[i]].GetComponent<CellSC>().CenterSP.transform.position);
            // The first index where the key path is more than 0.5 units from the solution marks
            // the split; crosspointDx is the last shared cell.
            if (Diverged == false && Vector3.Distance(KeyPV3[i], SolutV3[i]) > 0.5f)
            {
                Diverged = true;
                crosspointDx = i - 1;
            }
        }
        // A split at index 0 gives -1, clamped here to 0.
        if (crosspointDx < 0)
        {
            crosspointDx = 0;
        }
        // Example: an 8-cell key path that splits at index 3 gives crosspointDx 2. KeyPV3Rev then
        // runs from index 7 back to 2, and the next loop drops solution cells 0 to 2.
        for (int i = KeyPV3.Count-1; i >= crosspointDx; i--)
        {
            KeyPV3Rev.Add(KeyPV3[i]);
        }
        for (int i = 0; i <= crosspointDx; i++)
        {          
            SolutV3.RemoveAt(0);
        }
        // With an empty key path, CurrentSol stays empty and FindDirc moves straight on to the
        // later legs.
        if (KeyPV3.Count > 0)
            CurrentSol = KeyPV3;
        // When the bot stands on this cell, Pauses never picks down for a detour.
        FirstTrStep = AllCellsLi[MazeGenSC.Clmns / 2];
        // Starts the first pause timer; nothing moves until it runs out.
        Lock2 = true;
        SelectCharPlayer();
    }
    void SelectCharPlayer()
    {
        // Only these hero indices can be drawn; 0 keeps the bot's current sprite.
        int[] indices = {0,1,7,8,11,9,16,15};
        int charIdx = indices[ Random.Range(0, indices.Length)];
        if (charIdx != 0)
        {
            Sprite SPr = manager.Heroes[charIdx]; BotIcon.sprite = SPr;
            SpriteRenderer SR = GetComponent<SpriteRenderer>();
            SR.sprite = SPr; SR.color = Color.white;
        }
        if (PlayerPrefs.GetInt("Char") != 0)
            PlayerIcon.sprite = manager.Heroes[PlayerPrefs.GetInt("Char")]; 
    }
    public void AfterMazeGen(Vector3 orpos)
    {
        OrigPos = orpos;
        transform.position = OrigPos;
    }
    /// <summary>
    /// Lock1 is true during a step, so new moves are ignored. A blocked divert is cancelled, with
    /// nothing left to retrace, and the next pause is scheduled.
    /// </summary>
    void MoveP(int Dir)
    {
        if (Lock1) { return; }
        InitPos = transform.position;
        if (IfCanMove(Dir))
        {
            
            GetHitTrans(Dir, true);
            // TDir is the direction of travel, which KeepMoving uses to leave out the way back.
            TDir = Dir;  Lock1 = true;           
        }
        else
        {
            if (DivrtB == true)
            {
                DivrtB = false; Reverting = false; Lock2 = true;
            }
        }     
    }
    bool IfCanMove(int Dir)
    {
        GetHitTrans(Dir, true);
        // Only a hit tagged wl blocks. If the ray hits nothing, ToTarg keeps its previous target
        // and the test reads that.
        if (ToTarg.tag != "wl") { return true; }else { return false; }
    }
    bool KeepMoving()
    {
        AvailbDir.Clear(); DirCnt = 0; HitsL.Clear();
        // Each ray that hits adds to HitsL, so HitsL[i] matches direction i (0 up, 1 down, 2
        // right, 3 left) only when all four rays hit.
        for (int i = 0; i < 4; i++) { GetHitTrans(DirCnt, false); DirCnt++; }        
        int RevIdx = 0, CntDir = 0,CorrectDir =0;
        // RevIdx is the direction opposite to travel; skipping it keeps the bot from turning back
        // in a corridor.
        if (TDir == 0) {/*up*/ RevIdx = 1; }else if (TDir == 1){/*down*/ RevIdx = 0; }
        else if (TDir == 2) {/*right*/ RevIdx = 3; } else{/*left*/ RevIdx = 2; }
        for (int i = 0; i < HitsL.Count; i++)
        {
            if (i != RevIdx)
            {
                if (HitsL[i].tag != "wl") { CntDir++;CorrectDir = i;AvailbDir.Add(i); }
            }
        }
        // With exactly one open way the bot is in a corridor and carries on, e.g. moving up with
        // only left open. With none it is at a dead end: the target points back, but false ends
        // the step. Two or more ways mean a junction, which also ends the step.
        if (CntDir == 1) { ToTarg = HitsL[CorrectDir];  ToTargPos = ToTarg.position; TDir = CorrectDir; return true; }
        else if(CntDir == 0) { ToTarg = HitsL[RevIdx]; ToTargPos = ToTarg.position; TDir = RevIdx; return false; }
        return false;
    }
    void GetHitTrans(int DirCnt,bool Single)
    {
        Vector3 StartRayTrans; Vector2 RayDirec;
        if (DirCnt == 0)
        { RayDirec = Vector2.up; StartRayTrans = new Vector2(transform.position.x, transform.position.y + Scl); }
        else if (DirCnt == 1)
        { RayDirec = Vector2.down; StartRayTrans = new Vector2(transform.position.x, transform.position.y - Scl); }
        else if (DirCnt == 2)
        { RayDirec = Vector2.right; StartRayTrans = new Vector2(transform.position.x + Scl, transform.position.y); }
        else//left
        { RayDirec = Vector2.left; StartRayTrans = new Vector2(transform.position.x - Scl, transform.position.y); }
        Debug.DrawRay(StartRayTrans, RayDirec, Color.red, 500);
        // Rays are 5 units long. With Single the hit becomes the step target; otherwise it is
        // collected for KeepMoving.
        if (Physics.Raycast(StartRayTrans, RayDirec, out hit, 5f, WallLyer))
        {
            if (Single == false) { HitsL.Add(hit.transform); }
            else { ToTarg = hit.transform; ToTargPos = ToTarg.position; }
        }
    }
    public void StopPlayer()
    {
        Lock1 = false;
    }
    public void DeActivSP()
    {
        multiManager.InvisDialog();
        if (multiManager.EnmInvis)
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }
    bool GetPInMaze()
    {
        // The first two pauses make fixed entry moves, right then up, and return false so no
        // path-following happens; later calls return true.
        if (InMz == false)
        {
            if(inMzC == 0)
            {
                // Lock2 is set right away, so another pause follows this first step.
                MoveP(2); Lock2 = true;
                multiManager.GoInvisible(gameObject);//For Invisibilty Powerup
            }
            else
            {
                MoveP(0);
                InMz = true;
            }
            inMzC++;
            return false;            
        }           
        return true;
    }
    void Pauses()
    {
        GetPercntTOsol();
        // One roll in six gives a long pause that shrinks near the end of a leg: chance 0.5 at
        // halfway gives 1.5 to 5.5 seconds times 0.5. Otherwise the pause is 0.4 to 1.3 seconds.
        int Roll = Random.Range(0, 6);
        if (Roll == 2)
        {
            nxtMv = Random.Range(0.5f + 2f*ChncOfPlyrwin, 3f + 5 * ChncOfPlyrwin) * (1f- PercentTosol);
        }
        else
        {
            nxtMv = Random.Range(0.1f + 0.6f * ChncOfPlyrwin, 0.8f + 1 * ChncOfPlyrwin) ;
        }
        // A further 1 in (10 - lvl) roll, only in the first half of a leg, overrides this with a
        // long stall of 5 to 7 seconds at chance 0.5.
        Roll = Random.Range(0, 10-lvl);
        if(Roll == 2 & PercentTosol< 0.5f)
        {
            nxtMv = Random.Range(4f + 2f * ChncOfPlyrwin, 3f + 8 * ChncOfPlyrwin);
        }
        if (GetPInMaze())
        {
            // Example: chance 0.5 gives Max 2 and DivertRoll 0 to 4, so a detour comes 1 time in 5. A
            // lower player chance means fewer detours.
            int Max = Mathf.CeilToInt(4 * (1 - ChncOfPlyrwin));int DivertRoll;
            // A chance above 1 only occurs from level 3; level 4 rolls 0 to 2, which gives a
            // detour one time in three.
            if(ChncOfPlyrwin <= 1)
            {
                DivertRoll = Random.Range(0, 3 + Max);
            }
            else
            {
                DivertRoll = Random.Range(0, 5-Mathf.CeilToInt(lvl * 0.5f));
            }
            // Past 60% of a leg the bot never starts a detour.
            if (PercentTosol > 0.6f)
            {
                DivertRoll = 100;
            }
            if (DivertRoll != 0 || Reverting == true)
            {
                // Stored detours are undone one at a time, newest first, before the bot resumes
                // the path.
                if (DivertLst.Count > 0) { RevertToPath(); } else { FindDirc(); }
            }
            else
            {                
                if (LongDivert == false)
                {
                    // Without LongDivert, the next pause retraces this detour at once.
                    Reverting = true;
                }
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
    void RevertToPath()
    {
        // Removes the newest detour point and steps toward it; Reverting stays set while older
        // points remain.
        int TempDir = PosToDir(DivertLst[DivertLst.Count - 1]);
        DivertLst.RemoveAt(DivertLst.Count - 1);
        if (DivertLst.Count > 0)
        { Reverting = true; } else { Reverting = false; }
        MoveP(TempDir);
    }
    int PosToDir(Vector3 toPos)
    {
        // An x offset wins over a y offset, with a 0.1 tolerance; anything not right, left or up
        // counts as down.
        if (toPos.x - transform.position.x > 0.1f)
        {          
            return 2;
        }
        else if (toPos.x - transform.position.x < -0.1f)
        {
            return 3;
        }
        if (toPos.y - transform.position.y > 0.1f)
        {
            return 0;
        }
        return 1;
    }
    void GetPercntTOsol()
    {
        for(int i = 0; i < CurrentSol.Count; i++)
        {
            float Dist = Vector3.Distance(CurrentSol[i], transform.position);
            if(Dist < 0.5f)
            {
                // Progress is taken from the first path point within 0.5 units: point 5 of 11
                // gives 5 / 10 = 0.5. Off the path, the old value is kept.
                PercentTosol = (float)i / (CurrentSol.Count -1);
                break;
            }
        }
    }
    void FindDirc()
    {
        // Off the path, newIdx stays 0, so the bot heads for the path's first cell.
        int newIdx = 0;
        for (int i = 0;i < CurrentSol.Count;i++)
        {
            float Dist = Vector3.Distance(CurrentSol[i], transform.position);
            if (Dist < 0.5f)
            {
                // The target is the point after the one the bot stands on.
                newIdx = i + 1;
                break;
            }
        }
        if (newIdx < CurrentSol.Count)
        {
            if (CurrentSol[newIdx].x - transform.position.x > 0.1f)
            { MoveP(2); }
            else if (CurrentSol[newIdx].x - transform.position.x < -0.1f)
            { MoveP(3); }
            else if (CurrentSol[newIdx].y - transform.position.y > 0.1f)
            { MoveP(0); }
            else if (CurrentSol[newIdx].y - transform.position.y < -0.1f)
            { MoveP(1); }
        }
        else if(newIdx >= CurrentSol.Count & SolPathCount < 2)
        {
            // At the end of a leg the bot switches first to the return leg and then to the final
            // leg, and searches again on the new list. After the second switch, reaching the end
            // does nothing more.
            SolPathCount++;
            if (SolPathCount == 1)
            {
                multiManager.ChangeProgressBarS();
                CurrentSol = KeyPV3Rev;
            }
            else
            {
                CurrentSol = SolutV3;
            }
            FindDirc();
        }
    }
    public void MainPlyrWon()
    {
        Lock1 = Lock2 = false;
    }
    void GameOver()
    {
        multiManager.RecievedGameoVer();
    }
    void Update()
    {
        if (Lock2 == true)
        {
            // When the timer passes nxtMv the pause ends and Pauses picks the next move.
            timerB += Time.deltaTime;
            if (timerB >= nxtMv)
            { timerB = 0;Lock2 = false; Pauses(); }
        }
        if (Lock1 == true)
        {
            // A step takes 1 / spd seconds, about 0.17 at spd 6.
            timerM += Time.deltaTime * spd;
            transform.position = Vector2.Lerp(InitPos, ToTargPos, timerM);
            if (timerM >= 1)
            {
                // prevPos keeps the cell the step began from before InitPos moves on.
                timerM = 0;prevPos = InitPos;
                InitPos = ToTarg.position;
                transform.position = ToTarg.position;
                // The hit object's parent carries the cell data.
                CellSC cellsc = ToTarg.parent.GetComponent<CellSC>();
                if (cellsc.Exit)
                {                   
                    GameOver();Lock2 = true; Lock1 = false;                   
                }
                else if(cellsc.Key == true & KeyColl == false)
                {
                    multiManager.GoVisible();
                    BotKeyIcon.color = Color.green;
                    multiManager.PlayEnemKeySFX();
                    manager.ShowMssg("Opponent collected key", 2);
                    // A detour that ends on the key leaves nothing to retrace.
                    KeyColl = true;DivrtB = false;Reverting = false;Lock1 = false; Lock2 = true;
                }
                else
                {
                    // At a junction or dead end the step ends: a detour step records where it came
                    // from, and a pause is scheduled.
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
                // On the key path and the final leg the bar follows progress. On the return leg it
                // is reset to 0 once the last computed progress passes 0.9.
                if (SolPathCount == 0 || SolPathCount == 2)
                {
                    GetPercntTOsol();
                    multiManager.ProgressBaranimi(PercentTosol);
                }
                else if (SolPathCount == 1 & PercentTosol > 0.9)
                {
                    multiManager.ProgressBaranimi(0);
                }
            }
        }
    }
}
