/*
 * On tap, shows a message saying whether the opponent is invisible, according to
 * managerMulti.EnmInvis.
 */
using UnityEngine;

public class ConnecteVisibleMssg : MonoBehaviour
{
    public managerSC manager;
    public MultiPManager managerMulti;

    private void OnMouseDown()
    {
        if (managerMulti.EnmInvis)
        {
            manager.ShowMssg("Opponent is Connected but Invisible", 2);
        } else
        {
            manager.ShowMssg("Opponent is Connected and Visible" , 2);
        }
    }
}
