/*
 * Exposes the ability description assets assigned in the inspector as injectable instances, one
 * binding per field. The two DashDownDescription assets share a type and are told apart by
 * identifiers.
 */
using UnityEngine;
using Zenject;

public class GameSceneInstaller : MonoInstaller
{
    [SerializeField] private RocketDescription Rocket;
    [SerializeField] private DashDownDescription DashDown;
    [SerializeField] private DashDownDescription DashUp;
    [SerializeField] private EnergyConnectionDescription EnergyConnection;
    [SerializeField] private ExplosiveMiningAbilityDescription ExplosiveMining;
    [SerializeField] private ShockWaveAbilityDescription ShockWave;
    [SerializeField] private SeismicGeneratorShopAbilityDescription SeismicGenerator;
    [SerializeField] private DungeonScannerAbilityDescription Scanner;
    [SerializeField] private TeslaCoilAbilityDescription TeslaCoil;

    public override void InstallBindings()
    {
        Container.Bind<RocketDescription>().FromInstance(Rocket);
        // The DashUp field answers "Up" and DashDown answers "Down". Consumers must request one of
        // these ids, because a DashDownDescription request without an id matches neither binding.
        Container.Bind<DashDownDescription>().WithId("Up").FromInstance(DashUp);
        Container.Bind<DashDownDescription>().WithId("Down").FromInstance(DashDown);
        Container.Bind<EnergyConnectionDescription>().FromInstance(EnergyConnection);
        Container.Bind<ExplosiveMiningAbilityDescription>().FromInstance(ExplosiveMining);
        Container.Bind<ShockWaveAbilityDescription>().FromInstance(ShockWave);
        Container.Bind<SeismicGeneratorShopAbilityDescription>().FromInstance(SeismicGenerator);
        Container.Bind<DungeonScannerAbilityDescription>().FromInstance(Scanner);
        // Unlike the others, the Tesla coil description is also reachable through each interface
        // it implements.
        Container.BindInterfacesAndSelfTo<TeslaCoilAbilityDescription>().FromInstance(TeslaCoil);
    }
}
