/*
 * Sends game milestones to Google Play Games achievements and leaderboards through Unity's Social
 * API. A lazily created singleton holds maps from in-game keys to platform ids; keys not in a map
 * are silently ignored. ActiveAchievement must run first: it configures and activates Play Games
 * as the Social backend, then signs in. The UI methods sign in again and open the native screens
 * only when sign-in succeeds.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using System;
using System.Collections.Generic;

public class GameAchievementManager : MonoBehaviour
{
    private static GameAchievementManager _instance;

    /// <summary>
    /// The first access with no instance creates a GameObject named "AchievementManager" carrying
    /// this component.
    /// </summary>
    public static GameAchievementManager instance
    {
        get 
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AchievementManager");
                _instance = go.AddComponent<GameAchievementManager>();
            }
            return _instance;
            }
    }

    /// <summary>
    /// Every key listed here gets the same score: total game time in whole minutes.
    /// </summary>
    Dictionary<string, string> learderboardKey = new Dictionary<string,string>()
    {
        {"Complate_1", "<LEADERBOARD_ID_COMPLATE_1>"},
        {"Complate_2", "<LEADERBOARD_ID_COMPLATE_2>"},
        {"Complate_8", "<LEADERBOARD_ID_COMPLATE_8>"},
    };

    Dictionary<string, string> achievementKey = new Dictionary<string,string>()
    {
        {"RepairDesk_201", "<ACHIEVEMENT_ID_REPAIRDESK_201>"},
        {"UseDesk_214", "<ACHIEVEMENT_ID_USEDESK_214>"},
        {"UseDesk_209", "<ACHIEVEMENT_ID_USEDESK_209>"},
        {"UseDesk_208", "<ACHIEVEMENT_ID_USEDESK_208>"},
        {"UseDesk_202", "<ACHIEVEMENT_ID_USEDESK_202>"},
        {"UseDesk_203", "<ACHIEVEMENT_ID_USEDESK_203>"},
        {"UseDesk_204", "<ACHIEVEMENT_ID_USEDESK_204>"},
        {"UseDesk_205", "<ACHIEVEMENT_ID_USEDESK_205>"},
        {"UseDesk_206", "<ACHIEVEMENT_ID_USEDESK_206>"},
        {"UseDesk_207", "<ACHIEVEMENT_ID_USEDESK_207>"},
        {"UseDesk_210", "<ACHIEVEMENT_ID_USEDESK_210>"},
        {"UseDesk_211", "<ACHIEVEMENT_ID_USEDESK_211>"},
        {"UseDesk_213", "<ACHIEVEMENT_ID_USEDESK_213>"},
        {"KillWildAnimal_2", "<ACHIEVEMENT_ID_KILLWILDANIMAL_2>"},
        {"KillWildAnimal_1", "<ACHIEVEMENT_ID_KILLWILDANIMAL_1>"},
        {"KillWildAnimal_3", "<ACHIEVEMENT_ID_KILLWILDANIMAL_3>"},
        {"UseDesk_501", "<ACHIEVEMENT_ID_USEDESK_501>"},
        {"JoinCha", "<ACHIEVEMENT_ID_JOINCHA>"},
        {"BattleWin", "<ACHIEVEMENT_ID_BATTLEWIN>"},
        {"Tree", "<ACHIEVEMENT_ID_TREE>"},
        {"PassedDay_1", "<ACHIEVEMENT_ID_PASSEDDAY_1>"},
        {"PassedDay_5", "<ACHIEVEMENT_ID_PASSEDDAY_5>"},
        {"PassedDay_10", "<ACHIEVEMENT_ID_PASSEDDAY_10>"},
        {"PassedDay_15", "<ACHIEVEMENT_ID_PASSEDDAY_15>"},
        {"PassedDay_20", "<ACHIEVEMENT_ID_PASSEDDAY_20>"},
        {"PassedDay_25", "<ACHIEVEMENT_ID_PASSEDDAY_25>"},
        {"MagicBean", "<ACHIEVEMENT_ID_MAGICBEAN>"},
    };

    public void ActiveAchievement()
    {
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate makes the Social calls below go to Play Games, so it must precede any
        // Authenticate or report.
        PlayGamesPlatform.Activate();

        SignIn();
    }

    void SignIn(Action onSuccess = null)
    {
        // onSuccess runs only on a successful sign-in; a failure does nothing.
        Social.localUser.Authenticate((bool success) => 
        {
            if (success && onSuccess != null)
            {
                onSuccess();
            }
        });
    }

    public void CompleteAchivement(string key)
    {
        if (achievementKey.ContainsKey(key))
        {
            // Progress of 100.0 unlocks the achievement outright; the result is ignored.
            Social.ReportProgress(achievementKey[key], 100.0, (bool success) => 
            {
            });

        }
    }

    public void ShowAchievement()
    {
        SignIn(() =>
        {
            Social.ShowAchievementsUI();
        });
    }

    public void PostLeaderboard(string key)
    {
        if (learderboardKey.ContainsKey(key))
        {
            int totalMinute = 0;
            // A "GameTime" never written counts as 0, as SaveGameTime reads it; integer
            // division drops partial minutes, e.g. 150 becomes 2.
            string minute = SerializeData.instance.GetValue("GameTime");
            // int.Parse throws if the stored value is not an integer.
            totalMinute = string.IsNullOrEmpty(minute) ? 0 : int.Parse (minute) / 60;
            Social.ReportScore(totalMinute, learderboardKey[key], (bool success) =>
            {
                // Logs the key, the platform id, the minutes sent and whether the report
                // succeeded.
                Watchdog.Log("PostLeaderboard " + key + "\t" + learderboardKey[key] + "\t" + totalMinute + "\t" + success);
            });
        }
    }

    public void ShowLearderboard()
    {
        SignIn(() =>
        {
            Social.ShowLeaderboardUI();
        });
    }
    
}
