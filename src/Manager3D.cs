using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The 3D level manager: the maze mode, key, coins, messages, cameras, store prices, the level's music
/// and, in a match, the player's moves sent to the opponent.
/// </summary>
public class Manager3D : MonoBehaviour
{
    public PlayerContro3D ContrBtnSC;
    public Transform Player;
    public CAmControl3D camCtrl;
    public GameObject MainBtns;
    public CAmSOl3d SolCam;
    public AdsDialog AdsDialog;
    public MusicManager musicManager;

    public AudioSource BtnClick;
    public AudioSource CoinSFX;
    public AudioSource TonxtLvlFx;
    public AudioSource KeyFx;

    // set inside the maze, where turns go in 90 degree steps
    public bool StTime;
    public bool KeyCollectedB;
    public bool RewAd;

    public int Lvl;
    public Text MssgTxt;
    float MssgTmr;
    public Text CoinsTxt;
    // the store's four prices: three coin packs and no ads
    public Text[] Prices;
    // the free camera's limits for this level
    public Vector3 CamLimP;
    public Vector3 CamLimN;
    public float SolCamHeight = 20;

    PlayerSCMulti MultiSC;

    void Start()
    {
        camCtrl.Startv(CamLimP, CamLimN);
        if (musicManager)
        {
            musicManager.ChangeMusic(Lvl);
        }
    }

    /// <summary>
    /// The entrance starts the maze mode; at the exit door it ends once the key is taken. In a match
    /// the scene's 2D manager ends the match there, as at a 2D exit.
    /// </summary>
    public void EnterExit(bool Enter)
    {
        if (Enter)
        {
            StTime = true;
        }
        else if (!KeyCollectedB)
        {
            ShowMssg("Find the key to open the exit", 2);
        }
        else
        {
            StTime = false;
            GameObject Mang = GameObject.FindWithTag("Manager");
            if (Mang)
            {
                Mang.GetComponent<managerSC>().GameOver(Player);
            }
        }
    }

    /// <summary>
    /// The key is taken; in a match the opponent is told, as the 2D player tells it.
    /// </summary>
    public void KeyCollected()
    {
        KeyCollectedB = true;
        if (MultiSC)
        {
            MultiSC.SendKeyCollected();
        }
    }

    public void ShowMssg(string Mssg, float Sec, bool Alert = false, int Idx = 0)
    {
        MssgTxt.text = Mssg;
        MssgTxt.gameObject.SetActive(true);
        MssgTmr = Sec;
    }

    public void CoinColected()
    {
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + 1);
        CoinsTxt.text = PlayerPrefs.GetInt("Coins") + string.Empty;
    }

    public void ToNextLvl(Transform Goal)
    {
        int Nxt = SceneManager.GetActiveScene().buildIndex + 1;
        if (Nxt < SceneManager.sceneCountInBuildSettings)
        {
            SceneManager.LoadScene(Nxt);
        }
    }

    public void MoveCamtoTop(Vector3 Pos, Vector3 Rot)
    {
        camCtrl.gameObject.SetActive(true);
        camCtrl.CamTrans.position = Pos;
        camCtrl.CamTrans.eulerAngles = Rot;
    }

    public void SolCamPos()
    {
        SolCam.transform.position = Player.position + new Vector3(0, SolCamHeight, 0);
    }

    public void ChangeStoreCurrency(string A, string B, string C, string Ads)
    {
        string[] Price = { A, B, C, Ads };
        for (int i = 0; i < Prices.Length; i++)
        {
            Prices[i].text = Price[i];
        }
    }

    public void MultiActiv(PlayerSCMulti Multi)
    {
        MultiSC = Multi;
        ContrBtnSC.MutiP = true;
    }

    /// <summary>
    /// Stage 1 running, 2 stopped, 3 turned; Ang is the heading. Sent only in a match.
    /// </summary>
    public void SendToMulti(int Stage, int Ang)
    {
        if (MultiSC)
        {
            MultiSC.SendInfo(Player, Stage, Ang);
        }
    }

    void Update()
    {
        if (MssgTmr > 0)
        {
            MssgTmr -= Time.deltaTime;
            if (MssgTmr <= 0)
            {
                MssgTxt.gameObject.SetActive(false);
            }
        }
    }
}
