using SDK;
using UnityEngine;

/// <summary>
/// Runs the platform SDK chosen in SdkSettings (its first creator) and gives static access to its
/// stats. Whenever a stat changes, every achievement whose condition is now completed is set, then the
/// stats are stored. An SDK that fails to initialise is replaced by the local EmptySdk.
/// </summary>
public class SdkController : SingletonMonoBehaviour<SdkController>
{
    [SerializeField] private SdkSettings SdkSettings;
    [SerializeField] private Balance.AchievementSettings Achievements;

    private ISdk InternalSdk;

    public SdkSettings Settings => SdkSettings;

    public Balance.AchievementSettings AchievementSettings => Achievements;

    public static Balance.AchievementSettings AchievementSetting => Instance.AchievementSettings;

    /// <summary>
    /// The running SDK; selected at start, or at the first use before it.
    /// </summary>
    private ISdk Sdk
    {
        get
        {
            if (InternalSdk == null)
            {
                SelectSdk();
            }
            return InternalSdk;
        }
    }

    #region Static

    public static void StatSet(Stat stat, int value) => Instance.SetStat(stat, value);

    /// <summary>
    /// Adds one to the stat's current value.
    /// </summary>
    public static void StatIncrease(Stat stat) => Instance.SetStat(stat, Instance.StatGet(stat) + 1);

    #endregion

    #region Unity Callbacks

    private void Start()
    {
        if (InternalSdk == null)
        {
            SelectSdk();
        }
    }

    private void Update()
    {
        InternalSdk?.Update();
    }

    private void OnDestroy()
    {
        InternalSdk?.Destroy();
    }

    private void OnApplicationQuit()
    {
        InternalSdk?.Quit();
    }

    #endregion

    /// <summary>
    /// A stat the SDK does not keep reads as 0.
    /// </summary>
    public int StatGet(Stat stat)
    {
        return Sdk is ISdkStats stats && stat != null ? stats.StatGet(stat) : 0;
    }

    private void SetStat(Stat stat, int value)
    {
        // An unset stat field means the stat is not tracked.
        if (stat == null || !(Sdk is ISdkStats stats))
        {
            return;
        }

        stats.StatSet(stat, value);
        CheckAchievements();
        stats.StatsStore();
    }

    /// <summary>
    /// Sets every achievement not yet got whose condition is completed.
    /// </summary>
    private void CheckAchievements()
    {
        if (Achievements == null || Achievements.Achievements == null || !(Sdk is ISdkAchievements achievements))
        {
            return;
        }

        foreach (var achievement in Achievements.Achievements)
        {
            if (achievement == null || achievement.Condition == null || achievements.AchievementGet(achievement))
            {
                continue;
            }

            if (achievement.Condition.IsCompleted(this))
            {
                Log.i($"Achievement {achievement.name} completed");
                achievements.AchievementSet(achievement);
            }
        }
    }

    private void SelectSdk()
    {
        var creator = SdkSettings != null ? SdkSettings.Creator : null;
        InternalSdk = creator?.Create();
        // Assigned before Init, because an SDK may give its initial answer inside Init.
        if (InternalSdk != null && InternalSdk.Init(this, OnInitialAnswer))
        {
            Log.i($"Sdk {creator.Description} is running");
            return;
        }

        Log.e($"Sdk {creator?.Description} failed to start, local stats are used");
        InternalSdk = new EmptySdk();
        InternalSdk.Init(this, OnInitialAnswer);
    }

    /// <summary>
    /// The stats have arrived from the platform; achievements already earned by them are set.
    /// </summary>
    private void OnInitialAnswer()
    {
        CheckAchievements();
    }
}
