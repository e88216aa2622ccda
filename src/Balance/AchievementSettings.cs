/*
 * Balance asset that holds the achievement and stat lists, the stats and threshold used for
 * specific achievements, and per-platform achievement ids, grouped for the Odin inspector.
 */
using System.Collections.Generic;
using SDK;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace Balance
{
    public class AchievementSettings : BalanceObject
    {
        [BoxGroup("Просто нужно добавить все стимовские ачивки в список")]
        public List<Achievement> Achievements = new List<Achievement>();
        [BoxGroup("Просто нужно добавить все стимовские статы в список")]
        public List<Stat> Stats = new List<Stat>();
        
        /// <summary>
        /// StatStoryRoom, StatTurretFound and TurretsCount are single settings, unlike the full
        /// Achievements and Stats lists above.
        /// </summary>
        [BoxGroup("Следующие параметры отвечают за своевременное получение ачивок")]
        [FoldoutGroup("история")]
        public Stat StatStoryRoom;
        [FoldoutGroup("Ачивка за турели")]
        public Stat StatTurretFound;
        [FoldoutGroup("Ачивка за турели")]
        public int TurretsCount;
        
        /// <summary>
        /// Platform ids per Achievement: ints here, strings in AchievementsXbox. Plain Dictionary
        /// fields can be stored because BalanceObject derives from Odin's
        /// SerializedScriptableObject.
        /// </summary>
        public Dictionary<Achievement, int> AchievementsPs4 = new Dictionary<Achievement, int>();
        public Dictionary<Achievement, string> AchievementsXbox = new Dictionary<Achievement, string>();

    }
}
