/*
 * Turns button and touch input into player movement, turning and jumping. MouseDown and OnMouseUp
 * start and stop forward running, TrnRi and TrnLe start a turn, and SwipeD and SwipeUp mark a
 * swipe that FixedUpdate sorts into a jump or a turn. FixedUpdate moves the rigidbody and applies
 * the turn, either as a timed snap to a multiple of AglDeg or as continuous free rotation. Update
 * watches a downward ray to detect the landing after a jump. Lock1 marks a turn in progress and
 * blocks new ones, and Jump stops forward movement; in multiplayer, state goes out through
 * manager.SendToMulti with codes 1, 2 and 3.
 */
using UnityEngine;
using UnityEngine.UI;


public class PlayerContro3D : MonoBehaviour
{

    public Manager3D manager;
    public Transform Player;
    private Animator PlayerAnimi;
    private bool MousD;
    private Vector3 MsInitPos;
    public Camera UiCAm;
    private float dist;
    public Transform BgGraphics;
    private bool Lock1;
    private bool Lock2;
    private Vector3 toAng;
    private float TrnTmr;
    private Vector3 InitPAng;
    private Rigidbody PlrRgdB;
    private int Ri;
    public float IncSpd;
    public bool FreeRt;
    public bool FreeRtOrig;
    private float Mlttmr;
    public bool MutiP;
    private bool lock2;
    public bool SwipAct = true;
    public float RtSpd = 4;
    public GameObject MaleP;
    public GameObject FemaleP;
    public Image shadeR;
    public Image shadeL;
    public bool noJump;
    private Vector2 swipeS;
    private Vector2 swipeE;
    private int AglDeg = 90;
    private Color ShadeColr;
    private Color ShadeRColr;
    private float PixlSWp;
    private bool Swip;
    private int TouchId;
    public GameObject LeftBtn;
    public GameObject RighBtn;
    public GameObject SwipeArea;
    public GameObject Walkbtn;
    private bool Jump;
    private int layerMask;
    private int wlkId;
    private bool SwipUp;
    private float lastTchDist;
    private float CrDist;
    private float lastTchDistY;
    private Vector3 Plpos;
    private Vector3 Rypos;
    private RaycastHit hitG;
    public Vector3 LstGrnd;
    private bool JumpSS;
    private float JmpTmr = 0;

    private void OnEnable()
    {
        // Every layer except layer 9, so the landing ray in Update passes through layer-9
        // colliders.
        layerMask = ~(1 << 9);
        // The swipe threshold is 30 pixels on a 1280-wide screen, scaled to the real width: on a
        // 1920-wide screen PixlSWp is 1920 * 30 / 1280 = 45 pixels.
        int spcPix = 30;
        float spcP = (float)spcPix / 1280;
        PixlSWp = Screen.width * spcP;

        ShadeColr = new Color(0.43f, 0.92f, 1f, 0.6f);
        ShadeRColr =new Color(1f,1f,1f,0.4f);
        // A stored value of 2 selects the female model; any other value, including 0 when the key
        // was never saved, selects the male one. PlayerAnimi is set only here, so the trigger
        // calls below rely on OnEnable having run.
        if (PlayerPrefs.GetInt("CharS") == 2)
        {
            FemaleP.SetActive(true);
            PlayerAnimi = FemaleP.GetComponent<Animator>();
        }
        else {
            MaleP.SetActive(true);
            PlayerAnimi = MaleP.GetComponent<Animator>();
        }

        // This replaces any inspector value on each enable, so forward speed in FixedUpdate is 5 *
        // 1.5 = 7.5 units per second.
        IncSpd = 1.5f;
        PlrRgdB = Player.GetComponent<Rigidbody>();


    }
    /// <summary>
    /// Only sets the flag and the animation; the actual movement happens in FixedUpdate while MousD
    /// stays true.
    /// </summary>
    public void MouseDown() {
        MousD = true;
        
        PlayerAnimi.ResetTrigger("Idle");
        PlayerAnimi.SetTrigger("Run");
    }

    /// <summary>
    /// Velocity is zeroed only when grounded, so releasing mid-jump does not cut off the arc.
    /// ToNextLvl3D also calls this to stop the player at the level end.
    /// </summary>
    public void OnMouseUp() {
        if (!Jump)
        {
            PlrRgdB.velocity = Vector3.zero;
        }
        BgGraphics.gameObject.SetActive(false);
        MousD = false;
        PlayerAnimi.ResetTrigger("Run");
        PlayerAnimi.SetTrigger("Idle");
        // Clearing lock2 and Mlttmr cancels any pending periodic code-1 send before the stop code
        // 2 goes out with the target yaw.
        if (MutiP) {
            lock2 = false;
            Mlttmr = 0;
            manager.SendToMulti(2,(int)toAng.y);
        }
    }

