// Stand-in for Google Play Games (a sign-in service): Authenticate signs the local player in.
// Reports made while signed in are kept in Achievements, Steps and Scores for tests to read, and
// answer true; signed out they keep nothing and answer false.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }

        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        public readonly Dictionary<string, int> Steps = new Dictionary<string, int>();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        bool signed_in;

        /// <summary>
        /// Ignores the configuration; the real call applies it, such as enabling saved games.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;

        /// <summary>
        /// Always succeeds at once with no prompt, where the real sign-in can fail or be declined;
        /// Report's signed-out branch runs only before this is called.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            signed_in = true;
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Report(() => Achievements[achievementID] = progress, "progress " + achievementID + " " + progress, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Report(() => Scores[board] = Math.Max(score, Scores.GetValueOrDefault(board)), "score " + board + " " + score, callback);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Report(() => Steps[achievementID] = Steps.GetValueOrDefault(achievementID) + steps, "steps " + achievementID + " +" + steps, callback);
        }

        void Report(Action keep, string what, Action<bool> callback)
        {
            if (signed_in)
            {
                keep();
                if (DebugLogEnabled)
                    Debug.Log("[Play Games] " + what);
            }
            callback?.Invoke(signed_in);
        }
    }
}
