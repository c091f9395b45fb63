/*
 * Each tap toggles the game-over object and, when one is assigned, the total-wins object.
 */
using UnityEngine;

public class HideGameOver : MonoBehaviour
{
    public GameObject GameOver;
    public GameObject Bar;
    public GameObject TotWins;

    private void OnMouseDown()
    {
        GameOver.SetActive(!GameOver.activeSelf);
        if(TotWins!=null)
            TotWins.SetActive(!TotWins.activeSelf);
    }
}
