/*
 * Activates the Google Play Games platform in Awake and tries a sign-in without showing the
 * leaderboard on each of the first three launches, counted in "GPS". A tap or ShowLeaderB shows
 * the leaderboard and submits the saved "Twn" score when signed in. Otherwise it starts a sign-in
 * that opens the leaderboard if it succeeds. mWaitingForAuth stops a second sign-in from starting
 * while one is pending.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
public class GPGS : MonoBehaviour
{
    private const float FontSizeMult = 0.05f;
    private bool mWaitingForAuth = false;
    public Text mStatusText;

    string LeaderBID;

    void Awake()
    {
        LeaderBID = "YOUR_LEADERBOARD_ID";
        PlayGamesPlatform.Activate();
        if(PlayerPrefs.GetInt("GPS")<3)
        {
            PlayerPrefs.SetInt("GPS", PlayerPrefs.GetInt("GPS") + 1);

            StartAuth(false);
        }
    }

    public void LoginGPG()
    {
        if (!Social.localUser.authenticated)
        {
            StartAuth(true);
        }
    }

    public void ShowLeaderB()
    {
        OnMouseDown();
    }

    void Start()
    {
    }


    public void OnMouseDown()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderBID);
            SubmitScore(PlayerPrefs.GetInt("Twn"));
        } else
        {
            StartAuth(true);
        }
    }

    public void SubmitScore(int Score)
    {
        if (Social.localUser.authenticated)
        {
            // The result of the report is ignored.
            Social.ReportScore(Score, LeaderBID, (bool success) => {
            });
        }
    }

    private void StartAuth(bool clicked)
    {
        if (mWaitingForAuth)
        {
            return;
        }
        if (!Social.localUser.authenticated)
        {
            mWaitingForAuth = true;
            Social.localUser.Authenticate((bool success) =>
            {
                // Cleared before the success check, so a failed sign-in can be retried.
                mWaitingForAuth = false;
                if (success)
                {
                    SubmitScore(PlayerPrefs.GetInt("Twn"));
                    if (clicked)
                    {
                        // Show the Leaderboard with the leaderboard ID
                        PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderBID);
                    }
                }
            });
        }
    }
    
}
