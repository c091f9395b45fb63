using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's manager: messages, coins and the store's prices.
/// </summary>
public class MazeMapManager : MonoBehaviour
{
    public Text MssgTxt;
    public Text CoinsTxt;
    // the store's four prices: three coin packs and no ads
    public Text[] Prices;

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
