/*
 * Clicking this text toggles the player's Manual flag. It greys the text while manual control is
 * on, restores the colour saved in Start when it is off, and posts a status message.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoBtn : MonoBehaviour
{
    public PlayerSC playersc;
    Color Txtxcolor;
    Text mytxt;
    public managerSC manager;
    void Start()
    {
        mytxt = GetComponent<Text>();
        Txtxcolor = mytxt.color;

    }
    void OnMouseDown()
    {
        playersc.Manual = !playersc.Manual;
       if( playersc.Manual)
        {
            mytxt.color = Color.grey;
            manager.ShowMssg("Auto-navigate is OFF", 1);
        }
       else
        {
            mytxt.color = Txtxcolor;
            manager.ShowMssg("Auto-navigate is ON", 1);

        }
    }
    
}
