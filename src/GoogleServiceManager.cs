/*
 * Wraps Google Play Games sign-in, achievements and leaderboards behind a lazily created single
 * instance. Creating that instance activates the Play Games platform, so Unity's Social calls are
 * routed through it. Every method except Login does nothing until the local user is authenticated.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GoogleServiceManager
{
    static GoogleServiceManager instance;

    GoogleServiceManager()
    {
        PlayGamesPlatform.Activate();
    }

    public static GoogleServiceManager Instance { get { if (instance == null) instance = new GoogleServiceManager(); return instance; } }


    public void Login()
    {
        Social.localUser.Authenticate((bool success) => {

            Debug.Log("login " + success);

            if (success == true)
            {
                // This runs inside the success callback, so the report passes the authentication
                // check in CompleteAchievement.
                Instance.CompleteAchievement("ACHIEVEMENT_ID_PLACEHOLDER");

            }

        });
    }

    public void ShowAchievementsUI()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();

        }

    }

    public void CompleteAchievement(string id)
    {
        if (Social.localUser.authenticated)
        {
            // A progress of 100.0 marks the achievement fully complete; the result callback is
            // ignored.
            Social.ReportProgress(id, 100.0, success => { });
        }

    }

    public void UpdateLeaderBoardScore(long score,string id)
    {
        if (Social.localUser.authenticated)
        {

            // The success flag is not used, so a failed score report goes unnoticed.
            Social.ReportScore(score, id, (bool success) =>
            {
            });
        }
    }

    public void ShowLeaderBoardUI()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }
}
