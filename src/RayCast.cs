/*
 * Runs a camera on the object this component sits on. A ray cast backward against layer 9 glides
 * the camera to FinalCamPos/FinalRot when something is within hitDistance, and back to
 * initialCamPos/initialRot otherwise. lock2, lock3 and lock4 let each glide run once per change of
 * state. Setting lock6 after CamStratPo starts a one-second return glide to the initial pose, and
 * LvlSpc turns on ground tracking into LstGrnd.
 */
using UnityEngine;

public class RayCast : MonoBehaviour
{

    public Transform cam1;
    public bool lock1;
    private bool lock2;
    private bool lock3;
    public bool lock4;
    public float hitDistance;
    public float timer;
    public Vector3 initialRot = new Vector3(0, 0, 0);
    public Vector3 FinalRot = new Vector3(30, 0, 0);
    public Vector3 initialCamPos = new Vector3(0, 1.56f, -2);
    public Vector3 FinalCamPos;
    private bool lock5;
    private float timer2;
    public bool lock6;
    public Vector3 startRot;
    public Vector3 startPos;
    private bool CamU;
    private Vector3 CamInitPos;
    private Vector3 CamInitAng;
    private int layerMask;
    private int GlayerM;
    private RaycastHit hit;
    private RaycastHit hitG;
    public bool LvlSpc;
    public Vector3 LstGrnd;
    private Vector3 Plpos;
    private Vector3 Rypos;
    public Transform PlyrMdl;
    public bool CmRyB;
    public GameObject TuturialObj;

    private void OnEnable()
    {
        // Re-enabling the component always restores the backward ray.
        CmRyB = true;
    }


    void Start()
    {
        startPos = cam1.transform.localPosition;
        startRot = cam1.transform.localEulerAngles;
        // layerMask selects only layer 9; GlayerM selects only layer 12.
        layerMask = 1 << 9;
        GlayerM = 1 << 12;
    }

    /// <summary>
    /// Takes the camera's current pose as the start of the return glide and rearms it. Because
    /// lock6 is cleared here, it must be set true afterwards for the glide in Update to run.
    /// </summary>
    public void CamStratPo()
    {
        startPos = cam1.transform.localPosition;
        startRot = cam1.transform.localEulerAngles;
        lock6 = false;
        lock5 = false;
        timer2 = 0;
    }

    void CheckIfturorial()
    {
        // Shows the tutorial when the object is assigned and "Tut" is 0, which includes a key that
        // was never saved.
        if ( TuturialObj && PlayerPrefs.GetInt("Tut") == 0)
        {
            TuturialObj.SetActive(true);
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (!lock5 && lock6)
        {
            // timer2 counts seconds, so this glide lasts one second. At its end, the pose is
            // stored as the start for the next ray-driven glide.
            timer2 += Time.deltaTime;

            cam1.localPosition = Vector3.Lerp(startPos, initialCamPos, timer2);
            cam1.localEulerAngles = Vector3.Lerp(startRot, initialRot, timer2);

            if (timer2 >= 1)
            {
                timer2 = 0;
                CamInitPos = cam1.transform.localPosition;
                CamInitAng = cam1.transform.localEulerAngles;
                lock5 = true;
            }
        }
        if (CmRyB && Physics.Raycast(transform.position, -1 * transform.forward, out hit, 50, layerMask))
        {
            // On the first near frame (lock2 false), the current pose is captured, so the glide
            // starts from wherever the camera is, even mid-way back. Clearing lock4 rearms the far
            // branch. At 1.5 per second the glide takes about 0.67 s, then lock3 holds it until
            // the hit moves away.
            if (hit.distance <= hitDistance & !lock3)
            {
                if (!lock2)
                {
                    timer = 0;
                    CamInitPos = cam1.transform.localPosition;
                    CamInitAng = cam1.transform.localEulerAngles;
                    lock2 = true;
                    lock4 = false;
                }
                timer += Time.deltaTime * 1.5f;
                cam1.localPosition = Vector3.Lerp(CamInitPos, FinalCamPos, timer);
                cam1.localEulerAngles = Vector3.Lerp(CamInitAng, FinalRot, timer);
                if (timer >= 1)
                {
                    timer = 0;
                    CamInitPos = FinalCamPos;
                    CamInitAng = FinalRot;
                    lock3 = true;
                }
            }
            else if (hit.distance > hitDistance & !lock4)
            {
                // Mirrors the near branch: captures the pose once, clears lock3 so the near glide
                // can run again, and sets lock4 once the camera has returned.
                if (lock2)
                {
                    timer = 0;
                    CamInitPos = cam1.transform.localPosition;
                    CamInitAng = cam1.transform.localEulerAngles;
                    lock2 = false;
                    lock3 = false;
                }
                timer += Time.deltaTime * 1.5f;
                cam1.localPosition = Vector3.Lerp(CamInitPos, initialCamPos, timer);
                cam1.localEulerAngles = Vector3.Lerp(CamInitAng, initialRot, timer);
                if (timer >= 1)
                {
                    timer = 0;
                    CamInitPos = initialCamPos;
                    CamInitAng = initialRot;
                    lock4 = true;
                }
            }
        }

        if (LvlSpc) {
            Lvl11();
        }
    }


    /// <summary>
    /// The ray starts at this object's position, not at Rypos. When ground on layer 9 is within
    /// 0.03, the point 0.4 units behind the object is saved as LstGrnd.
    /// </summary>
    void Lvl11() {

        Plpos = transform.position;
        Rypos.x = Plpos.x - transform.forward.x * 0.4f;
        Rypos.y = Plpos.y;
        Rypos.z = Plpos.z - transform.forward.z * 0.4f;
        Debug.DrawRay(Rypos, -1 * transform.up, Color.cyan, 1);
        if (Physics.Raycast(transform.position, -1 * transform.up, out hitG, 50, layerMask))
        {

            if (hitG.distance <= 0.03f)
            {
                LstGrnd = Rypos;
            }
        }

    }

}
