/*
 * Holds cached stat values and achievement flags, keyed by their assets. Subclasses build and
 * reset the two dictionaries from the achievement settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SDK
{
    public abstract class LocalCache
    {
        [SerializeField,HideInInspector] protected Dictionary<Stat, int> Stats;
        [SerializeField,HideInInspector] protected Dictionary<Achievement, bool> Achievements;
        
        /// <summary>
        /// Both dictionaries are replaced, not cleared. Null settings or null lists leave them
        /// empty, and a duplicate entry collapses into one key because the indexer overwrites.
        /// </summary>
        protected void CreateCache(Balance.AchievementSettings achievements)
        {
            Achievements = new Dictionary<Achievement, bool>();
            Stats = new Dictionary<Stat, int>();
            if(achievements == null)
                return;
            if (achievements.Stats != null)
                foreach (var stat in achievements.Stats)
                    Stats[stat] = 0;
            
            if (achievements.Achievements != null)
                foreach (var achievement in achievements.Achievements)
                    Achievements[achievement] = false;
        }

        /// <summary>
        /// A fresh dictionary is built, so any key added later that is not in the settings is
        /// dropped, and every listed achievement goes back to false.
        /// </summary>
        protected void ResetAchievements(Balance.AchievementSettings achievements)
        {
            Achievements = new Dictionary<Achievement, bool>();
            if(achievements == null)
                return;

            if (achievements.Achievements != null)
                foreach (var achievement in achievements.Achievements)
                    Achievements[achievement] = false;
        }

        protected void ResetStats(Balance.AchievementSettings achievements)
        {
            Stats = new Dictionary<Stat, int>();
            if(achievements == null)
                return;
            
            if (achievements.Stats != null)
                foreach (var stat in achievements.Stats)
                    Stats[stat] = 0;
        }
    }
}
