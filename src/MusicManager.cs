/*
 * Keeps one music player alive across scene loads and cross-fades between tracks loaded from
 * Resources/Music. On each scene load, if the "Sound" pref is zero, it either registers itself
 * with a Manager3D found by tag or picks a track itself. ChangeMusic chooses the clip and volume
 * cap, and Update fades the old track to zero, swaps in the new clip and fades back up to the cap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour
{
    public static bool IntroMusicB;
    AudioSource MyAudioSrc;
    AudioClip audioClip;
    public Manager3D manage3D;

    bool SwitchMusic;

    string IntroClipName;
    string MusicName;

    bool Chang;
    float tmr;
    public float FootStpLvlFx = 1;
    bool nxt;
    float MaxSnd = 0.8f;
    float spd = 0.012f;

    private void Awake()
    {
        IntroClipName = "tavern";
        MyAudioSrc = GetComponent<AudioSource>();

        // The static flag lets only the first instance survive scene loads; any later copy
        // destroys itself.
        if (!IntroMusicB)
        {
            IntroMusicB = true;
            DontDestroyOnLoad(this);
        }
        else { Destroy(gameObject); }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (PlayerPrefs.GetInt("Sound") != 0) { return; }
        FootStpLvlFx = 1;


        GameObject Mang3D = GameObject.FindWithTag("Manager3D");
        if (Mang3D)
        {
            manage3D = Mang3D.GetComponent<Manager3D>();
            manage3D.musicManager = this;
        }
        else
        {
            // 1000 matches no level, so the default "tavern" track is chosen unless the tutorial
            // or scene overrides apply.
            ChangeMusic(1000);
        }
    }


    public void ChangeMusic(int lvl)
    {
        tmr = 0;
        nxt = false;

        // MaxSnd and FootStpLvlFx keep their last values when a branch doesn't set them; for
        // example, level 2 after level 3 keeps a cap of 0.65.
        if (PlayerPrefs.GetInt("TutInit") == 0 & SceneManager.GetActiveScene().name != "Intro")
        { MusicName = "Tutorial"; MaxSnd = 0.3f; }

        else if (lvl == 0) { MusicName = "tavern"; MaxSnd = 0.7f; }
        else if (lvl == 1) { MusicName = "Western"; MaxSnd = 0.95f; }
        else if (lvl == 2) { MusicName = "Cambodian"; }
        else if (lvl == 3) { MusicName = "SciFi"; MaxSnd = 0.65f; }
        else if (lvl == 4) { MusicName = "Temple"; FootStpLvlFx = 0.3f; }
        else if (lvl == 5) { MusicName = "Vanishing"; FootStpLvlFx = 0.5f; }
        else if (lvl == 6) { MusicName = "Ascending"; }
        else if (lvl == 7) { MusicName = "Snow"; }
        else if (lvl == 8) { MusicName = "MoonlightHall"; }
        else if (lvl == 9) { MusicName = "Dungeon"; FootStpLvlFx = 0.5f; }
        else if (lvl == 10) { MusicName = "Beach"; FootStpLvlFx = 0.5f; }
        else if (lvl == 11) { MusicName = "DesertB"; MaxSnd = 0.6f; }
        else if (lvl == 12) { MusicName = "TinyFairy"; MaxSnd = 0.65f; }
        else if (lvl == 13) { MusicName = "FolkRound"; }


        else { MusicName = "tavern"; }

        if(SceneManager.GetActiveScene().name == "MultiPlayer3D") 
        { MusicName = "SciFi"; MaxSnd = 0.65f; }


        if(SceneManager.GetActiveScene().name == "Intro" || SceneManager.GetActiveScene().name == "IntroMultiPlayer" )
        {
            // In intro scenes the intro clip is forced, and if it is already playing, clearing
            // SwitchMusic stops it from restarting.
            if (MyAudioSrc.clip.name != IntroClipName)
            {
                MusicName = IntroClipName;
            }
            else
            {
                SwitchMusic = false;
            }
        }

        audioClip = Resources.Load<AudioClip>("Music/" + MusicName);

        // The first call only loads the clip without fading, because SwitchMusic starts false.
        if (SwitchMusic)
        {
            Chang = true;
        }
        SwitchMusic = true;



    }

    private void Update()
    {
        if (Chang)
        {
            tmr += Time.deltaTime;


            if (!nxt)
            {
                // Volume steps by spd each frame, so fading from 0.8 to 0 takes about 67 frames.
                MyAudioSrc.volume -= spd;


                if (MyAudioSrc.volume <= 0)
                {
                    MyAudioSrc.clip = audioClip;
                    MyAudioSrc.Play();

                    nxt = true;

                    tmr = 0;
                }
            }
            else 
            {
                MyAudioSrc.volume += spd;


                if (MyAudioSrc.volume >= MaxSnd)
                {
                    // Clamping keeps the overshoot of the last step from exceeding the cap.
                    MyAudioSrc.volume = MaxSnd;
                    nxt = false;
                    tmr = 0;
                    Chang = false;
                }
            }


        }

    }


}
