/*
 * Splits one SettingsContainer asset into separate injectable descriptions, so consumers ask for
 * the piece they use rather than the whole container. Player sub-descriptions come from
 * PlayerDescription's fields, and each entry in its abilities list is bound under its runtime
 * type.
 */
using UnityEngine;
using Zenject;

public class SettingsInstaller : MonoInstaller
{
    [SerializeField]
    private SettingsContainer Settings;

    public override void InstallBindings()
    {
        Container.Bind<SettingsContainer>().FromInstance(Settings);

        // These lines read nested fields while installing, so PlayerDescription must be assigned
        // in the container. Four later bindings and the abilities loop dereference it here.
        Container.Bind<PlayerDescription>().FromInstance(Settings.PlayerDescription);
        Container.Bind<DrillDescription>().FromInstance(Settings.PlayerDescription.DrillDescription);
        Container.Bind<UnitDragDescription>().FromInstance(Settings.PlayerDescription.DragDescription);
        Container.Bind<ResourceHooverDescription>().FromInstance(Settings.PlayerDescription.ResourceHoover);
        Container.Bind<PlayerWalletDescription>().FromInstance(Settings.PlayerDescription.WalletDescription);
        Container.Bind<EnemyWaveSettings>().FromInstance(Settings.EnemyWaveSettings);
        // Unlike its neighbours, WorldDescription is also reachable through its interfaces.
        Container.BindInterfacesAndSelfTo<WorldDescription>().FromInstance(Settings.World);
        Container.Bind<TalentTreeDescription>().FromInstance(Settings.TalentTreeDescription);
        Container.Bind<SpiderDescription>().FromInstance(Settings.SpiderDescription);
        Container.Bind<TurretSettings>().FromInstance(Settings.TurretSettings);
        Container.Bind<CursorSettings>().FromInstance(Settings.CursorSettings);
        Container.Bind<BossDescription>().FromInstance(Settings.Boss);
        Container.Bind<ReplicatorAbilityDescription>().FromInstance(Settings.ReplicatorAbilityDescription);
        Container.Bind<ResourceSettings>().FromInstance(Settings.ResourceSettings);
        Container.Bind<WeatherSetting>().FromInstance(Settings.WeatherSetting);
        Container.Bind<DungeonEntranceBlockerSetting>().FromInstance(Settings.DungeonEntranceBlockerSetting);

        // GetType binds each ability under its concrete class and interfaces, not the list's
        // element type. Two entries of one class give that class two bindings.
        foreach (var ability in Settings.PlayerDescription.AbilitiesDescriptions)
            Container.BindInterfacesAndSelfTo(ability.GetType()).FromInstance(ability);
    }
}
