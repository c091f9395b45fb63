/*
 * Assembles the objects of a 3D level in code and wires their fields to one another, so tests can
 * drive a level without a scene file. Tests call Build from inside a scene builder. Box is the
 * shared shape maker: a named object with a box collider resting on its position. Build creates
 * the floor, the manager and its audio and texts, then the player, rig, controls and both cameras,
 * each wired to the ones made before it. The optional callback runs only after all of these are
 * set, so objects a test adds there can point at the finished manager, player and environment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A 3D level as its scene would hold it, built in code: a floor, the player with its rigidbody, figures
/// and camera rig, the controls, the level manager with its sounds and texts, the free camera and the
/// solution camera.
/// </summary>
public class Level3D
{
    /// <summary>
    /// Handles that tests read after building; several are the same objects also stored in the
    /// manager's own fields, such as Player, Cam and Ctrl.
    /// </summary>
    public Manager3D M;
    public PlayerContro3D Ctrl;
    public Transform Player;
    public Animator Figure;
    public RayCast Rig;
    public CAmControl3D Cam;
    public LvlEnvSC Env;

    static GameObject Obj(string name, Transform parent = null, string tag = "Untagged") { return Scene2D.Obj(name, parent, tag); }
    static T Add<T>(string name, Transform parent = null) where T : Component, new() { return Obj(name, parent).AddComponent<T>(); }

    /// <summary>
    /// The collider's center is raised by half its height, so `at` marks the bottom of the box, not
    /// its middle. A size of (4, 2, 1) at y 0 spans y 0 to 2, and the floor at y -1 with height 1
    /// has its top at y 0, where the player stands.
    /// </summary>
    public static GameObject Box(string name, Vector3 at, Vector3 size, bool trigger, string tag = "Untagged", int layer = 0)
    {
        var go = Scene2D.Obj(name, null, tag, layer);
        go.transform.position = at;
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, size.y / 2, 0);
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>Builds the level inside a scene builder; more adds the test's own objects.</summary>
    public static Level3D Build(Action<Level3D> more = null)
    {
        var l = new Level3D();
        Box("Floor", new Vector3(0, -1, 0), new Vector3(40, 1, 40), false);
        l.M = Obj("Manager3D", null, "Manager3D").AddComponent<Manager3D>();
        var m = l.M;
        m.MssgTxt = Scene2D.Ui<Text>("Message", false);
        m.CoinsTxt = Add<Text>("Coins");
        // Four price texts in the order A, B, C, Ads.
        m.Prices = new[] { Add<Text>("A"), Add<Text>("B"), Add<Text>("C"), Add<Text>("Ads") };
        m.BtnClick = m.gameObject.AddComponent<AudioSource>();
        m.CoinSFX = m.gameObject.AddComponent<AudioSource>();
        m.TonxtLvlFx = m.gameObject.AddComponent<AudioSource>();
        m.KeyFx = m.gameObject.AddComponent<AudioSource>();
        m.MainBtns = Obj("MainButtons");
        m.AdsDialog = m.gameObject.AddComponent<AdsDialog>();
        m.AdsDialog.manager = m;

        // A 0.6 by 1.8 by 0.6 player tagged Player at the origin, so its collider stands on the
        // floor's top face.
        var player = Box("Player", Vector3.zero, new Vector3(0.6f, 1.8f, 0.6f), false, "Player");
        l.Player = m.Player = player.transform;
        player.AddComponent<Rigidbody>();
        var hits = player.AddComponent<PlayerSC3D>();
        hits.manager = m;
        hits.HitPartAnim = Add<ParticleSystem>("Hit");
        // Both figures start inactive; Figure keeps the male animator, whose recorded triggers the
        // tests read.
        var male = Obj("Male", l.Player);
        var female = Obj("Female", l.Player);
        male.SetActive(false);
        female.SetActive(false);
        l.Figure = male.AddComponent<Animator>();
        female.AddComponent<Animator>();
        l.Rig = Add<RayCast>("Rig", l.Player);
        // The rig sits 1 unit above the player's feet and looks 1.5 units for hits.
        l.Rig.transform.localPosition = new Vector3(0, 1, 0);
        l.Rig.hitDistance = 1.5f;
        l.Rig.FinalCamPos = new Vector3(0, 1, -0.5f);
        var cam = Add<Camera>("Camera", l.Rig.transform);
        // The camera starts at the rig's initialCamPos, the same value the wall-camera test
        // expects once the way is clear.
        cam.transform.localPosition = l.Rig.initialCamPos;
        l.Rig.cam1 = cam.transform;

        // One controls object is both the level's Ctrl and the manager's ContrBtnSC.
        l.Ctrl = m.ContrBtnSC = Add<PlayerContro3D>("Controls");
        l.Ctrl.manager = m;
        l.Ctrl.Player = l.Player;
        l.Ctrl.BgGraphics = Obj("Background").transform;
        l.Ctrl.MaleP = male;
        l.Ctrl.FemaleP = female;
        l.Ctrl.shadeR = Add<Image>("ShadeR");
        l.Ctrl.shadeL = Add<Image>("ShadeL");
        l.Ctrl.LeftBtn = Obj("Left");
        l.Ctrl.RighBtn = Obj("Right");
        l.Ctrl.SwipeArea = Obj("Swipe");

        // The free camera starts inactive and moves the same camera transform as the rig, with the
        // rig as its camSC.
        var free = Obj("FreeCamera");
        free.SetActive(false);
        l.Cam = m.camCtrl = free.AddComponent<CAmControl3D>();
        l.Cam.MainControl = m.MainBtns;
        l.Cam.CamTrans = cam.transform;
        l.Cam.camSC = l.Rig;
        l.Cam.manager = m;

        var sol = Obj("SolutionCamera");
        sol.SetActive(false);
        m.SolCam = sol.AddComponent<CAmSOl3d>();
        sol.AddComponent<Camera>();
        m.SolCam.TimerObj = Obj("Timer");
        m.SolCam.tmrTx = Add<Text>("TimerText");
        // With MaxT 5, one second after opening the timer text reads "4 sec".
        m.SolCam.MaxT = 5;
        m.SolCam.manager = m;

        l.Env = Add<LvlEnvSC>("Environment");
        l.Env.manager = m;
        // Runs last, after every reference above is set.
        more?.Invoke(l);
        return l;
    }
}
