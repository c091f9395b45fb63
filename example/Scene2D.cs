using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part for the 2D maze: the menu scene that stores the difficulty, and the maze scene
/// built in code as the game's scene would hold it, wired and then loaded.
/// </summary>
public class Scene2D
{
    public managerSC Manager;
    public MazeGen Maze;
    public PlayerSC Player;
    public Bot2d Bot;
    public MultiPManager Multi;
    public AutoBtn Auto;
    public GameObject CellPref;
    // the entrance below the start, and the one left of it where the bot waits
    public Transform Entrance;
    public Transform Waiting;

    public const float Scale = 1 / 3.5f;

    /// <summary>
    /// Registers the menu and the maze scene and loads them in turn. With bot a Bot2d races the
    /// player; more adds to the maze scene before it is loaded.
    /// </summary>
    public static Scene2D Load(bool bot = false, bool thriller = false, Action<Scene2D> more = null)
    {
        var s = new Scene2D();
        Engine.AddScene("Intro", () =>
        {
            var slider = Obj("Difficulty").AddComponent<Slider>();
            slider.maxValue = 100;
            slider.gameObject.AddComponent<DiffcSlider>().DiffTxt = Obj("DiffTxt").AddComponent<Text>();
        });
        Engine.AddScene("Maze", () => s.Build(bot, thriller, more));
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        Engine.Frame();
        return s;
    }

