/*
 * Every 3 seconds it starts a coroutine that requests a web page; a request error counts as
 * offline. Only the first result or a change of state shows or hides the no-internet object and,
 * outside the intro scene, sets manager.NoInternet and pauses all audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckInterenet : MonoBehaviour
{
    public GameObject NoIntObj;
    bool Lock;
    public managerSC manager;

    public AudioListener maincam;
    public GameObject mainBtn;
    bool Connected, PrevConn;
    public bool IntroScene;
    bool firstl;
    void Start()
    {
        AudioListener.pause = false;
        InvokeRepeating("StartInt", 0f, 3.0f);
    }

    IEnumerator checkInternetConnection()
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            //No Internet
            Connected = false;
        }
        else
        {
            // Internet is Working!
            Connected = true;
        }
        www.Dispose();
        // firstl forces the first result through even when it matches PrevConn's default of false.
        if (Connected != PrevConn || !firstl)
        {
            firstl = true;
            // Passes true when offline.
            ConnDis(!Connected);
        }
        PrevConn = Connected;
    }

    void ConnDis(bool conn)
    {
        NoIntObj.SetActive(conn);
        if (!IntroScene)
        {
            manager.NoInternet = conn;
            AudioListener.pause = conn;
        }
    }

    void StartInt()
    {
        StartCoroutine(checkInternetConnection());
    }
}