    /// <summary>
    /// Ignored while a turn is running. The target is the next multiple of AglDeg above the
    /// truncated yaw: with yaw 100 and AglDeg 90, (int)(100 / 90) = 1, so toAng.y = 90 + 90 = 180;
    /// at exactly 90 it is also 180.
    /// </summary>
    public void TrnRi()
    {
        if (!Lock1)
        {
            shadeR.color = ShadeColr;
            // Must run before the angle maths, because it sets the AglDeg used on the next lines.
            IsfreeRot();

            InitPAng = new Vector3(0, (int)Player.eulerAngles.y, 0);
            toAng = new Vector3(0, ((int)(Player.eulerAngles.y / AglDeg) * AglDeg) + AglDeg, 0);
            Ri = 1;
            Lock1 = true;

        }
    }

    /// <summary>
    /// Mirror of TrnRi using Ceil, so the target is the next multiple below: yaw 100 gives
    /// ceil(1.11) = 2, so 180 - 90 = 90. Yaw 0 gives -90, which the lerp in FixedUpdate reaches by
    /// decreasing the angle.
    /// </summary>
    public void TrnLe()
    {
        if (!Lock1)
        {
            shadeL.color = ShadeColr;
            IsfreeRot();
            InitPAng = new Vector3(0, (int)Player.eulerAngles.y, 0);
            toAng = new Vector3(0, ((int)(Mathf.Ceil(InitPAng.y / AglDeg)) * AglDeg) - AglDeg, 0);
            Ri = -1;
            Lock1 = true;
        }
    }

    /// <summary>
    /// When manager.StTime is true, turns use 90-degree steps and FreeRt goes back to FreeRtOrig;
    /// otherwise turns use 45-degree steps and free rotation is forced. RtSpd is in degrees per
    /// fixed step for free rotation: 3 for swipe control, 4 for buttons.
    /// </summary>
    void IsfreeRot() {
        if (manager.StTime)
        {
            AglDeg = 90;
            FreeRt = FreeRtOrig;
        }
        else {
            AglDeg = 45;
            FreeRt = true;
        }

        if (SwipAct)
        {RtSpd = 3;}
        else
        { RtSpd = 4;}
    }

    /// <summary>
    /// Release of a turn button restores both shades. In free mode it ends the continuous turn; in
    /// stepped mode the lerp in FixedUpdate is left to finish on its own.
    /// </summary>
    public void ClickRotUp()

    {
        shadeR.color = ShadeRColr;
        shadeL.color = ShadeRColr;
        if (FreeRt)
        {
            Lock1 = false;
            TrnTmr = 0;
        }    
    }

