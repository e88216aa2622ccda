/*
 * Groups the game's balance assets in one asset, created from the Balance/SettingsContainer menu,
 * so code holding it reaches player, time, wave, world, turret, boss, resource, weather and other
 * settings through its fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Balance/SettingsContainer", order = 0)]
public class SettingsContainer : Balance.BalanceObject
{
    public PlayerDescription PlayerDescription;
    public TimeSettings TimeSettings;
    public EnemyWaveSettings EnemyWaveSettings;
    public WorldDescription World;
    public TalentTreeDescription TalentTreeDescription;
    public SpiderDescription SpiderDescription;
    public TurretSettings TurretSettings;
    public CursorSettings CursorSettings;
    public BossDescription Boss;
    public ReplicatorAbilityDescription ReplicatorAbilityDescription;
    public ResourceSettings ResourceSettings;
    public WeatherSetting WeatherSetting;
    public DungeonEntranceBlockerSetting DungeonEntranceBlockerSetting;
}
