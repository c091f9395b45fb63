/*
 * Drives whole 3D levels frame by frame and checks running, turning, swiping and jumping, keys and
 * exits, the goal's level change, the free and wall cameras, paid views, the tutorial, hints,
 * music and the online match. Each test builds a level from Level3D inside a scene builder, loads
 * it, and then calls the controls' public handlers (MouseDown, OnMouseUp, TrnRi, TrnLe, SwipeD,
 * SwipeUp) as the interface would. Time only passes through Engine.Frame, Engine.Run and Until, so
 * positions and timers are read right after a known span. Touches go through Engine.Touches, which
 * Touch replaces each time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Level3D;

/// <summary>The 3D levels.</summary>
public class Level3DTests : GameTest
{
    /// <summary>
    /// Loads a one-scene build and runs a single frame so start-up work that waits for the first
    /// frame has happened; l is assigned inside the builder, so it is only set after LoadScene has
    /// invoked it.
    /// </summary>
    static Level3D Level(System.Action<Level3D> more = null)
    {
        Level3D l = null;
        Scene(() => l = Build(more));
        Engine.Frame();
        return l;
    }

    /// <summary>
    /// Clears the list first, so exactly one touch is ever present.
    /// </summary>
    static void Touch(float x, float y, TouchPhase phase)
    {
        Engine.Touches.Clear();
        Engine.Touches.Add(new Touch { position = new Vector2(x, y), phase = phase });
    }

    /// <summary>
    /// Starts at (100, 100), calls SwipeD on the began touch, runs one frame with the finger moved
    /// by (dx, dy), then ends it and calls SwipeUp. A mostly sideways offset such as (100, 5) turns
    /// the player; a mostly upward one such as (5, 100) makes it jump.
    /// </summary>
    static void Swipe(PlayerContro3D ctrl, float dx, float dy)
    {
        Touch(100, 100, TouchPhase.Began);
        ctrl.SwipeD();
        Touch(100 + dx, 100 + dy, TouchPhase.Moved);
        Engine.Frame();
        Touch(100 + dx, 100 + dy, TouchPhase.Ended);
        ctrl.SwipeUp();
    }

    [Fact]
    public void Run_GoesForwardUntilABlockOrRelease()
    {
        // The block's near face is at z 4.5 (5 minus half of 1) and the player's collider reaches
        // 0.3 ahead of its center, so a stop at z 4.2 means the player halted against the block;
        // the hit particles mark the collision.
        var l = Level(t => Box("Block", new Vector3(0, 0, 5), new Vector3(4, 2, 1), false, "Block"));
        l.Ctrl.MouseDown();
        Assert.Contains("Run", l.Figure.triggers);
        Until(() => l.M.Player.GetComponent<PlayerSC3D>().HitPartAnim.isPlaying, 2);
        Assert.Equal(4.2f, l.Player.position.z, 3);
        l.Ctrl.OnMouseUp();
        Assert.Contains("Idle", l.Figure.triggers);
        // After release, putting the player back at the origin and running a second shows nothing
        // keeps pushing it.
        l.Player.position = Vector3.zero;
        Engine.Run(1);
        Assert.Equal(Vector3.zero, l.Player.position);
    }

    [Fact]
    public void Turns_Step90InsideTheMaze_AndTurnFreelyOutsideUntilReleased()
    {
        var l = Level();
        // With StTime set, turns go in quarter steps that snap to the grid: from 100 a left turn
        // lands on 90, not 10, and two more left turns give 0 and then 270.
        l.M.StTime = true;
        l.Ctrl.TrnRi();
        Engine.Run(0.5f);
        Assert.Equal(90f, l.Player.eulerAngles.y);
        l.Player.eulerAngles = new Vector3(0, 100, 0);
        l.Ctrl.TrnLe();
        Engine.Run(0.5f);
        Assert.Equal(90f, l.Player.eulerAngles.y);
        l.Ctrl.TrnLe();
        Engine.Run(0.5f);
        l.Ctrl.TrnLe();
        Engine.Run(0.5f);
        Assert.Equal(270f, l.Player.eulerAngles.y);
        // With StTime cleared, a turn lasts as long as it is held; the asserted 300 is 30 degrees
        // past 270, and ClickRotUp stops it so the second 0.2 seconds add nothing.
        l.M.StTime = false;
        l.Ctrl.TrnRi();
        Engine.Run(0.2f);
        l.Ctrl.ClickRotUp();
        Engine.Run(0.2f);
        Assert.Equal(300f, l.Player.eulerAngles.y, 3);
    }

    [Fact]
    public void Swipes_TurnSideways_JumpUpAndLand_UnlessTheLevelForbidsIt()
    {
        var l = Level();
        l.M.StTime = true;
        Swipe(l.Ctrl, 100, 5);
        Engine.Run(0.5f);
        Assert.Equal(90f, l.Player.eulerAngles.y);
        Swipe(l.Ctrl, 5, 100);
        Until(() => l.Player.position.y > 3, 1);
        // Jump is a private field read through reflection; waiting for it to clear shows the
        // landing has finished.
        Until(() => !RaceTests.Field<bool>(l.Ctrl, "Jump"), 3);
        Assert.Equal(0, l.Player.position.y, 3);
        Assert.Contains("JumpEnd", l.Figure.triggers);
        // With noJump set, an upward swipe only shows the message and the player stays on the
        // floor.
        l.Ctrl.noJump = true;
        Swipe(l.Ctrl, 5, 100);
        Assert.Equal("Can't jump in this level", l.M.MssgTxt.text);
        Engine.Run(0.5f);
        Assert.Equal(0, l.Player.position.y, 3);
    }

    [Fact]
    public void Maze3D_EntranceStartsIt_TheDoorWaitsForTheKey_CoinsAddOne()
    {
        // Along z: the entrance trigger at 2 starts the maze, the coin at 4 adds one coin to both
        // PlayerPrefs and the text, the door at 8 tagged Ex stops the run with a message until the
        // key at (3, 0, 6) is taken.
        GameObject coin = null, key = null;
        var l = Level(t =>
        {
            var entrance = Box("Entrance", new Vector3(0, 0, 2), new Vector3(4, 2, 0.5f), true).AddComponent<EnterExitSC>();
            entrance.Enter = true;
            entrance.lvlEnvsc = t.Env;
            coin = Box("Coin", new Vector3(0, 0, 4), Vector3.one * 0.5f, true);
            coin.AddComponent<CoinSc>().lvlEnvsc = t.Env;
            Box("Door", new Vector3(0, 0, 8), new Vector3(4, 3, 0.5f), false, "Ex");
            key = Box("Key", new Vector3(3, 0, 6), Vector3.one, true);
            var take = key.AddComponent<TutorialBtns>();
            take.Key = true;
            take.manager = t.M;
            take.ParentObj = key;
        });
        l.Ctrl.MouseDown();
        Until(() => l.M.MssgTxt.gameObject.activeSelf, 3);
        Assert.Equal("Find the key to open the exit", l.M.MssgTxt.text);
        Assert.True(l.M.StTime && l.Player.position.z < 8 && !coin.activeSelf && l.M.CoinSFX.isPlaying);
        Assert.Equal((1, "1"), (PlayerPrefs.GetInt("Coins"), l.M.CoinsTxt.text));
        l.Ctrl.OnMouseUp();
        // Placing the player on the key and running one frame lets its trigger fire without a run.
        l.Player.position = new Vector3(3, 0, 6);
        Engine.Frame();
        Assert.True(l.M.KeyCollectedB && l.M.KeyFx.isPlaying && !key.activeSelf);
        l.Player.position = new Vector3(0, 0, 6);
        // With the key held, the run passes the door at z 8 and StTime is cleared as the maze is
        // left.
        l.Ctrl.MouseDown();
        Until(() => l.Player.position.z > 9, 2);
        Assert.False(l.M.StTime);
    }

    [Fact]
    public void Goal_PullsThePlayerIn_AndLoadsTheNextLevel_WhileTheLastLevelStays()
    {
        // The same recipe builds two scenes; l, goal and next are overwritten each time a builder
        // runs, so after a load they point at that scene's objects.
        Level3D l = null;
        GameObject goal = null, next = null;
        for (int i = 0; i < 2; i++)
        {
            Engine.AddScene("Level" + i, () => l = Build(t =>
            {
                // The goal sits 0.5 to the side of the player's line, so the pull toward its
                // center is visible.
                goal = Box("Goal", new Vector3(0.5f, 0, 3), Vector3.one, true);
                goal.AddComponent<ToNextLvl3D>().lvlManager = t.Env;
                next = Obj("Next");
                next.AddComponent<NextBtn3D>();
            }));
        }
        SceneManager.LoadScene(0);
        l.Ctrl.MouseDown();
        Until(() => l.M.TonxtLvlFx.isPlaying, 1);
        Assert.False(l.M.MainBtns.activeSelf);
        Until(() => Vector3.Distance(l.Player.position, goal.transform.position) < 0.2f, 0.3f);
        Until(() => SceneManager.GetActiveScene().buildIndex == 1, 1.5f);
        // Tapping Next in the last scene leaves Level1 active.
        Engine.Tap(next);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FreeCamera_PansAndZoomsWithinLimits_AndExitViewRestoresViewAndGravity()
    {
        // Limits are ±3 on x and z and ±2 on y; half a second of panning or zooming in each
        // direction reaches them, and the asserted offset (3, -2, 3) takes x and z from CamLimP
        // and y from CamLimN.
        PlayerCamSc3D show = null;
        var l = Level(t =>
        {
            t.M.CamLimP = new Vector3(3, 2, 3);
            t.M.CamLimN = new Vector3(-3, -2, -3);
            show = Add<PlayerCamSc3D>("ShowCamera");
            show.manger = t.M;
        });
        show.ShowCamCTRl();
        Assert.True(l.Cam.gameObject.activeSelf && !l.M.MainBtns.activeSelf);
        Vector3 start = l.Cam.CamTrans.position;
        l.Cam.Right();
        Engine.Run(0.5f);
        l.Cam.Up();
        Engine.Run(0.5f);
        l.Cam.ZoomIn();
        Engine.Run(0.5f);
        Assert.Equal(start + new Vector3(3, -2, 3), l.Cam.CamTrans.position);
        // Gravity is switched off first so the test shows ExitView switching it back on.
        l.Player.GetComponent<Rigidbody>().useGravity = false;
        l.Cam.ExitView();
        Assert.True(!l.Cam.gameObject.activeSelf && l.M.MainBtns.activeSelf && l.Player.GetComponent<Rigidbody>().useGravity);
        Engine.Run(1.1f);
        Assert.Equal(l.Rig.initialCamPos, l.Cam.CamTrans.localPosition);
        // The start is measured again, so the pan limit applies anew from the restored view: Left
        // moves exactly 3 on x.
        show.ShowCamCTRl();
        start = l.Cam.CamTrans.position;
        l.Cam.Left();
        Engine.Run(0.5f);
        Assert.Equal(start.x - 3, l.Cam.CamTrans.position.x);
    }

    [Fact]
    public void WallCamera_EasesInWithAWallClose_AndOutWhenClear_AndLevel11KeepsTheLastGround()
    {
        GameObject wall = null;
        // A wall on layer 9 half a unit behind the player, within the rig's 1.5 hit distance.
        var l = Level(t => wall = Box("Wall", new Vector3(0, 0, -1), new Vector3(4, 3, 0.5f), false, "Untagged", 9));
        Engine.Run(1);
        Assert.Equal((l.Rig.FinalCamPos, l.Rig.FinalRot), (l.Rig.cam1.localPosition, l.Rig.cam1.localEulerAngles));
        wall.transform.position = new Vector3(0, 0, -20);
        Engine.Run(1);
        Assert.Equal(l.Rig.initialCamPos, l.Rig.cam1.localPosition);

        // The wall is lowered until its top is at y 0.98, just under the rig; with LvlSpc set one
        // frame records LstGrnd.
        wall.transform.position = new Vector3(0, -2.02f, 0);
        l.Rig.LvlSpc = true;
        Engine.Frame();
        Assert.Equal(new Vector3(0, 1, -0.4f), l.Rig.LstGrnd);
        // At (5, 0, 5) the player is off the wall's footprint (x -2 to 2, z -0.25 to 0.25), yet
        // LstGrnd keeps its value.
        l.Player.position = new Vector3(5, 0, 5);
        Engine.Frame();
        Assert.Equal(new Vector3(0, 1, -0.4f), l.Rig.LstGrnd);
    }

    [Fact]
    public void TopView_AlonePays100Coins_OrWatchesAnAd_AndInAMatchComesAtOnce()
    {
        // Three view triggers at z 2, 4 and 6. With 150 coins the first takes 100, leaving 50; the
        // second finds fewer than 100 coins and still shows its view with coins unchanged, with
        // ads initialized; the third is a match view and costs nothing.
        UnityAdsSC ads = null;
        var l = Level(t =>
        {
            for (int i = 1; i <= 3; i++)
            {
                var view = Box("Top" + i, new Vector3(0, 0, 2 * i), new Vector3(4, 2, 0.2f), true).AddComponent<ShowMz>();
                view.lvlenv = t.Env;
                view.manager = t.M;
                // Each trigger's camera z equals its number, so the camera position tells which
                // trigger fired.
                view.TopViewcampos = new Vector3(0, 20, i);
                view.TopViewcamRot = new Vector3(90, 0, 0);
                view.Multiplayer = i == 3;
            }
            ads = Add<UnityAdsSC>("Ads");
        });
        ads.InitializedAds();
        PlayerPrefs.SetInt("Coins", 150);
        l.Ctrl.MouseDown();
        Until(() => l.Cam.CamTrans.position == new Vector3(0, 20, 1), 1);
        Assert.Equal((50, new Vector3(90, 0, 0)), (PlayerPrefs.GetInt("Coins"), l.Cam.CamTrans.eulerAngles));
        // Gravity stays off while the top view is shown.
        Assert.False(l.Player.GetComponent<Rigidbody>().useGravity);
        Until(() => l.Cam.CamTrans.position == new Vector3(0, 20, 2), 1);
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Until(() => l.Cam.CamTrans.position == new Vector3(0, 20, 3), 1);
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void SolutionView_IsFreeOnce_ThenGoesThroughTheAdDialog_AndClosesAfterMaxT()
    {
        ShowSol3d tap = null;
        var l = Level(t =>
        {
            tap = Add<ShowSol3d>("ShowSolution");
            tap.SolCam = t.M.SolCam.gameObject;
            tap.manger = t.M;
        });
        PlayerPrefs.SetInt("Coins", 200);
        Engine.Tap(tap.gameObject);
        Assert.True(l.M.SolCam.gameObject.activeSelf && l.M.SolCam.TimerObj.activeSelf);
        // The solution camera opens 20 units straight above the player.
        Assert.Equal(l.Player.position + new Vector3(0, 20, 0), l.M.SolCam.transform.position);
        Engine.Run(1);
        Assert.Equal("4 sec", l.M.SolCam.tmrTx.text);
        Engine.Run(4.1f);
        Assert.False(l.M.SolCam.gameObject.activeSelf || l.M.SolCam.TimerObj.activeSelf);
        // The first use is free and stores hint 1; the second costs 150, taking 200 down to 50.
        Assert.Equal((1, 200), (PlayerPrefs.GetInt("hint"), PlayerPrefs.GetInt("Coins")));
        Engine.Tap(tap.gameObject);
        Assert.True(l.M.SolCam.gameObject.activeSelf);
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Engine.Tap(tap.gameObject);
        Assert.False(l.M.SolCam.gameObject.activeSelf);
    }

    [Fact]
    public void Tutorial_EachStepShowsAndHidesItsHint_AndTheLastStoresTutInit()
    {
        GameObject start = null, run = null, right = null, jump = null, panel = null;
        // Builds one tutorial trigger; RightTut and LeftTut share the same hint object.
        TutorialBtns Step(Level3D t, string name, float z)
        {
            var step = Box(name, new Vector3(0, 0, z), Vector3.one, true).AddComponent<TutorialBtns>();
            step.manager = t.M;
            step.PlayerTr = t.Player;
            step.RunTut = run;
            step.RightTut = right;
            step.LeftTut = right;
            step.JumpTut = jump;
            return step;
        }
        var l = Level(t =>
        {
            run = Obj("RunHint");
            right = Obj("RightHint");
            jump = Obj("JumpHint");
            panel = Obj("Welcome");
            foreach (var hint in new[] { run, right, jump })
            {
                hint.SetActive(false);
            }
            // The Start step sits at z 30, out of the run's reach, and is triggered by the tap
            // instead; the others lie at z 2, 4, 6 and 8 along the run.
            var first = Step(t, "Start", 30);
            first.StartTut = true;
            first.ParentObj = panel;
            start = first.gameObject;
            Step(t, "EndRun", 2).EndRunColid = true;
            var turn = Step(t, "Turn", 4);
            turn.StartTrnRight = true;
            turn.toAngl = 90;
            Step(t, "Jump", 6).Jump = true;
            Step(t, "Next", 8).NxtLvl = true;
        });
        Engine.Tap(start);
        Assert.True(!panel.activeSelf && run.activeSelf);
        l.Ctrl.MouseDown();
        // Running past z 4.5 crosses the EndRun step at 2 and the Turn step at 4.
        Until(() => l.Player.position.z > 4.5f, 1);
        l.Ctrl.OnMouseUp();
        Assert.True(!run.activeSelf && right.activeSelf);
        // The turn step's toAngl is 90, so a right turn to 90 hides its hint.
        l.M.StTime = true;
        l.Ctrl.TrnRi();
        Engine.Run(0.5f);
        Assert.False(right.activeSelf);
        l.Player.position = new Vector3(0, 0, 6);
        Engine.Frame();
        Assert.True(jump.activeSelf);
        // Lifting the player clear of the Jump box, whose top is at y 1, stands for a jump and
        // hides the jump hint.
        l.Player.position = new Vector3(0, 1.5f, 6.5f);
        Engine.Frame();
        Assert.False(jump.activeSelf);
        // TutInit stays 0 until the Next step at z 8 is reached.
        Assert.Equal(0, PlayerPrefs.GetInt("TutInit"));
        l.Player.position = new Vector3(0, 0, 8);
        Engine.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("TutInit"));
    }

    [Fact]
    public void LevelSetup_Level1SteersWithButtons_AndAHintComesAfter180sThreeTimesAtMost()
    {
        GameObject hint = null;
        HIntMssg timer = null;
        var l = Level(t =>
        {
            t.Env.gameObject.AddComponent<CircLvl1>();
            t.Ctrl.LeftBtn.SetActive(false);
            t.Ctrl.RighBtn.SetActive(false);
            hint = Obj("Hint");
            hint.SetActive(false);
            timer = Add<HIntMssg>("HintTimer");
            timer.Targ1 = hint;
        });
        // CircLvl1 sets the turn speed to 3.5 and swaps swiping for the left and right buttons.
        Assert.Equal((3.5f, false), (l.Ctrl.RtSpd, l.Ctrl.SwipAct));
        Assert.True(l.Ctrl.LeftBtn.activeSelf && l.Ctrl.RighBtn.activeSelf && !l.Ctrl.SwipeArea.activeSelf);
        // The hint shows between 179 and 180.1 seconds and counts its first showing in HntMssg.
        Engine.Run(179);
        Assert.False(hint.activeSelf);
        Engine.Run(1.1f);
        Assert.True(hint.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("HntMssg"));
        // With the count already 3, a fresh level's hint timer turns itself off.
        PlayerPrefs.SetInt("HntMssg", 3);
        l = Level(t => timer = Add<HIntMssg>("HintTimer"));
        Assert.False(timer.gameObject.activeSelf);
    }

    [Fact]
    public void Music_OneManagerAcrossScenes_PlaysEachLevelsTrack_FadingOutAndIn()
    {
        // Scenes in order: 0 Intro, 1 Level, 2 MultiPlayer3D, 3 IntroMultiPlayer; both level
        // scenes use Lvl 1.
        MusicManager first = null, copy = null;
        Engine.AddScene("Intro", () =>
        {
            first = Add<AudioSource>("Music").gameObject.AddComponent<MusicManager>();
            first.GetComponent<AudioSource>().clip = new AudioClip { name = "tavern" };
        });
        foreach (string name in new[] { "Level", "MultiPlayer3D" })
        {
            Engine.AddScene(name, () => Build(t =>
            {
                t.M.Lvl = 1;
                copy = Add<AudioSource>("Music").gameObject.AddComponent<MusicManager>();
            }));
        }
        Engine.AddScene("IntroMultiPlayer", () => { });
        // Read through first each time, since that manager is the one kept across scenes.
        var source = (System.Func<AudioSource>)(() => first.GetComponent<AudioSource>());
        PlayerPrefs.SetInt("TutInit", 1);
        SceneManager.LoadScene(0);
        SceneManager.LoadScene(1);
        // A destroyed component tests false, so the second scene's manager is gone while the first
        // one remains.
        Assert.True(first && !copy);
        Engine.Frame();
        // The track change fades the volume to 0, then back up to 0.95 with the new clip.
        Until(() => source().volume == 0, 2);
        Until(() => source().volume == 0.95f, 2);
        Assert.Equal("Western", source().clip.name);
        SceneManager.LoadScene(2);
        Engine.Run(4);
        Assert.Equal(("SciFi", 0.65f), (source().clip.name, source().volume));
        // With TutInit back at 0, the intro returns to the tavern clip and the level plays
        // Tutorial.
        PlayerPrefs.SetInt("TutInit", 0);
        SceneManager.LoadScene("IntroMultiPlayer");
        Engine.Run(4);
        Assert.Equal("tavern", source().clip.name);
        SceneManager.LoadScene(1);
        Engine.Run(4);
        Assert.Equal("Tutorial", source().clip.name);
        // With Sound stored as 1 the track is no longer switched.
        PlayerPrefs.SetInt("Sound", 1);
        SceneManager.LoadScene(2);
        Engine.Run(4);
        Assert.Equal("Tutorial", source().clip.name);
    }

    [Fact]
    public void Online3D_OwnRunIsSentFromTheManager_AndTheRivalsRunIsReplayed()
    {
        MultiPManager multi = null;
        // This device acts as the master client.
        PhotonNetwork.isMasterClient = true;
        var l = Level(t =>
        {
            var key = Box("Key", new Vector3(10, 0, 0), Vector3.one, true).AddComponent<TutorialBtns>();
            key.Key = true;
            key.manager = t.M;
            key.ParentObj = key.gameObject;
            Box("Door", new Vector3(10, 0, 3), new Vector3(4, 3, 0.5f), false, "Ex");
            multi = Add<MultiPManager>("Multi");
            multi.tag = "MultiPManager";
            multi.StartPosA = multi.StartPosB = Obj("Start").transform;
            multi.MaleP = Obj("RivalMale");
            multi.MaleP.AddComponent<Animator>();
            multi.MaleP.SetActive(false);
            multi.WaitPanel = Obj("Wait");
            multi.InvisDialogP = Obj("Invisible");
            multi.MazeGenSC = Add<MazeGen>("Maze");
            multi.MazeGenSC.enabled = false;
            // The maze generator is disabled and given a single empty path.
            multi.MazeGenSC.AllPaths.Add(new System.Collections.Generic.List<int>());
            multi.KeyBar = Add<Slider>("KeyBar");
            multi.BarFace = Add<Image>("Face");
            var manager = Add<managerSC>("Manager");
            manager.tag = "Manager";
            // Five hero sprites; face index 0 picks hero_0.
            manager.Heroes = Enumerable.Range(0, 5).Select(i => new Sprite { name = "hero_" + i }).ToArray();
            manager.GameOverP = Obj("GameOver");
            manager.multiManager = multi;
        });
        RaceTests.View<PlayerSCMulti>(1, true);
        RaceTests.View<PlayerSCMulti>(2, false);
        // The Peer components record what the other device receives: mineThere for this player's
        // view 1, rivalThere for the rival's view 2.
        Peer mineThere = RaceTests.View<Peer>(1, false), rivalThere = RaceTests.View<Peer>(2, true);
        Engine.Frame();
        // the master waits for the other device's start, which carries its face model
        Assert.True(l.Ctrl.MutiP && multi.WaitPanel.activeSelf);
        // with no figure chosen the other device sends 0 and answers the face request as this one does
        var view = rivalThere.GetComponent<PhotonView>();
        // PlayerPrefs were cleared, so CharS reads 0.
        view.RPC("StartMatchR", PhotonTargets.AllViaServer, PlayerPrefs.GetInt("CharS"));
        Assert.Equal((0, true, false), (multi.SecondPlFM, multi.MaleP.activeSelf, multi.WaitPanel.activeSelf));
        l.Ctrl.MouseDown();
        Engine.Run(1.1f);
        l.Ctrl.OnMouseUp();
        // A run of 1.1 seconds sends two moves, the last at the player's current z.
        Assert.Equal(2, mineThere.Moves.Count);
        Assert.Equal(l.Player.position.z, mineThere.Moves.Last().z);

        mineThere.GetComponent<PhotonView>().RPC("SendInitReq", PhotonTargets.Others);
        // The single face this device answered with is sent back as the rival's setup, so the bar
        // shows hero_0.
        view.RPC("SendInitSetup", PhotonTargets.Others, mineThere.Faces.Single());
        Assert.Equal("hero_0", multi.BarFace.sprite.name);
        view.RPC("MoveTr", PhotonTargets.Others, new Vector3(1, 0, 2), 1, 0.5f);
        Assert.Contains("Run", multi.MaleP.GetComponent<Animator>().triggers);
        Engine.Run(1.1f);
        // The rival figure lands at the sent x and z with y 0.68, and the key bar takes the sent
        // 0.5.
        Assert.Equal(new Vector3(1, 0.68f, 2), multi.MaleP.transform.position);
        Assert.Equal(0.5f, multi.KeyBar.value);

        // the own key and escape reach the other device: its bars switch and it gets the lost panel
        l.Player.position = new Vector3(10, 0, 0);
        // One frame on the key at (10, 0, 0) collects it; the door at z 3 is then passed.
        Engine.Frame();
        l.Ctrl.MouseDown();
        Until(() => l.Player.position.z > 4, 3);
        Assert.Equal(new[] { "KeyCollectedrpc", "SendGoverRpc" }, mineThere.Got);
    }
}
