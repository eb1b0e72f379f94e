// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform and
// GooglePlayGames.BasicApi.PlayGamesClientConfiguration): takes the configuration without keeping it (nothing reads
// it), shows recorded scores and progress on the console. Written for this project; no rendering/audio/physics
// engine and no network.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public Builder RequestEmail() => this;
            public Builder RequestServerAuthCode(bool forceRefresh) => this;
            public Builder RequestIdToken() => this;
            /// <summary>
            /// Build returns a default configuration here and the options set through the builder
            /// are dropped. The plug-in's Build returns a configuration carrying the options that
            /// were enabled.
            /// </summary>
            public PlayGamesClientConfiguration Build() => default;
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser => Social.s_User;
        public void ReportScore(long score, string board, Action<bool> callback) => Social.Record(score, board, callback);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => Social.Record(achievementID, progress, callback);
        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("Leaderboard " + leaderboardId + ":");
            foreach (var (board, score) in Social.ReportedScores) if (board == leaderboardId) Debug.Log("  " + score);
        }
        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements:");
            foreach (var (id, progress) in Social.ReportedProgress) Debug.Log("  " + id + " " + progress + "%");
        }
        public void SignOut() { Social.SignedIn = false; Debug.Log("Social: signed out"); }
    }
}
