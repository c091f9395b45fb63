/*
 * Tests the two-player race: against the bot on a 2D maze, against a bot whose maze lies in the
 * x–z plane next to a 3D level, and online through simulated network views. Peer records the RPCs
 * a view receives on the other device, so tests can see what this device sent. View builds a view
 * with a given id and ownership. Field reads private fields by reflection, so the bot's internal
 * plans can be compared with paths computed from the maze. Scene2D sets up each race, and Until,
 * Walk, At and Settle drive and inspect it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Maze2DTests;

/// <summary>The other device's copy of a view: records what it is sent.</summary>
public class Peer : MonoBehaviour
{
    /// <summary>
    /// Names of the RPCs received, in order; SendInitSetup and MoveTr do not add to it.
    /// </summary>
    public List<string> Got = new List<string>();
    public List<Vector3> Moves = new List<Vector3>();
    /// <summary>
    /// Face numbers from both StartMatchR and SendInitSetup.
    /// </summary>
    public List<int> Faces = new List<int>();
    [PunRPC] void SendInitReq() { Got.Add("SendInitReq"); }
    [PunRPC] void StartMatchR(int face) { Got.Add("StartMatchR"); Faces.Add(face); }
    [PunRPC] void SendInitSetup(int face) { Faces.Add(face); }
    [PunRPC] void SendGoverRpc() { Got.Add("SendGoverRpc"); }
    [PunRPC] void KeyCollectedrpc() { Got.Add("KeyCollectedrpc"); }
    /// <summary>
    /// Only the destination is kept; stage and progress are dropped.
    /// </summary>
    [PunRPC] void MoveTr(Vector3 to, int stage, float progress) { Moves.Add(to); }
}

/// <summary>Races against the bot and online, a rebuilt maze, invisibility.</summary>
public class RaceTests : GameTest
{
    /// <summary>
    /// Reads a non-public instance field of the runtime type by name. A misspelled or renamed field
    /// makes GetField return null, so the call throws instead of passing.
    /// </summary>
    internal static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>
    /// Maps cell indices to the world position of each cell's centre marker, the form in which the
    /// bot keeps its plans.
    /// </summary>
    static List<Vector3> Centres(Scene2D s, IEnumerable<int> path)
    {
        return path.Select(i => s.Maze.AllCellsLi[i].GetComponent<CellSC>().CenterTr.position).ToList();
    }

    /// <summary>A copy of a network view: a twin of this device's game or the other device's.</summary>
    internal static T View<T>(int id, bool mine) where T : MonoBehaviour, new()
    {
        // isMine decides which device the copy acts for. A SpriteRenderer is added because the
        // tests check visibility through it.
        var go = Obj("View" + id);
        var view = go.AddComponent<PhotonView>();
        view.viewID = id;
        view.isMine = mine;
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<T>();
    }

    [Fact]
    public void BotRace_TheBotWaits_TakesItsKey_ThenReachesTheExitAndTheGameIsLost()
    {
        var s = Scene2D.Load(bot: true);
        Engine.Frame();
        // After one frame the bot race has no wait panel showing.
        Assert.False(s.Multi.WaitPanel.activeSelf || s.Manager.Sttime);
        Vector3 start = s.Bot.transform.position;
        // For 0.9 seconds the bot stays exactly where it started.
        Engine.Run(0.9f);
        Assert.Equal(start, s.Bot.transform.position);
        // the first step right stops below the start, where the second goes up
        Until(() => Field<bool>(s.Bot, "InMz"));
        Assert.Equal((Vector2)s.Entrance.position, Field<Vector2>(s.Bot, "InitPos"));
        var bar = new List<float>();
        // Samples the key bar every step until the bot's key message appears; at least one sample
        // must lie strictly between 0 and 1.
        Until(() => { bar.Add(s.Multi.KeyBar.value); return s.Manager.MssgTxt.text == "Opponent collected key"; });
        var key = s.Maze.AllPaths[s.Maze.KeypathIdx];
        // At that moment the bot stands on the last cell of the key path.
        Assert.Equal(key.Last(), At(s, s.Bot.transform));
        Assert.Contains(bar, v => v > 0 && v < 1);
        Assert.Equal(Color.green, s.Bot.BotKeyIcon.color);
        Assert.True(s.Multi.EnemKeySFX.isPlaying);
        Until(() => s.Multi.LostPanel.activeSelf);
        Assert.Equal(s.Maze.SolutionIndx.Last(), At(s, s.Bot.transform));
        Assert.Equal(1f, s.Multi.KeyBar.value);
        Assert.Equal(1f, s.Multi.ExitBar.value);
        // Losing shows LostPanel and full bars, not the player's game-over panel.
        Assert.False(s.Manager.GameOverP.activeSelf);

        // from difficulty 3 the bot reads its level before the race starts and takes longer detours
        Fresh();
        PlayerPrefs.SetInt("FRun", 1);
        PlayerPrefs.SetInt("Diffc", 3);
        PlayerPrefs.SetInt("Rw", 26);
        PlayerPrefs.SetInt("Cl", 16);
        s = Scene2D.Load(bot: true);
        Engine.Frame();
        // LongDivert is already true after a single frame.
        Assert.True(Field<bool>(s.Bot, "LongDivert"));

        // a detour that a wall blocks leaves nothing to retrace, so the bot is not left reverting for good
        Fresh();
        // Seed 11 fixes the layout so the run repeats. The condition is checked on every step
        // until the race is lost.
        UnityEngine.Random.InitState(11);
        s = Scene2D.Load(bot: true);
        Until(() =>
        {
            Assert.False(Field<bool>(s.Bot, "Lock2") && Field<bool>(s.Bot, "Reverting") && Field<List<Vector3>>(s.Bot, "DivertLst").Count == 0);
            return s.Multi.LostPanel.activeSelf;
        });
    }

    [Fact]
    public void BotPath_RunsToTheKey_BackToWhereItLeftTheSolution_ThenOnToTheExit()
    {
        var s = Scene2D.Load(bot: true);
        Engine.Frame();
        var key = s.Maze.AllPaths[s.Maze.KeypathIdx];
        var sol = s.Maze.SolutionIndx;
        // cross is the index of the last cell that the key path and the solution share from the
        // start. For example, key 0,1,5,6 and solution 0,1,2 zip to true, true, false, which gives
        // two matches and cross 1.
        int cross = key.Zip(sol, (a, b) => a == b).TakeWhile(x => x).Count() - 1;
        Assert.Equal(cross, Field<int>(s.Bot, "crosspointDx"));
        // KeyPV3 is the whole key path. KeyPV3Rev walks back from the key to the crossing,
        // inclusive; with four key cells and cross 1 that is three cells. SolutV3 resumes at the
        // cell after the crossing.
        Assert.Equal(Centres(s, key), Field<List<Vector3>>(s.Bot, "KeyPV3"));
        Assert.Equal(Centres(s, Enumerable.Reverse(key).Take(key.Count - cross)), Field<List<Vector3>>(s.Bot, "KeyPV3Rev"));
        Assert.Equal(Centres(s, sol.Skip(cross + 1)), Field<List<Vector3>>(s.Bot, "SolutV3"));
        // the bar shows the share of the key path behind the bot
        Until(() => At(s, s.Bot.transform) == key[key.Count / 2]);
        Engine.Run(0.1f);
        // With 9 key cells, key.Count / 2 is 4 by integer division and the bar must read 4 / 8 =
        // 0.5, to three places.
        Assert.Equal((float)(key.Count / 2) / (key.Count - 1), s.Multi.KeyBar.value, 3);
    }

    [Fact]
    public void BotRace_ThePlayersArrivalFirstStopsTheBot_AndCountsAWin()
    {
        var s = Scene2D.Load(bot: true);
        // Slowing the bot to 0.2 lets the player's walk reach the exit first.
        s.Bot.spd = 0.2f;
        Walk(s, s.Maze.AllPaths[s.Maze.KeypathIdx]);
        Walk(s, s.Maze.SolutionIndx);
        Assert.True(s.Manager.GameOverP.activeSelf);
        Vector3 stopped = s.Bot.transform.position;
        // Ten more seconds leave the bot where it stopped with no loss shown, and Twn records one
        // win.
        Engine.Run(10);
        Assert.Equal(stopped, s.Bot.transform.position);
        Assert.False(s.Multi.LostPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Twn"));
    }

    [Fact]
    public void BotPlayer_RacesThroughAMazeLaidInXAndZ_AndStopsWhenThe3DPlayerEscapesFirst()
    {
        BotPlayer bot = null;
        Manager3D level = null;
        // The maze's angles are zeroed and it is offset by 9 * Scale. The bot is wired by hand,
        // and a disabled Manager3D is added so the second phase can make the 3D player escape.
        System.Func<Scene2D> race = () => Scene2D.Load(more: t =>
        {
            t.Maze.MazePG.localEulerAngles = Vector3.zero;
            t.Maze.MazePG.position = new Vector3(0, 9 * Scene2D.Scale, 0);
            t.AddMulti();
            bot = Obj("Bot").AddComponent<BotPlayer>();
            bot.gameObject.AddComponent<SpriteRenderer>();
            bot.startPos = t.Waiting;
            bot.manager = t.Manager;
            bot.MazeGenSC = t.Maze;
            bot.multiManager = t.Multi;
            bot.BotIcon = Scene2D.Ui<Image>("BotIcon");
            bot.PlayerIcon = Scene2D.Ui<Image>("PlayerIcon");
            bot.BotKeyIcon = Scene2D.Ui<Image>("BotKey");
            t.Multi.Bot = t.Maze.Bot = bot.gameObject;
            level = Add<Manager3D>("Manager3D");
            level.gameObject.SetActive(false);
        });
        var s = race();
        // Clmns / 2 is the middle cell of the first row; the next row is expected one unit further
        // along z, at height 0.
        var start = s.Maze.AllCellsLi[s.Maze.Clmns / 2].position;
        Assert.Equal(0, start.y, 3);
        Assert.Equal(start + Vector3.forward, s.Maze.AllCellsLi[s.Maze.Clmns + s.Maze.Clmns / 2].position);
        Until(() => s.Manager.MssgTxt.text == "Opponent collected key");
        Assert.Equal(s.Maze.AllPaths[s.Maze.KeypathIdx].Last(), At(s, bot.transform));
        Until(() => s.Multi.LostPanel.activeSelf);
        Assert.Equal(s.Maze.SolutionIndx.Last(), At(s, bot.transform));

        Fresh();
        s = race();
        Until(() => Field<bool>(bot, "InMz"));
        // Marking the key as collected and calling EnterExit(false) has the 3D player escape
        // first. The bot must freeze, and the game-over panel shows rather than the lost panel.
        level.KeyCollectedB = true;
        level.EnterExit(false);
        Vector3 stopped = bot.transform.position;
        Engine.Run(10);
        Assert.Equal(stopped, bot.transform.position);
        Assert.True(s.Manager.GameOverP.activeSelf && !s.Multi.LostPanel.activeSelf);
    }

    [Fact]
    public void Online_StartFaceMovesKeyAndGameOverPassBetweenTheDevices()
    {
        Scene2D s = null;
        PlayerSCMulti rival = null;
        Peer mineThere = null, rivalThere = null;
        // Sets the master flag before loading. View 1 is this device's player and view 2 the
        // rival, and the Peer copies take the opposite ownership so they record what reaches the
        // other device.
        void Match(bool master)
        {
            PhotonNetwork.isMasterClient = master;
            s = Scene2D.Load(more: t => t.AddMulti());
            // this device's twins, and the other device's copies of the two views
            View<PlayerSCMulti>(1, true);
            rival = View<PlayerSCMulti>(2, false);
            mineThere = View<Peer>(1, false);
            rivalThere = View<Peer>(2, true);
            Engine.Frame();
        }
        // the device that is not the master sends the start once, with its face, and its race starts
        PlayerPrefs.SetInt("CharS", 2);
        Match(false);
        // The face sent is the CharS value 2, and it is sent just once.
        Assert.Equal(new[] { "StartMatchR" }, mineThere.Got);
        Assert.Equal(new[] { 2 }, mineThere.Faces);
        Assert.False(s.Multi.WaitPanel.activeSelf);
        Assert.NotEmpty(s.Multi.KeySolV);

        Fresh();
        Match(true);
        // the master waits for the other device's start
        Assert.True(s.Multi.WaitPanel.activeSelf);
        // The rival's start arrives with face 0. The master's record for view 2 shows SendInitReq
        // before it, and the rival is placed at StartPosB.
        rivalThere.GetComponent<PhotonView>().RPC("StartMatchR", PhotonTargets.AllViaServer, 0);
        Assert.False(s.Multi.WaitPanel.activeSelf);
        Assert.Equal(new[] { "SendInitReq", "StartMatchR" }, rivalThere.Got);
        Assert.Equal(s.Multi.StartPosB.position, rival.transform.position);

        // Face 7 is shown as the sprite hero_7 on the bar.
        rivalThere.GetComponent<PhotonView>().RPC("SendInitSetup", PhotonTargets.Others, 7);
        Assert.Equal("hero_7", s.Multi.BarFace.sprite.name);

        // A local move is forwarded; the last MoveTr target equals the player's settled position.
        s.Player.MoveP(0);
        Settle(s);
        Assert.Equal(s.Player.transform.position, mineThere.Moves.Last());

        // five moves at once are replayed faster, and the bar follows the rival along its key path
        var way = s.Multi.KeySolV.Take(6).ToList();
        foreach (var to in way)
        {
            rivalThere.GetComponent<PhotonView>().RPC("MoveTr", PhotonTargets.Others, to, 0, 0f);
        }
        // Six queued moves give the player's speed times 1 + 5 * 0.5, that is 3.5 times.
        Assert.Equal(s.Player.spd * (1 + (way.Count - 1) * 0.5f), Field<float>(rival, "spd"));
        Until(() => rival.transform.position == way.Last(), 1);
        // Five steps along the key path put the bar at 5 over the path's last index, and the rival
        // is then invisible.
        Assert.Equal(5f / (s.Multi.KeySolV.Count - 1), s.Multi.KeyBar.value, 3);
        Assert.True(s.Multi.EnmInvis && !rival.GetComponent<SpriteRenderer>().enabled);

        // The key message makes the rival visible again, plays the sound, fills the key bar and
        // leaves the exit bar at 0.
        rivalThere.GetComponent<PhotonView>().RPC("KeyCollectedrpc", PhotonTargets.Others);
        Assert.Equal("Opponent collected key", s.Manager.MssgTxt.text);
        Assert.True(!s.Multi.EnmInvis && rival.GetComponent<SpriteRenderer>().enabled && s.Multi.EnemKeySFX.isPlaying);
        Assert.Equal((1f, 0f), (s.Multi.KeyBar.value, s.Multi.ExitBar.value));

        // After the rival's game over shows LostPanel, the player finishing still sends
        // SendGoverRpc.
        rivalThere.GetComponent<PhotonView>().RPC("SendGoverRpc", PhotonTargets.Others);
        Assert.True(s.Multi.LostPanel.activeSelf);
        Walk(s, s.Maze.AllPaths[s.Maze.KeypathIdx]);
        Walk(s, s.Maze.SolutionIndx);
        Assert.Contains("SendGoverRpc", mineThere.Got);
    }

    [Fact]
    public void RecreateMaze_RebuildsARecordedMazeCellForCell_AndStartsTheMatch()
    {
        var first = Scene2D.Load();
        var cells = first.Maze.AllCellsLi.Select(c => c.GetComponent<CellSC>()).ToList();
        // Each cell's walls become 1s and 0s in Up, Dn, Ri, Le order; positions, exit, key, lock
        // and solution are kept too, to compare after the rebuild.
        var record = cells.Select(c => new Vector4(c.Up.activeSelf ? 1 : 0, c.Dn.activeSelf ? 1 : 0, c.Ri.activeSelf ? 1 : 0, c.Le.activeSelf ? 1 : 0)).ToList();
        var places = first.Maze.AllCellsLi.Select(c => c.position).ToList();
        int exit = cells.FindIndex(c => c.Exit), key = cells.FindIndex(c => c.Key);
        var lockAt = first.Maze.Lock.position;
        var solution = first.Maze.SolutionIndx;

        Engine.Reset();
        RecreateMaze rec = null;
        var s = Scene2D.Load(bot: true, more: t =>
        {
            // The generator is disabled so only RecreateMaze builds the cells, from MazeRecL.
            t.Maze.enabled = false;
            rec = Obj("Recreate").AddComponent<RecreateMaze>();
            rec.mazegenSC = t.Maze;
            rec.CellPref = t.CellPref;
            rec.MazePG = t.Maze.MazePG;
            rec.KeyT = t.Maze.KeyT;
            rec.Lock = t.Maze.Lock;
            rec.StartPos = t.Multi.StartPosA = Obj("StartPos").transform;
            rec.Multimanager = t.Multi;
            rec.manager = t.Manager;
            rec.MzlvlAutoManager = Obj("Colours").AddComponent<AutoMzManager>();
            rec.MzlvlAutoManager.CellPref = t.CellPref;
            rec.MzlvlAutoManager.Palette = new[] { Color.white, Color.cyan };
            rec.MazeRecL = record;
        });
        // Before the rebuild the match waits.
        Assert.True(s.Multi.WaitPanel.activeSelf);
        rec.MazeRec(exit, 16, 10, key, true, 1, 1, 2);
        Assert.Equal(places, rec.AllCells.Select(c => c.position));
        Assert.Equal(cells.Select(c => (c.Up.activeSelf, c.Dn.activeSelf, c.Ri.activeSelf, c.Le.activeSelf)),
            rec.AllCells.Select(c => c.GetComponent<CellSC>()).Select(c => (c.Up.activeSelf, c.Dn.activeSelf, c.Ri.activeSelf, c.Le.activeSelf)));
        var rebuilt = rec.AllCells.Select(c => c.GetComponent<CellSC>()).ToList();
        Assert.True(rebuilt[exit].Exit && rebuilt[key].Key && s.Maze.KeyB);
        Assert.Equal((lockAt, rebuilt[key].CenterTr.position), (rec.Lock.position, rec.KeyT.position));
        // Walls take cyan, the second palette entry.
        Assert.Equal(Color.cyan, rebuilt[0].Up.GetComponent<SpriteRenderer>().color);
        Assert.Equal((s.Entrance.position, s.Entrance.position), (rec.StartPos.position, s.Player.transform.position));
        // The camera's x sits midway between the first cell and the last.
        Assert.Equal(rec.AllCells[0].position.x + rec.AllCells.Last().position.x, 2 * s.Manager.Cam.transform.position.x, 3);
        Assert.Equal(solution, s.Maze.SolutionIndx);
        // One frame later SecondPlFM is 2, the wait panel closes and the key path ends at the
        // key's centre.
        Engine.Frame();
        Assert.Equal((2, false), (s.Multi.SecondPlFM, s.Multi.WaitPanel.activeSelf));
        Assert.Equal(rebuilt[key].CenterTr.position, s.Multi.KeySolV.Last());
    }

    [Fact]
    public void Invisibility_TheBotHidesAfterItsFirstMove_AndShowsAgainWithItsKey()
    {
        ConnecteVisibleMssg tap = null;
        var s = Scene2D.Load(bot: true, more: t =>
        {
            tap = Obj("Connected").AddComponent<ConnecteVisibleMssg>();
            tap.manager = t.Manager;
            tap.managerMulti = t.Multi;
        });
        // The bot turns invisible after its first move: its renderer goes off and the dialog
        // shows; a tap then reports the hidden state.
        Until(() => s.Multi.EnmInvis);
        Assert.True(!s.Bot.GetComponent<SpriteRenderer>().enabled && s.Multi.InvisDialogP.activeSelf);
        Engine.Tap(tap.gameObject);
        Assert.Equal("Opponent is Connected but Invisible", s.Manager.MssgTxt.text);
        // Once the bot has its key, it shows again, the dialog closes and a tap reports it as
        // visible.
        Until(() => !s.Multi.EnmInvis);
        Assert.True(s.Bot.GetComponent<SpriteRenderer>().enabled && !s.Multi.InvisDialogP.activeSelf);
        Engine.Tap(tap.gameObject);
        Assert.Equal("Opponent is Connected and Visible", s.Manager.MssgTxt.text);
    }
}
