// Stand-in for the games sign-in and leaderboard service (GooglePlayGames): once activated it is the
// active Social platform; it signs the player in, keeps the best score reported per board and records
// which board was shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; internal set; }
        public Dictionary<string, long> Scores = new Dictionary<string, long>();
        public string ShownBoard;

        public static PlayGamesPlatform Activate()
        {
            Instance = Instance ?? new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public bool authenticated { get; private set; }
        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!Scores.TryGetValue(board, out best) || score > best)
            {
                Scores[board] = score;
            }
            callback(true);
        }

        public void ShowLeaderboardUI(string board) { ShownBoard = board; }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>Placeholder: the scripts only import this namespace.</summary>
    public enum DataSource { ReadCacheOrNetwork }
}
