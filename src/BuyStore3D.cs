/*
 * A click opens StoreDialog for a store button; for a back button, it sets the static ShowStore
 * flag and asks MultiMenueManager, if assigned, to leave the scene.
 */
using UnityEngine;

public class BuyStore3D : MonoBehaviour {

    public bool TostoreBtn;
    public bool BackTomain;
    public GameObject StoreDialog;
    public static bool ShowStore;

    public MultiMenue MultiMenueManager;
    void OnMouseDown()
    {
        if (TostoreBtn)
        {
            StoreDialog.SetActive(true);
        }else if (BackTomain)
        {
            ShowStore = true;
            if (MultiMenueManager)
            { MultiMenueManager.LeaveSce(); }
        }
    }
}
