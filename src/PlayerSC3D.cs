/*
 * Handles the player's collisions. Hitting a "Block" plays the hit particles at the contact point,
 * turned 90 degrees from the block's yaw. An "Ex" object becomes passable as a trigger once
 * manager.KeyCollectedB is true; before that it plays the particles instead.
 * manager.EnterExit(false) runs in both cases. Entering a "Coin" trigger plays the sound, counts
 * the coin and hides it.
 */
using UnityEngine;

public class PlayerSC3D : MonoBehaviour
{

    public ParticleSystem HitPartAnim;
    private Transform HItPTrans;
    public Manager3D manager;

    private void Start()
    {
        HItPTrans = HitPartAnim.transform;
    }

    private void OnCollisionEnter(Collision col)
    {
        if (col.transform.tag == "Block")

        {
            HItPTrans.position = col.contacts[0].point;
            HItPTrans.eulerAngles = new Vector3(0,col.transform.eulerAngles.y+90,0);
            HitPartAnim.Play();

        }
        else if (col.transform.tag == "Ex")
        {
            if (manager.KeyCollectedB)
            {
                col.transform.GetComponent<Collider>().isTrigger = true;

            }
            else
            {
                HItPTrans.position = col.contacts[0].point;
                HItPTrans.eulerAngles = new Vector3(0, col.transform.eulerAngles.y, 0);
                HitPartAnim.Play();
            }
        manager.EnterExit(false);
        }

    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Coin")
        {
            manager.CoinSFX.Play();
            manager.CoinColected();
            other.gameObject.SetActive(false);
        }
    }
}
