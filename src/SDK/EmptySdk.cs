/*
 * Implements the SDK interfaces without an external service. Stats and achievements live in the
 * LocalCache dictionaries and are mirrored into PlayerPrefs under a prefix plus the asset's name.
 * Init builds the cache from the controller's achievement settings and then loads each stored
 * value, so the other members assume Init ran first. Setters write to the cache and to PlayerPrefs
 * at once. The reset calls rebuild the cache and zero the stored keys, and the identity and
 * gamepad queries return fixed values.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SDK
{
    internal class EmptySdk : LocalCache, ISdk, ISdkAchievements, ISdkStats, ISdkGamepad
    {
        private SdkController Controller;
        private SdkSettings Settings;
        /// <summary>
        /// A stored key is a prefix plus an asset name, so two stats or two achievements with the
        /// same name share one stored value.
        /// </summary>
        private const string PrefixStat = "LocalStat";
        private const string PrefixAchievement = "LocalAch";
        public bool Init(SdkController controller, Action onInitialAnswer)
        {
            Controller = controller;
            Settings = controller.Settings;
            CreateCache(controller.AchievementSettings);
            // The keys are copied to a list first because the loop writes into the same
            // dictionary. GetInt yields 0 for a missing key, so an unsaved stat starts at 0 and an
            // unsaved achievement at false.
            foreach (var stat in Stats.Keys.ToList())
                Stats[stat] = PlayerPrefs.GetInt($"{PrefixStat}{stat.name}");
            
            foreach (var achievement in Achievements.Keys.ToList())
                Achievements[achievement] = PlayerPrefs.GetInt($"{PrefixAchievement}{achievement.name}") == 1;
            
            onInitialAnswer?.Invoke();
            Log.i("EmptySdk inited");
            return true;
        }

        public void Update() { }
        public void Destroy() { }
        public void Quit() { }

        public string ID() => "-1";

        public string Nickname() => "Nickname";

        public bool AchievementGet(Achievement ach) => Achievements.TryGetOrDefault(ach);

        public void AchievementSet(Achievement ach)
        {
            Achievements.SetOrCreate(ach, true);
            PlayerPrefs.SetInt($"{PrefixAchievement}{ach.name}", 1);
        }

        public void AchievementsReset()
        {
            ResetAchievements(Controller.AchievementSettings);
            foreach (var achievement in Achievements.Keys.ToList())
                PlayerPrefs.SetInt($"{PrefixAchievement}{achievement.name}", 0);
        }

        public int StatGet(Stat stat) => Stats.TryGetOrDefault(stat);

        public void StatSet(Stat stat, int value)
        {
            Stats.SetOrCreate(stat, value);
            PlayerPrefs.SetInt($"{PrefixStat}{stat.name}", value);
        }

        public void StatsStore()
        {
            foreach (var stat in Stats)
                PlayerPrefs.SetInt($"{PrefixStat}{stat.Key.name}", stat.Value);
        }

        public void StatsReset()
        {
            ResetStats(Controller.AchievementSettings);
            foreach (var stat in Stats)
                PlayerPrefs.SetInt($"{PrefixStat}{stat.Key.name}", 0);
        }

        public void AchievementsSync() { }

        public bool CheckGamepad() => false;

        /// <summary>
        /// This creator is listed in SdkSettings, and its serialized Name is the Description that
        /// SdkSettings.Select matches.
        /// </summary>
        public class Creator : ISdkCreator
        {
            [SerializeField] private string Name;
            public string Description => Name;
            public ISdk Create() => new EmptySdk();
        }
    }
}
