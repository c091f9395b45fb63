/*
 * Handles a click on a rate-us button or its close button. PlayerPrefs flags hide the prompt after
 * the first tap and grant the 50-coin reward at most once.
 */
using UnityEngine;
using TMPro;


public class RateUs : MonoBehaviour
{
  public GameObject TstR;
  public string URL;
  public bool GetCoins = false;

  public bool CloseDialog = false;
  public GameObject Parent;

  void Start()
  {
    // A Rate value above 0 means the player already tapped rate, so the reminder object stays
    // hidden.
    if (PlayerPrefs.GetInt("Rate") >0 && TstR)
    {
      TstR.SetActive(false);
    }
  }

  void OnMouseDown()
  {

    print(PlayerPrefs.GetInt("Coins"));

    if (!CloseDialog)
    {

      if (PlayerPrefs.GetInt("Rate") == 0)
      {
        PlayerPrefs.SetInt("Rate", 1);
        if (TstR)
        {
          TstR.SetActive(false);
        }
      }

      if (PlayerPrefs.GetInt("RateCoin") == 0)
      {
        // RateCoin is set before coins are added, so repeated clicks never add the 50 again.
        PlayerPrefs.SetInt("RateCoin", 1);
        if (GetCoins)
        {
          PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + 50);
        

        if(Parent)
        {
          Parent.SetActive(false);
        }

          GameObject Manager3D = GameObject.FindGameObjectWithTag("Manager3D");
          if(Manager3D)
          {
            Manager3D.GetComponent<Manager3D>().ShowMssg("50 coins were added - You have "+PlayerPrefs.GetInt("Coins") +" Coins",4);
          }
        }
      }

      Application.OpenURL(URL);
    }
    else
    {
      if (Parent)
      {
        // On a coin-granting dialog, closing also sets RateCoin, so dismissing it gives up the
        // reward.
        if(GetCoins)
        PlayerPrefs.SetInt("RateCoin", 1);
        Parent.SetActive(false);
      }
    }

    print(PlayerPrefs.GetInt("Coins"));
  }

}
