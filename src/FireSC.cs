/*
 * Fire hazard placed at the center of a random cell outside the first Clmns cells each time it is
 * enabled. It is rotated according to the first active wall child of that cell. Every 2.1 to 2.7
 * seconds, rolled once in Start, it replays its animation and turns its collider back on;
 * DisableColl turns the collider off.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireSC : MonoBehaviour
{
    public MazeGen MazeGenSc;
    public Transform PostTrans;
    float ActInterv;
    float timer;
    Animator myAnim;
    BoxCollider2D myColl;
    public bool Bfire;
    List<Transform> AllClls = new List<Transform>();
    void Start()
    {
        ActInterv = Random.Range(2.1f, 2.7f);
        myAnim = GetComponent<Animator>();
        myColl = GetComponent<BoxCollider2D>();
    }

    private void OnEnable()
    {
        AllClls = MazeGenSc.AllCellsLi;
        // The int Random.Range excludes its maximum, so any index from Clmns to Count−1 can be
        // chosen.
        PostTrans = AllClls[Random.Range(MazeGenSc.Clmns, AllClls.Count)].GetComponent<CellSC>().CenterSP.transform;
        transform.position = PostTrans.position;
        Transform Cell = PostTrans.parent;
        // Only the first active child not named "Cntr" sets the rotation; the loop stops after it
        // even if its name is not U, D, L or R.
        for (int i = 0; i < Cell.childCount; i++)
        {
            var child = Cell.GetChild(i).gameObject;
            if (child.name != "Cntr" & child.activeSelf)
            {
                if (child.name == "U")
                {
                    // For every wall side, the Bfire angle is the normal angle plus 90 degrees,
                    // e.g. 270 rather than 180 for "U".
                    if (Bfire)
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 270f);
                    } else
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                    }
                }
                else if (child.name == "D")
                {
                    if (Bfire)
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                    }
                    else
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    }
                }
                else if (child.name == "L")
                {
                    if (Bfire)
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    }
                    else
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, -90f);
                    }
                }
                else if (child.name == "R")
                {
                    if (Bfire)
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                    }
                    else
                    {
                        transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                    }
                }
                break;
            }
        }
       
    }

    public void DisableColl()
    {
        myColl.enabled = false;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer > ActInterv)
        {
            timer = 0;
            if (Bfire)
            {
                myAnim.Play("BlFire");
            } 
            else
            {
                myAnim.Play("Fire");
            }
            // The collider is switched on again on every cycle.
            myColl.enabled = true;
        }
    }
}
