// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in succeeds unless the
// internet is NotReachable; scores and progress are recorded for the Play Games UI. Written for this project; no
// rendering/audio/physics engine and no network.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class User : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                SignedIn = Application.internetReachability != NetworkReachability.NotReachable;
                Debug.Log("Social: sign-in " + (SignedIn ? "succeeded" : "failed (no internet)"));
                callback?.Invoke(SignedIn);
            }
        }
        sealed class LocalPlatform : ISocialPlatform
        {
            public ILocalUser localUser => s_User;
            public void ReportScore(long score, string board, Action<bool> callback) => Record(score, board, callback);
            public void ReportProgress(string id, double progress, Action<bool> callback) => Record(id, progress, callback);
        }
        internal static readonly ILocalUser s_User = new User();
        static readonly List<(string board, long score)> s_Scores = new();
        static readonly List<(string id, double progress)> s_Progress = new();

        public static bool SignedIn { get; internal set; }
        public static IReadOnlyList<(string board, long score)> ReportedScores => s_Scores;
        public static IReadOnlyList<(string id, double progress)> ReportedProgress => s_Progress;
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);

        /// <summary>
        /// Each score or progress report is kept and answered true even when SignedIn is false.
        /// Unity's own local platform refuses reports until the user has authenticated.
        /// </summary>
        internal static void Record(long score, string board, Action<bool> callback)
        {
            s_Scores.Add((board, score));
            Debug.Log("Social: score " + score + " reported to " + board);
            callback?.Invoke(true);
        }
        internal static void Record(string id, double progress, Action<bool> callback)
        {
            s_Progress.Add((id, progress));
            Debug.Log("Social: progress " + progress + " reported for " + id);
            callback?.Invoke(true);
        }
    }
}
