using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's manager: messages, coins and the store's prices; it opens the store when a level's
/// store button sent the player back here (BuyStore3D.ShowStore).
/// </summary>
public class MazeMapManager : MonoBehaviour
{
    public Text MssgTxt;
    public Text CoinsTxt;
    // the store's four prices: three coin packs and no ads
    public Text[] Prices;
    public GameObject StoreDialog;

    void Start()
    {
        if (BuyStore3D.ShowStore)
        {
            BuyStore3D.ShowStore = false;
            StoreDialog.SetActive(true);
        }
    }

    public void ShowMsg(string Mssg)
    {
        MssgTxt.text = Mssg;
        MssgTxt.gameObject.SetActive(true);
    }

    public void ChangeStoreCurrency(string A, string B, string C, string Ads)
    {
        string[] Price = { A, B, C, Ads };
        for (int i = 0; i < Prices.Length; i++)
        {
            Prices[i].text = Price[i];
        }
    }
}
