// Stand-in for the Google Play Games plug-in's GooglePlayGames.PlayGamesPlatform (Google Play services are not available here).
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    // Once activated it is the platform behind UnityEngine.Social. Google Play services cannot be reached here,
    // so sign-in answers false and the user stays signed out.
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                InitializeInstance(new PlayGamesClientConfiguration());
            }
            Social.Active = Instance;
            return Instance;
        }
    }
}
