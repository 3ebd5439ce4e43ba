// Stand-in for the GameAgent plugin (game services over Google Play Games): signs in the local player of the
// GooglePlayGames stand-in (id from the setting GAME_PLAYER_ID), hands out its auth data as JSON {id, gpAccessToken},
// and keeps the player's achievement progress in <data folder>/game-service-<player id>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

// The game's handlers take NONE, OK and SUCCESS each as the success code.
public enum GSCode { OK = 0, NONE = OK, SUCCESS = OK, NOT_LOGIN = 1 }

public class GameAgent
{
    static GameAgent instance;
    public Action<IAchievement[]> m_onAchievementLoaded;

    public static GameAgent Instance => instance ?? (instance = new GameAgent());

    public static void createInstanceIfNeed() { if (instance == null) instance = new GameAgent(); }

    public void setupClient()
    {
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        PlayGamesPlatform.Activate();
    }

    public void connect(Action<GSCode> callback, bool silent = true)
    {
        PlayGamesPlatform.Instance.localUser.Authenticate((success, error) =>
        {
            callback(success ? GSCode.OK : GSCode.NOT_LOGIN);
            if (success && m_onAchievementLoaded != null)
                m_onAchievementLoaded(Load().Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
        });
    }

    public void logout(Action<GSCode> callback)
    {
        PlayGamesPlatform.Instance.SignOut();
        Debug.Log("[GameAgent] signed out");
        callback(GSCode.OK);
    }

    public bool isLogined() { return PlayGamesPlatform.Instance.IsAuthenticated(); }
    public string getAccountId() { return isLogined() ? PlayGamesPlatform.Instance.GetUserId() : string.Empty; }

    public void getAuthData(Action<GSCode, string> callback)
    {
        if (!isLogined()) { callback(GSCode.NOT_LOGIN, "{}"); return; }
        callback(GSCode.OK, JsonConvert.SerializeObject(new Dictionary<string, string> { { "id", getAccountId() }, { "gpAccessToken", PlayGamesPlatform.Instance.accessToken } }));
    }

    public void reportAchievement(string id, double progress, Action<GSCode, string> callback)
    {
        if (!isLogined()) { callback(GSCode.NOT_LOGIN, id); return; }
        var achievements = Load();
        achievements[id] = Math.Min(100, Math.Max(progress, achievements.TryGetValue(id, out var old) ? old : 0));
        Directory.CreateDirectory(Engine.DataPath);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(achievements));
        Debug.Log("[GameAgent] achievement " + id + " at " + achievements[id] + "%");
        callback(GSCode.OK, id);
    }

    public void showAchievementUI()
    {
        Debug.Log("[GameAgent] achievements: " + string.Join(", ", Load().Select(a => a.Key + " " + a.Value + "%")));
    }

    public void loadCloudData(string slot, Action<GSCode, string> callback)
    {
        if (!isLogined()) { callback(GSCode.NOT_LOGIN, string.Empty); return; }
        Debug.Log("[GameAgent] no cloud data in slot " + slot);
        callback(GSCode.OK, string.Empty);
    }

    static string FilePath => Path.Combine(Engine.DataPath, "game-service-" + PlayGamesPlatform.Instance.GetUserId() + ".json");

    static Dictionary<string, double> Load() =>
        File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, double>>(File.ReadAllText(FilePath)) : new Dictionary<string, double>();

    class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
    }
}
