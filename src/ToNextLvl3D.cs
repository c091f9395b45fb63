/*
 * When the player first enters this trigger, it plays the effect, hides the main buttons and
 * slides the player onto this object's position. Then it stops the player through OnMouseUp and
 * hands this transform to manager.ToNextLvl. lock1 blocks a second trigger, and lock11 makes the
 * stop happen once.
 */
using UnityEngine;

public class ToNextLvl3D : MonoBehaviour
{
    public LvlEnvSC lvlManager;
    private bool lock1;
    private bool lock2;
    private Transform PlayerTr;
    private float tmr;
    private Vector3 initPos;
    private Vector3 fnlPos;
    private bool lock11;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !lock1)
        {
            lvlManager.manager.TonxtLvlFx.Play();
            lvlManager.manager.MainBtns.SetActive(false);
            PlayerTr = lvlManager.manager.Player;
            initPos = PlayerTr.position;
            fnlPos = transform.position;
            lock1 = true;
            lock2 = true;

        }
    }

    private void Update()
    {
        if (lock2)
        {
            // tmr rises 4 per second, so the slide takes 0.25 s and the hand-off comes at tmr 5,
            // about 1.25 s after entry.
            tmr += Time.deltaTime*4;
            if (tmr <= 1)
            {
                PlayerTr.position = Vector3.Lerp(initPos, fnlPos, tmr);
            }
            if (tmr >= 1 & ! lock11)
            {
            lock11 = true;    
            lvlManager.manager.ContrBtnSC.OnMouseUp();
            }
            if (lock11 & tmr > 5)
            {                                   
                lock2 = false;
                lvlManager.manager.ToNextLvl(transform);
            }
        }
    }
}