    public static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.SetParent(parent, false);
        return go;
    }

    public static T Ui<T>(string name, bool active = true) where T : Component, new()
    {
        var go = Obj(name);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A cell: turned back against the maze's parent so that its walls U, D, R, L (tag "wl", layer 9)
    /// and its centre Cntr (layer 14) lie in x and y, each with a 2D and a 3D collider.
    /// </summary>
    public static GameObject MakeCell(Transform parent)
    {
        var cell = Obj("Cell", parent);
        cell.transform.localEulerAngles = new Vector3(90, 0, 0);
        var sc = cell.AddComponent<CellSC>();
        sc.Up = Side(cell, "U", 0, 1.75f, 3.5f, 0.3f);
        sc.Dn = Side(cell, "D", 0, -1.75f, 3.5f, 0.3f);
        sc.Ri = Side(cell, "R", 1.75f, 0, 0.3f, 3.5f);
        sc.Le = Side(cell, "L", -1.75f, 0, 0.3f, 3.5f);
        var centre = Side(cell, "Cntr", 0, 0, 0.5f, 0.5f);
        centre.tag = "Untagged";
        centre.layer = 14;
        sc.CenterSP = centre.GetComponent<SpriteRenderer>();
        sc.CenterTr = centre.transform;
        return cell;
    }

    static GameObject Side(GameObject cell, string name, float x, float y, float w, float h)
    {
        var side = Obj(name, cell.transform, "wl", 9);
        side.transform.localPosition = new Vector3(x, y, 0);
        side.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        side.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
        side.AddComponent<SpriteRenderer>();
        return side;
    }

    void Build(bool bot, bool thriller, Action<Scene2D> more)
    {
        var prefabs = Obj("Prefabs");
        prefabs.SetActive(false);
        CellPref = MakeCell(prefabs.transform);
        var track = Obj("Track", prefabs.transform);
        track.AddComponent<SpriteRenderer>().size = new Vector2(0, 0.2f);

        var camera = Obj("Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        Manager = Obj("Manager", null, "Manager").AddComponent<managerSC>();
        Manager.Cam = camera;
        Manager.MssgTxt = Ui<Text>("Message", false);
        Manager.GameOverP = Ui<Text>("GameOver", false).gameObject;
        Manager.Heroes = new Sprite[17];
        for (int i = 0; i < Manager.Heroes.Length; i++)
        {
            Manager.Heroes[i] = new Sprite { name = "hero_" + i };
        }

        // the maze lies in x and y: the parent turns local z onto y, a cell is one unit wide, and row
        // 0 sits at y = 0 with its entrance one cell below
        var mazeP = Obj("Maze");
        mazeP.transform.position = new Vector3(0, 0, -9 * Scale);
        mazeP.transform.localEulerAngles = new Vector3(-90, 0, 0);
        mazeP.transform.localScale = Vector3.one * Scale;
        Entrance = Entry(mazeP.transform, 0).transform;
        Waiting = Entry(mazeP.transform, -3.5f).transform;
        Entry(mazeP.transform, 3.5f);

        Maze = Obj("MazeGen").AddComponent<MazeGen>();
        Maze.CellPref = CellPref;
        Maze.MazePG = mazeP.transform;
        Maze.Thriller = thriller;
        Maze.manager = Manager;
        Maze.StartPos = Entrance;
        Maze.KeyT = Obj("Key").transform;
        Maze.Lock = Obj("Lock").transform;
        Manager.KeyObj = Maze.KeyT.gameObject;
        Manager.LockObj = Maze.Lock.gameObject;

        Player = Obj("Player", null, "Player").AddComponent<PlayerSC>();
        Player.gameObject.AddComponent<SpriteRenderer>();
        Player.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        Player.manager = Manager;
        Player.MazeGenSC = Maze;
        Player.TrackPref = track;
        Player.TracksP = Obj("Tracks").transform;
        for (int i = 0; i < 4; i++)
        {
            Player.ArrowsL.Add(Obj("Arrow" + i, Player.transform).AddComponent<Animator>());
        }
        Player.TrailTr = Obj("Trail", Player.transform);
        Player.StepSFX = Player.gameObject.AddComponent<AudioSource>();
        Player.ObstSFX = Obj("ObstSFX").AddComponent<AudioSource>();
        Player.ManualBtn = Ui<Text>("Manual", false).gameObject;
        Player.MyKeyIcon = Ui<Image>("MyKey");
        Maze.Player = Player;
        Auto = Ui<Text>("Auto").gameObject.AddComponent<AutoBtn>();
        Auto.playersc = Player;
        Auto.manager = Manager;

        if (bot)
        {
            AddMulti();
            Bot = Obj("Bot").AddComponent<Bot2d>();
            Bot.gameObject.AddComponent<SpriteRenderer>();
            Bot.startPos = Waiting;
            Bot.manager = Manager;
            Bot.MazeGenSC = Maze;
            Bot.multiManager = Multi;
            Bot.BotIcon = Ui<Image>("BotIcon");
            Bot.PlayerIcon = Ui<Image>("PlayerIcon");
            Bot.BotKeyIcon = Ui<Image>("BotKey");
            Multi.Bot = Bot.gameObject;
            Maze.Bot = Bot.gameObject;
        }
        more?.Invoke(this);
    }

    /// <summary>
    /// The match manager with its wait and lost panels, the opponent's progress bars, face, key icon
    /// and sound.
    /// </summary>
    public void AddMulti()
    {
        Multi = Obj("MultiPManager", null, "MultiPManager").AddComponent<MultiPManager>();
        Multi.manager = Manager;
        Multi.Player = Player;
        Multi.MazeGenSC = Maze;
        Multi.StartPosA = Entrance;
        Multi.StartPosB = Waiting;
        Multi.WaitPanel = Ui<Text>("Wait").gameObject;
        Multi.LostPanel = Ui<Text>("Lost", false).gameObject;
        Multi.KeyBar = Ui<Slider>("KeyBar");
        Multi.ExitBar = Ui<Slider>("ExitBar");
        Multi.BarFace = Ui<Image>("Face");
        Multi.InvisDialogP = Ui<Text>("Invisible", false).gameObject;
        Multi.EnemKeyIcon = Ui<Image>("EnemyKey");
        Multi.EnemKeySFX = Obj("EnemyKeySFX").AddComponent<AudioSource>();
        Manager.multiManager = Multi;
        Maze.Multimanager = Multi;
    }

    /// <summary>
    /// An entrance cell in row -1, below the start (x 0) or on either side of it (x -3.5, 3.5): the one
    /// below the start is a junction, open to both sides and up into the start.
    /// </summary>
    GameObject Entry(Transform mazeP, float x)
    {
        var cell = UnityEngine.Object.Instantiate(CellPref, mazeP);
        cell.transform.localPosition = new Vector3(-1.87f + x, -9, -3.5f);
        var sc = cell.GetComponent<CellSC>();
        sc.Entrance = true;
        sc.Le.SetActive(x < 0);
        sc.Ri.SetActive(x > 0);
        sc.Up.SetActive(x != 0);
        return cell;
    }
}
