/*
 * Exercises the 2D maze game: the difficulty slider, character tiles, the generated maze's shape,
 * sliding moves with stops and arrow flashes, tracks, fire hazards, thriller mode and the
 * auto-navigate toggle. Most tests load Scene2D's default level and move the player only through
 * MoveP with a direction index, then Settle until the slide ends. At finds which cell the player
 * stands on; Walk combines At, the maze's stored paths and MoveP to reach a path's end. Direction
 * indices follow Wall's order, 0 up, 1 down, 2 right, 3 left, so d ^ 1 is the opposite direction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Difficulty, character, the 2D maze, hazards, thriller mode, auto-navigate.</summary>
public class Maze2DTests : GameTest
{
    /// <summary>The cell the player stands on; -1 at the entrance.</summary>
    internal static int At(Scene2D s, Transform who = null)
    {
        // FindIndex gives -1 when no cell center lies within 0.1, as at the entrance.
        Vector3 p = (who ?? s.Player.transform).position;
        return s.Maze.AllCellsLi.FindIndex(c => Vector3.Distance(c.position, p) < 0.1f);
    }

    /// <summary>Runs frames until the player has stood still past the end of a step.</summary>
    internal static void Settle(Scene2D s)
    {
        // Twelve still frames in a row are needed; any movement resets the count, so a short pause
        // within a slide does not end it.
        for (int still = 0; still < 12;)
        {
            Vector3 last = s.Player.transform.position;
            Engine.Frame();
            still = s.Player.transform.position == last ? still + 1 : 0;
        }
    }

    static GameObject Wall(CellSC c, int dir) { return new[] { c.Up, c.Dn, c.Ri, c.Le }[dir]; }

    /// <summary>Swipes as a player would along the maze's only way to the end of the target path.</summary>
    internal static void Walk(Scene2D s, List<int> target)
    {
        var m = s.Maze;
        // At most 200 moves, stopping once the player stands on the target's last cell.
        for (int n = 0; n < 200 && At(s) != target.Last(); n++)
        {
            int at = At(s), dir = 0;
            // From the entrance (-1) the only way is up into the maze.
            if (at >= 0)
            {
                // Takes the stored path holding this cell, side paths first and the solution last,
                // and cuts it after this cell.
                var here = m.AllPaths.Append(m.SolutionIndx).First(p => p.Contains(at));
                here = here.Take(here.IndexOf(at) + 1).ToList();
                int common = here.Zip(target, (a, b) => a == b).TakeWhile(x => x).Count();
                // If the route here runs past the shared part, step back one cell; otherwise step
                // to the target's next cell. With here [5, 15, 25] and target [5, 15, 16], common
                // is 2 and next is 15; with here [5, 15], next is target[2], 16.
                int next = here.Count > common ? here[here.Count - 2] : target[here.Count];
                // A row up is +Clmns (0), a row down -Clmns (1), +1 is right (2), anything else
                // left (3).
                dir = next == at + m.Clmns ? 0 : next == at - m.Clmns ? 1 : next == at + 1 ? 2 : 3;
            }
            s.Player.MoveP(dir);
            Settle(s);
        }
    }

    static List<int> Open(CellSC c) { return Enumerable.Range(0, 4).Where(d => !Wall(c, d).activeSelf).ToList(); }

    static List<int> Flashed(Scene2D s)
    {
        return Enumerable.Range(0, 4).Where(d => s.Player.ArrowsL[d].state == "Arrow").ToList();
    }

    [Fact]
    public void Difficulty_FirstRunStoresLevel1_AndAMovedSliderSnapsToALevel()
    {
        Slider slider = null;
        DiffcSlider diff = null;
        Scene(() =>
        {
            slider = Add<Slider>("Difficulty");
            slider.maxValue = 100;
            diff = slider.gameObject.AddComponent<DiffcSlider>();
            diff.DiffTxt = Add<Text>("Label");
        });
        Engine.Frame();
        // The first run stores level 1, a 16 by 10 maze, and sets the slider to 25.
        Assert.Equal((1, 16, 10, 25f, "Intermediate"), (PlayerPrefs.GetInt("Diffc"), PlayerPrefs.GetInt("Rw"), PlayerPrefs.GetInt("Cl"), slider.value, diff.DiffTxt.text));
        slider.value = 55;
        // A value of 55 snaps to 50 and level 2; 100 gives level 4. CangeS comes before
        // SliderChange as in the interface.
        diff.CangeS();
        diff.SliderChange();
        Assert.Equal((2, 22, 14, 50f, "Advance"), (PlayerPrefs.GetInt("Diffc"), PlayerPrefs.GetInt("Rw"), PlayerPrefs.GetInt("Cl"), slider.value, diff.DiffTxt.text));
        slider.value = 100;
        diff.CangeS();
        diff.SliderChange();
        Assert.Equal((4, 32, 20, 100f, "Expert"), (PlayerPrefs.GetInt("Diffc"), PlayerPrefs.GetInt("Rw"), PlayerPrefs.GetInt("Cl"), slider.value, diff.DiffTxt.text));
    }

    [Fact]
    public void Character_TapStoresTheSpritesId_AndTheSavedTileIsChosenOnLoad()
    {
        PlayerPrefs.SetInt("CharCindex", 2);
        var tiles = new List<CHarSelect>();
        Scene(() =>
        {
            var row = Obj("Characters");
            foreach (int id in new[] { 0, 7, 3 })
            {
                var tile = Obj("Tile", row.transform);
                tile.AddComponent<Image>();
                Add<Image>("Face", tile.transform).sprite = new Sprite { name = "hero_" + id };
            }
            // the saved tile starts before the first one
            for (int i = 2; i >= 0; i--)
            {
                // Inserting at 0 while counting down keeps tiles in child order.
                tiles.Insert(0, row.transform.GetChild(i).gameObject.AddComponent<CHarSelect>());
            }
        });
        Engine.Frame();
        // Saved index 2 is the tile showing hero_3, so Char becomes 3.
        Assert.Equal((3, 2), (PlayerPrefs.GetInt("Char"), PlayerPrefs.GetInt("CharCindex")));
        Engine.Tap(tiles[1].gameObject);
        Assert.Equal((7, 1), (PlayerPrefs.GetInt("Char"), PlayerPrefs.GetInt("CharCindex")));
        // The chosen tile's image has alpha 0.8, the others 0.5.
        Assert.Equal(new[] { 0.5f, 0.8f, 0.5f }, tiles.Select(t => t.GetComponent<Image>().color.a));
    }

    [Fact]
    public void Maze_IsPerfect_WithTheStartBelowTheExitAboveAndTheKeyAtADeadEnd()
    {
        var m = Scene2D.Load().Maze;
        var cells = m.AllCellsLi.Select(c => c.GetComponent<CellSC>()).ToList();
        int passages = 0;
        for (int i = 0; i < cells.Count; i++)
        {
            // The maze is 10 columns wide: i % 10 < 9 skips the right-hand column, and each shared
            // wall must agree from both sides.
            if (i % 10 < 9)
            {
                Assert.Equal(cells[i].Ri.activeSelf, cells[i + 1].Le.activeSelf);
                passages += cells[i].Ri.activeSelf ? 0 : 1;
            }
            if (i + 10 < cells.Count)
            {
                Assert.Equal(cells[i].Up.activeSelf, cells[i + 10].Dn.activeSelf);
                passages += cells[i].Up.activeSelf ? 0 : 1;
            }
        }
        // A perfect maze has one passage fewer than cells, so the open right and up walls must
        // count cells.Count - 1.
        Assert.Equal(cells.Count - 1, passages);
        Assert.False(cells[5].Dn.activeSelf);
        int exit = m.SolutionIndx.Last();
        // The exit lies at index 150 or more with its top open, and the solution starts at 5,
        // whose bottom is open.
        Assert.True(exit >= 150 && cells[exit].Exit && !cells[exit].Up.activeSelf && m.SolutionIndx[0] == 5);
        var key = m.AllPaths[m.KeypathIdx];
        // The key ends its path at a cell with one open side, and that path avoids the exit.
        Assert.True(cells[key.Last()].Key && m.KeyB && Open(cells[key.Last()]).Count == 1 && !key.Contains(exit));

        // where no dead end lies off the way to the drawn exit, the exit moves on and the bot races through
        Fresh();
        UnityEngine.Random.InitState(46);
        Scene2D s = null;
        Assert.DoesNotContain("Error", MenuTests.Logged(() => { s = Scene2D.Load(bot: true); Engine.Frame(); }));
        key = s.Maze.AllPaths[s.Maze.KeypathIdx];
        exit = s.Maze.SolutionIndx.Last();
        Assert.True(s.Maze.KeyB && !key.Contains(exit));
        // The bot reaches the key first, then the exit, where the other side's lost panel appears.
        Until(() => At(s, s.Bot.transform) == key.Last());
        Until(() => s.Multi.LostPanel.activeSelf);
        Assert.Equal(exit, At(s, s.Bot.transform));
    }

    [Fact]
    public void Maze2D_TheExitWaitsForTheKey_ThenEndsTheGame()
    {
        var s = Scene2D.Load();
        Walk(s, s.Maze.SolutionIndx);
        Assert.Equal(s.Maze.SolutionIndx.Last(), At(s));
        // At the exit without the key the game goes on.
        Assert.Equal("Find the key to unlock", s.Manager.MssgTxt.text);
        Assert.False(s.Manager.GameOverP.activeSelf);
        Walk(s, s.Maze.AllPaths[s.Maze.KeypathIdx]);
        Assert.Equal("Exit unlocked", s.Manager.MssgTxt.text);
        Assert.False(s.Manager.KeyObj.activeSelf || s.Manager.LockObj.activeSelf || s.Maze.KeyB);
        Assert.Equal(Color.green, s.Player.MyKeyIcon.color);
        // the slide ends on the key, so a swipe there is taken at once
        var key = s.Maze.AllPaths[s.Maze.KeypathIdx].Last();
        var keyCell = s.Maze.AllCellsLi[key].GetComponent<CellSC>();
        // back is the opposite of the last move, stepping off the key cell.
        int back = s.Player.TrMovesL.Last() ^ 1;
        s.Player.MoveP(back);
        Settle(s);
        keyCell.Key = true;
        // Setting the key flag again and stopping the step sound lets the test see both change on
        // the return.
        s.Player.StepSFX.isPlaying = false;
        s.Player.MoveP(back ^ 1);
        Until(() => !keyCell.Key, 5);
        Assert.True(s.Player.StepSFX.isPlaying);
        s.Player.MoveP(back);
        // A swipe made on the key cell is taken right away, so after half a second the player has
        // left it.
        Engine.Run(0.5f);
        Assert.NotEqual(key, At(s));
        Walk(s, s.Maze.SolutionIndx);
        Assert.True(s.Manager.GameOverP.activeSelf);
        // Reaching the exit with the key ends the game and stops the timer.
        Assert.False(s.Manager.Sttime);
    }

    [Fact]
    public void Slide_StopsOnlyAtJunctionsAndDeadEnds_FlashingTheWaysOn()
    {
        var s = Scene2D.Load();
        s.Player.MoveP(0);
        for (int n = 0; n < 6; n++)
        {
            Settle(s);
            var cell = s.Maze.AllCellsLi[At(s)].GetComponent<CellSC>();
            var open = Open(cell);
            // A cell with two open sides is a corridor the slide passes through, so it never stops
            // there.
            Assert.NotEqual(2, open.Count);
            var flashed = Flashed(s);
            // At a junction every way on flashes except the one the player came from; a dead end
            // flashes nothing.
            Assert.Equal(open.Count == 1 ? 0 : open.Count - 1, flashed.Count);
            Assert.Subset(open.ToHashSet(), flashed.ToHashSet());
            Assert.True(s.Player.StepSFX.isPlaying);
            // Arrow states are cleared so flashes from this stop are not counted at the next one.
            s.Player.ArrowsL.ForEach(a => a.state = null);
            s.Player.MoveP(open.Count == 1 ? open[0] : flashed[0]);
        }
    }

    [Fact]
    public void Tracks_AreLaidAlongTheWay_AndTakenUpWhenThePlayerTurnsBack()
    {
        var s = Scene2D.Load();
        s.Player.MoveP(0);
        Settle(s);
        int laid = s.Player.Tracks.Count;
        Assert.True(laid > 2);
        // Each track is a child of TracksP, so the two counts match while laying and taking up.
        Assert.Equal(laid, s.Player.TracksP.childCount);
        Assert.False(s.Player.TrailTr.activeSelf);
        var last = s.Player.Tracks.Last().GetComponent<SpriteRenderer>();
        // The last track is one cell long.
        Assert.Equal(1f, last.size.x, 3);
        s.Player.MoveP(s.Player.TrMovesL.Last() ^ 1);
        Settle(s);
        Assert.True(s.Player.Tracks.Count < laid);
        Assert.Equal(s.Player.Tracks.Count, s.Player.TracksP.childCount);
    }

    [Fact]
    public void Hazard_StandsPastRowZeroFacingItsFirstWall_ReArms_AndSendsThePlayerBack()
    {
        FireSC fire = null;
        Scene2D s = null;
        Assert.DoesNotContain("Error", MenuTests.Logged(() => s = Scene2D.Load(more: t =>
        {
            var hazard = Obj("Fire", null, "Obst");
            hazard.SetActive(false);
            hazard.AddComponent<Animator>();
            var box = hazard.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.3f, 0.3f);
            box.isTrigger = true;
            fire = hazard.AddComponent<FireSC>();
            fire.MazeGenSc = t.Maze;
            t.Maze.Fires.Add(hazard);
        })));
        var cell = s.Maze.AllCellsLi.First(c => c.GetComponent<CellSC>().CenterTr.position == fire.transform.position);
        // The fire stands on a cell whose index is at least Clmns, one row or more above row 0.
        Assert.True(s.Maze.AllCellsLi.IndexOf(cell) >= s.Maze.Clmns);
        var faces = new Dictionary<string, float> { { "U", 180 }, { "D", 0 }, { "L", 270 }, { "R", 90 } };
        // The first active child other than the center names its wall, which maps to the fire's z
        // rotation.
        string first = Enumerable.Range(0, cell.childCount).Select(cell.GetChild).First(c => c.name != "Cntr" && c.gameObject.activeSelf).name;
        Assert.Equal(faces[first], fire.transform.eulerAngles.z);

        Engine.Frame();
        // The collider comes back within three seconds with the animator in the Fire state.
        fire.DisableColl();
        Engine.Run(3);
        Assert.True(fire.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal("Fire", fire.GetComponent<Animator>().state);

        // The fire is moved onto row 0's middle cell, so a move up from the entrance meets it and
        // sends the player back.
        fire.transform.position = s.Maze.AllCellsLi[s.Maze.Clmns / 2].position;
        s.Player.MoveP(0);
        Settle(s);
        Assert.Equal(s.Entrance.position, s.Player.transform.position);
        Assert.True(s.Player.ObstSFX.isPlaying);
    }

    [Fact]
    public void Thriller_LaysNoTracks_ShowsTheManualButton_AndFlashesTheWayBackToo()
    {
        var s = Scene2D.Load(thriller: true);
        Assert.True(s.Player.ManualBtn.activeSelf && s.Player.TrailTr.activeSelf);
        s.Player.MoveP(0);
        Settle(s);
        Assert.Empty(s.Player.Tracks);
        // Every open way flashes, including the one back.
        Assert.Equal(Open(s.Maze.AllCellsLi[At(s)].GetComponent<CellSC>()), Flashed(s));
    }

    [Fact]
    public void AutoNavigate_TapTogglesManual_WhichStopsAtTheFirstBend()
    {
        var s = Scene2D.Load();
        var text = s.Auto.GetComponent<Text>();
        Engine.Tap(s.Auto.gameObject);
        Assert.True(s.Player.Manual);
        Assert.Equal((Color.grey, "Auto-navigate is OFF"), (text.color, s.Manager.MssgTxt.text));
        s.Player.MoveP(0);
        Settle(s);
        // Manual movement stops one row above the start cell, with no flashes.
        Assert.Equal(s.Maze.Clmns / 2 + s.Maze.Clmns, At(s));
        Assert.Empty(Flashed(s));
        Engine.Tap(s.Auto.gameObject);
        Assert.False(s.Player.Manual);
        Assert.Equal((Color.white, "Auto-navigate is ON"), (text.color, s.Manager.MssgTxt.text));
    }
}
