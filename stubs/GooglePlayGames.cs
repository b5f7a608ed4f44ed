// Stand-in for the Google Play Games plug-in (sign-in service): the local player is signed in
// on request, and each achievement and score reported is logged and kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void Activate() { Social.Active = Instance; }

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();
        public Dictionary<string, double> Achievements { get; } = new Dictionary<string, double>();
        public List<KeyValuePair<string, long>> Scores { get; } = new List<KeyValuePair<string, long>>();
        public List<string> ShownUIs { get; } = new List<string>();

        /// <summary>
        /// Each report calls back with true at once here, while the real service answers later and
        /// can report failure.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log(string.Format("Play Games: achievement {0} at {1}%", achievementID, progress));
            Achievements[achievementID] = progress;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log(string.Format("Play Games: score {0} on {1}", score, board));
            Scores.Add(new KeyValuePair<string, long>(board, score));
            callback(true);
        }

        public void ShowAchievementsUI() { ShownUIs.Add("achievements"); }
        public void ShowLeaderboardUI() { ShownUIs.Add("leaderboard"); }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in succeeds at once here, while the real one can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
}
