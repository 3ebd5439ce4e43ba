// Stand-in for the Google Play Games plugin (0.9.x API): a local player signs in; the player id comes from the
// setting GAME_PLAYER_ID (env; default "local-player"). The sign-in hands out a fresh access token.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        internal string accessToken;

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());
        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Debug.Log("[PlayGames] initialized, scopes: " + configuration.Scopes);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated() { return accessToken != null; }
        public string GetUserId() { return IsAuthenticated() ? LocalPlayerId : "0"; }
        public void SetGravityForPopups(Gravity gravity) { Debug.Log("[PlayGames] popups at " + gravity); }

        internal void SignOut() { accessToken = null; }

        internal static string LocalPlayerId
        {
            get
            {
                var id = Environment.GetEnvironmentVariable("GAME_PLAYER_ID");
                return string.IsNullOrEmpty(id) ? "local-player" : id;
            }
        }
    }

    public class PlayGamesLocalUser
    {
        public void Authenticate(Action<bool, string> callback)
        {
            PlayGamesPlatform.Instance.accessToken = Guid.NewGuid().ToString("N");
            Debug.Log("[PlayGames] signed in " + PlayGamesPlatform.LocalPlayerId);
            callback(true, string.Empty);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum Gravity { TOP, BOTTOM }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            PlayGamesClientConfiguration configuration;

            public Builder AddOauthScope(string scope)
            {
                configuration.Scopes = (configuration.Scopes ?? string.Empty) + scope + " ";
                return this;
            }

            // The local player has no server to exchange an auth code with.
            public Builder RequestServerAuthCode(bool forceRefresh) { return this; }

            public PlayGamesClientConfiguration Build() { return configuration; }
        }

        internal string Scopes;
    }
}