    /// <summary>
    /// Records the first touch that began this frame. If none began, TouchId and swipeS keep their
    /// old values, but Swip is still set.
    /// </summary>
    public void SwipeD()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                TouchId = Input.GetTouch(i).fingerId;
                swipeS = Input.GetTouch(i).position;
                break;
            }
        }

        Swip = true;
    }

    /// <summary>
    /// SwipUp stays true until Update sees the tracked finger report Ended.
    /// </summary>
    public void SwipeUp()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == TouchId)
            {
                SwipUp = true;
                // In free rotation, lifting the finger ends the continuous turn.
                if (Input.GetTouch(i).phase == TouchPhase.Ended && FreeRt)
                {Lock1 = false;}      
                break;
            }
        }
        Swip = false;
    }


    /// <summary>
    /// Runs during a free swipe turn and tracks the largest horizontal distance the finger has
    /// moved. If the finger comes back more than PixlSWp from that peak, the turn stops: with a
    /// peak of 200 and a threshold of 45, a current distance of 150 (below 155) clears Lock1.
    /// </summary>
    private void ChangDir() {

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == TouchId)
            {
                swipeE = Input.GetTouch(i).position;
                break;
            }
        }

        CrDist = Mathf.Abs(swipeS.x - swipeE.x);



        if (CrDist > lastTchDist)
        {
            lastTchDist = CrDist;
        }
        else if (CrDist < (lastTchDist - PixlSWp))
        {
            Lock1 = false;
            print("ChangeDir");
        }


    }

    /// <summary>
    /// The force goes along the up axis of this component's own object. Setting Jump stops forward
    /// movement and starts the landing checks in Update.
    /// </summary>
    void StartJump() {
        print("jump");
        PlayerAnimi.ResetTrigger("Run");
        PlayerAnimi.SetTrigger("Idle");
        PlayerAnimi.ResetTrigger("JumpEnd");
        PlayerAnimi.SetTrigger("Jump");
        JmpTmr = 0;

        PlrRgdB.AddForce((transform.up) * 500);
        JumpSS = false;
        Jump = true;
    }

    void Update()
    {  
        if (SwipUp)
        {

            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).fingerId == TouchId)
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Ended)
                    {
                        SwipUp = false;
                    }      
                    break;
                }
            }
        }

        // Rypos only feeds the debug ray; the landing cast starts at Player.position and reaches
        // 100 units down. JumpSS turns true only once the ground is more than 1.5 below, so
        // takeoff is not mistaken for a landing. The timer advances only on frames where the ray
        // hits something.
        if (Jump) {

            Plpos = Player.transform.position;
            Rypos.x = Plpos.x - Player.transform.forward.x * 0.4f;
            Rypos.y = Plpos.y;
            Rypos.z = Plpos.z - Player.transform.forward.z * 0.4f;
            Debug.DrawRay(Rypos, -1 * Player.up, Color.cyan, 1);
            if (Physics.Raycast(Player.position, -1 * Player.up, out hitG, 100, layerMask))
            {
                if (!JumpSS && hitG.distance > 1.5f)
                {
                    JumpSS = true;
                }

                JmpTmr += Time.deltaTime;

                print(JumpSS+"  "+hitG.distance);

                if (hitG.distance <= .5f & JumpSS )
                {
                    print("Grounded");

                    PlayerAnimi.ResetTrigger("Jump");
                    PlayerAnimi.SetTrigger("JumpEnd");
                    if (MousD) {
                        PlayerAnimi.ResetTrigger("Idle");
                        PlayerAnimi.SetTrigger("Run");
                    }

                    // (int) truncates vertical speed, so any value between -1 and 1 counts as
                    // stopped. Until then, JumpEnd keeps being set on each grounded frame.
                    if ((int)PlrRgdB.velocity.y == 0 || hitG.distance < 0.012f)
                    {
                        JmpTmr = 0;
                        JumpSS = false;
                        Jump = false;
                    }
                }
                else if (JmpTmr > 6)
                {

                    PlayerAnimi.ResetTrigger("JumpEnd");
                    PlayerAnimi.ResetTrigger("Jump");
                    PlayerAnimi.ResetTrigger("Idle");

                    PlayerAnimi.SetTrigger("JumpEnd");

                    JmpTmr = 0;
                    JumpSS = false;
                    Jump = false;
                }
            }

        }
    }

    void FixedUpdate()
    {
        

        // A swipe is a jump when it moves up by more than the threshold with a horizontal/vertical
        // ratio under 0.25. For example, dx 20 and dy 100 gives 0.2, a jump. Otherwise a
        // horizontal move beyond the threshold turns toward the swipe side. Below both thresholds
        // Swip stays set, so the swipe is checked again next step.
        if (Swip)
        {

            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).fingerId == TouchId)
                {
                    swipeE = Input.GetTouch(i).position;
                    break;
                }
            }

            lastTchDist = Mathf.Abs(swipeS.x - swipeE.x);
            lastTchDistY = Mathf.Abs(swipeS.y - swipeE.y);


            if (lastTchDistY > PixlSWp & (lastTchDist / lastTchDistY) < 0.25f & (swipeE.y - swipeS.y) >= 0)
            {
                if (!noJump)
                {
                    if (!Jump)
                    {
                        StartJump();
                    }
                    Swip = false;
                }
                else
                {
                    Swip = false;
                    manager.ShowMssg("Can't jump in this level",2,true,1);
                    
                }

            }
            else if (lastTchDist > PixlSWp)
            {
                if (swipeS.x < swipeE.x)
                {
                    TrnRi();
                }
                else
                {
                    TrnLe();
                }
                Swip = false;
            }


        }



        // In multiplayer, running keeps lock2 set, so the block below sends code 1 with the target
        // yaw about once per second while the button is held.
        if (MousD)
        {
            if (!Jump) {
                PlrRgdB.MovePosition(Player.position + (Player.forward * Time.deltaTime * 5 * IncSpd));
            }


            if (MutiP) {
                lock2 = true;
            }

        }

        if (lock2) {
            Mlttmr += Time.deltaTime;
            if (Mlttmr >= 1f) {
                lock2 = false;
                Mlttmr = 0;
                if (MousD)
                {
                    manager.SendToMulti(1,(int)toAng.y);
                }
            }
        }

        if (Lock1)
        {
            // Free mode turns RtSpd degrees per fixed step in direction Ri. It has no end angle:
            // it stops only when Lock1 is cleared by ClickRotUp, SwipeUp or ChangDir.
            if (FreeRt)
            {
                TrnTmr += Time.deltaTime * 0.5f;
                Player.eulerAngles = new Vector3(0, Player.eulerAngles.y + RtSpd * Ri, 0);

                if (SwipAct)
                {
                    ChangDir();
                }
            }
            else {
                // At 3.5 per second the snap takes about 0.29 s. Both angles hold their value in
                // y, which the Vector2 lerp keeps, and the final assignment removes any overshoot.
                TrnTmr += Time.deltaTime * 3.5f;
                Player.eulerAngles = Vector2.Lerp(InitPAng, toAng, TrnTmr);
                if (TrnTmr >= 1f)
                {
                    Player.eulerAngles = toAng;
                    TrnTmr = 0;
                    Lock1 = false;
                    Lock2 = false;
                    // This code-3 send is not gated by MutiP, unlike the other two.
                    manager.SendToMulti(3,(int)toAng.y);
                }
            }
        }

       


    }

}
