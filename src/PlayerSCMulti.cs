/*
 * Drives one networked player object over Photon. The copy owned by this client forwards the local
 * player's moves, key pickup, match start and game over as RPCs. The copy standing for the
 * opponent queues the positions it receives and replays them. OnEnable finds the scene managers by
 * tag. Start either hooks this object into the local PlayerSC or Manager3D, or, for the opponent
 * copy, asks the owner for its character setup and places it at a start position. Update lerps
 * between the first two queued points, faster when the queue backs up, and reports progress along
 * a waypoint list to the progress bar after each step.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.UI;


public class PlayerSCMulti : PunBehaviour {

    PlayerSC myPlayerSc;
    bool mineB;
    bool lock1;
    float spd;    //oppos player speed
    float Origspd;

    public MultiPManager MultiManager;

    public managerSC Manager;

    /// <summary>
    /// Queue of points for the opponent copy. x and z are the position, y holds the facing angle in
    /// 3D mazes, and w holds the step type sent with it. Entry 0 is the last point reached and
    /// entry 1 is the current target.
    /// </summary>
    List<Vector4> ToPos = new List<Vector4>();

    /// <summary>
    /// Interpolation progress from 0 to 1 across the segment from ToPos[0] to ToPos[1].
    /// </summary>
    float timerM;

    /// <summary>
    /// Set after the first completed step so GoInvisible is called only once.
    /// </summary>
    bool InitInvis;

    bool KeyCllctd;

    public Manager3D manager3D;

    //only for 3d setup
    Animator Plyr3DAnimi;
    /// <summary>
    /// Marks that CurrentSol holds the key path. Both progress methods share it, so it flips to the
    /// exit path once the key is taken.
    /// </summary>
    bool lock3;
    List<Vector3> CurrentSol = new List<Vector3>();
    bool Ismaster;

    Transform Player3DCln;

    Transform MyPlayer3D;

    bool Mz3D;

    Vector3 AngA = Vector3.zero;
    Vector3 AngB = Vector3.zero;

    float Perc3D;
    float RecvdPerc3D;

    Vector3 toPos1;
    Vector3 toPos2;

    void OnEnable() {
        MultiManager = GameObject.FindGameObjectWithTag("MultiPManager").GetComponent<MultiPManager>();
        Manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<managerSC>();
        GameObject ObjM3D = GameObject.FindGameObjectWithTag("Manager3D");
        if (ObjM3D) {
            manager3D = ObjM3D.GetComponent<Manager3D>();
        }
        myPlayerSc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSC>();

        if (photonView.isMine) {
            MultiManager.MyPhotonplayerSC = this;
        }

        //check for 3d set
        if (manager3D) {
            Mz3D = true;
        }
    }

    void Start() {

        if (photonView.isMine) {

            if (MultiManager.MyPhotonplayerSC == null) {
                MultiManager.MyPhotonplayerSC = this;
            }

            if (Mz3D) {
                manager3D.MultiActiv(this);
            } else {
                //SINGLE
                myPlayerSc.MultiPl = true;
                myPlayerSc.PlayerMult = this;
            }

            name = "mine";
            mineB = true;

            if (Mz3D) {
                MyPlayer3D = manager3D.Player;
            }
        } else {


            if (Mz3D) {
                CHangeFm();
            }

            // The opponent copy asks the owning client for its character, and the owner answers
            // through SendInitSetup.
            photonView.RPC("SendInitReq", PhotonTargets.Others);

            //for comu mazes placing oppos players position manually wont work

            if (Mz3D) {
                if (PhotonNetwork.isMasterClient) {
                    transform.position = MultiManager.StartPosA.position;
                } else {
                    transform.position = MultiManager.StartPosB.position;
                }
            } else {
                transform.position = MultiManager.StartPosB.position;
            }
        }

        if (Mz3D) {
            spd = 1;
            Origspd = 1;
        } else {
            spd = myPlayerSc.spd;
            Origspd = spd;
        }

        //init
        ToPos.Add(transform.position);

        MultiManager.StartGame();
    }

    void CHangeFm() {
        // Picks which 3D model stands for the second player: value 2 selects the female model, and
        // any other value selects the male one.
        if (MultiManager.SecondPlFM == 2) {
            MultiManager.FemaleP.SetActive(true);
            Player3DCln = MultiManager.FemaleP.transform;
            Plyr3DAnimi = MultiManager.FemaleP.GetComponent<Animator>();
        } else {
            MultiManager.MaleP.SetActive(true);
            Player3DCln = MultiManager.MaleP.transform;
            Plyr3DAnimi = MultiManager.MaleP.GetComponent<Animator>();
        }
    }

    //multiplayer enemy collected a key

    public void SendKeyCollected() {
        // On other clients this object isn't owned, so the ownership check in KeyCollectedrpc
        // passes there.
        photonView.RPC("KeyCollectedrpc", PhotonTargets.Others);
    }

    [PunRPC]
    void KeyCollectedrpc() {
        if (!photonView.isMine) {
            KeyCllctd = true;
            MultiManager.KeyCOllectedRecieved(photonView.isMine);
            MultiManager.ChangeProgressBarS();
            MultiManager.ProgressBaranimi(0);
            MultiManager.PlayEnemKeySFX();
        }
    }

    //Signal to start the match
    public void SendStartMatch() {

        int FacemodelNo = PlayerPrefs.GetInt("CharS");
        // AllViaServer delivers the call to this client too, so StartMatchR runs on every client.
        photonView.RPC("StartMatchR", PhotonTargets.AllViaServer, FacemodelNo);
    }

    [PunRPC]
    void StartMatchR(int FMp) {

        if (!photonView.isMine) {
            // Only the master client in a 3D maze takes the model number from the other player's
            // copy.
            if (PhotonNetwork.isMasterClient && Mz3D) {
                MultiManager.SecondPlFM = FMp;
                CHangeFm();
            }
        }

        if (MultiManager == null) {
            MultiManager = GameObject.FindGameObjectWithTag("MultiPManager").GetComponent<MultiPManager>();
            MultiManager.StartGameRecieved();
        } else {
            MultiManager.StartGameRecieved();
        }
    }


    public void SendGameOver() {
        photonView.RPC("SendGoverRpc", PhotonTargets.Others);
    }

    [PunRPC]
    void SendGoverRpc() {
        MultiManager.RecievedGameoVer();
    }

    [PunRPC]
    void SendInitReq() {
        if (photonView.isMine) {

            if (Mz3D) {
                // 3D mazes read CharS with a default of 1, while 2D mazes read Char with its
                // default of 0. SendInitSetup treats the two ranges differently.
                photonView.RPC("SendInitSetup", PhotonTargets.Others, PlayerPrefs.GetInt("CharS", 1));
            } else {
                photonView.RPC("SendInitSetup", PhotonTargets.Others, PlayerPrefs.GetInt("Char"));
            }

        }
    }
    //by defult player is Invis in Multi, sprite is false, activates in first movement
    //has a trigger for abilities in photoMU
    public void DeActivSP() {
        MultiManager.InvisDialog();
        if (MultiManager.EnmInvis) {
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    [PunRPC]
    void SendInitSetup(int CharIndx) {

        // Player3DCln is set only by CHangeFm, so this branch is the 3D case. There the sprite
        // index is CharIndx minus one, so a CharS of 1 picks Heroes[0]. In 2D a CharIndx of 0
        // leaves the sprite unchanged.
        if (Player3DCln) {
            Player3DCln.SetParent(transform);
            Player3DCln.localPosition = new Vector3(0, -0.32f, 0);

            SpriteRenderer Sprr = transform.GetComponent<SpriteRenderer>();
            Sprr.sprite = Manager.Heroes[CharIndx - 1];

            MultiManager.SetToBar(Sprr.sprite);
        } else if (CharIndx > 0) {
            SpriteRenderer Sprr = transform.GetComponent<SpriteRenderer>();
            Sprr.sprite = Manager.Heroes[CharIndx];
            Sprr.color = Color.white;
            MultiManager.SetToBar(Sprr.sprite);
        }


    }

    public void SendInfo(Transform toTr, int Stpd, int toAng) {

        if (Mz3D) {
            // In 3D the y slot carries the facing angle instead of height, along with the step
            // type and the sender's progress fraction. 2D sends only the position.
            photonView.RPC("MoveTr", PhotonTargets.Others, new Vector3(toTr.position.x, toAng, toTr.position.z), Stpd, GetPercntTOsol3D());
        } else {
            photonView.RPC("MoveTr", PhotonTargets.Others, toTr.position, 0, 0f);
        }
    }

    [PunRPC]
    void MoveTr(Vector3 nextpos, int Stpd, float PrcSol) {



        if (!mineB) {

            RecvdPerc3D = PrcSol;

            ToPos.Add(new Vector4(nextpos.x, nextpos.y, nextpos.z, Stpd));

            ///counts pointss if oppos is faster or slower

            if (ToPos.Count > 3) {
                // With more than three points queued, speed grows with the backlog. With 5 entries
                // and timerM at 0.4, NewSp is 1 + (3 - 0.4) * 0.5 = 2.3, so the copy moves 2.3
                // times as fast. The clamp keeps it from dropping below the base speed.
                float NewSp = 1 + ((ToPos.Count - 2) - timerM) * 0.5f;
                //smooth speed
                spd = Origspd * NewSp;
                if (spd < Origspd) {
                    spd = Origspd;
                }
            } else {
                spd = Origspd;
            }

            if (Mz3D) {
                // Step types other than 0 and 3 start the run animation. Run keeps the trigger
                // from being set again while the model is already running.
                if (Stpd != 0 && Stpd != 3) {
                    Plyr3DAnimi.ResetTrigger("Idle");
                    if (!Run) {
                        Plyr3DAnimi.SetTrigger("Run");
                        Run = true;
                    }
                }
            }
            lock1 = true;
        }
    }

    bool Run;
    float GetPercntTOsol3D() {
        //only once
        if (!manager3D.KeyCollectedB && !lock3) {
            lock3 = true;
            CurrentSol = MultiManager.KeySolV;
        } else if (lock3 && manager3D.KeyCollectedB) {
            lock3 = false;
            CurrentSol = MultiManager.SolV;
            Perc3D = 0;
        }

        Vector3 Pos = MyPlayer3D.position;

        // The first waypoint within 1 unit sets the fraction i / (Count - 1): with 11 waypoints, a
        // match at index 5 gives 0.5. If no waypoint is near, the last fraction is kept.
        for (int i = 0; i < CurrentSol.Count; i++) {
            float Dist = Vector3.Distance(CurrentSol[i], Pos);
            if (Dist < 1f) {
                Perc3D = (float)i / (CurrentSol.Count - 1);
                print(">>> " + Perc3D);
                return Perc3D;
            }
        }
        print(">>> " + Perc3D);
        return Perc3D;
    }


    float PrevPerc;
    float GetPercntTOsol() {
        //only once
        if (!KeyCllctd && !lock3) {
            lock3 = true;
            CurrentSol = MultiManager.KeySolV;
        } else if (lock3 && KeyCllctd) {
            lock3 = false;
            CurrentSol = MultiManager.SolV;
            PrevPerc = 0;
        }

        for (int i = 0; i < CurrentSol.Count; i++) {
            float Dist = Vector3.Distance(CurrentSol[i], transform.position);
            // Same search as the 3D version, but on this object's own position with a 0.5 radius.
            // KeyCllctd comes from KeyCollectedrpc.
            if (Dist < 0.5f) {
                PrevPerc = (float)i / (CurrentSol.Count - 1);
                return PrevPerc;
            }
        }

        return PrevPerc;

    }

    void Update() {
        if (lock1) {

            timerM += Time.deltaTime * spd;

            if (Mz3D) {

                toPos1.x = ToPos[0].x;
                // Height is fixed at 0.68 because the y slot of each queued entry holds an angle,
                // not a height.
                toPos1.y = 0.68f;
                toPos1.z = ToPos[0].z;

                toPos2.x = ToPos[1].x;
                toPos2.y = 0.68f;
                toPos2.z = ToPos[1].z;

                AngA.y = ToPos[0].y;
                AngB.y = ToPos[1].y;

                Player3DCln.position = Vector3.Lerp(toPos1, toPos2, timerM);

                if (ToPos[1].w == 3) {

                    // A type 3 step is a turn. Rotation runs three times faster than movement, so
                    // it finishes in the first third of the segment.
                    Player3DCln.localEulerAngles = Vector3.Lerp(AngA, AngB, timerM * 3);
                }
            } else {
                // Vector2.Lerp uses only the x and y of the queued Vector4 points.
                transform.position = Vector2.Lerp(ToPos[0], ToPos[1], timerM);
            }

            if (timerM >= 1) {

                if (ToPos[1].w == 2) {
                    Plyr3DAnimi.SetTrigger("Idle");
                    Run = false;
                }

                if (Mz3D) {
                    // Stores the angle actually reached, so the next segment rotates from it
                    // rather than from the sent value.
                    ToPos[1] = new Vector4(ToPos[1].x, (int)(Player3DCln.localEulerAngles.y), ToPos[1].z, ToPos[1].w);
                }

                //update percntg
                if (Mz3D) {
                    MultiManager.ProgressBaranimi(RecvdPerc3D);
                } else {
                    MultiManager.ProgressBaranimi(GetPercntTOsol());
                }

                timerM = 0;
                // Dropping entry 0 makes the reached point the start of the next segment.
                ToPos.RemoveAt(0);

                //Invis will act when the opp is moving, magic activation
                if (!InitInvis) {
                    InitInvis = true;
                    MultiManager.GoInvisible(gameObject);
                }


                // With one entry left there is no target, so movement waits until MoveTr queues
                // another point and sets lock1 again.
                if (ToPos.Count <= 1) {
                    lock1 = false;
                } //else ifnot lerp speed should be normal not as long as its going straight, only corners should update speed
                else if (Mz3D && ToPos[1].w != 3) {
                    // For non-turn steps the target keeps the current angle, so the model doesn't
                    // rotate along straight runs.
                    ToPos[1] = new Vector4(ToPos[1].x, ToPos[0].y, ToPos[1].z, ToPos[1].w);
                }
            }
        }
    }
}
