/*
 * Registers the game scene's entities and services, each under its own type and every interface it
 * implements. Most use AsCached, one instance per binding, while PlayerEntity and
 * AbilityRegisterHandler use AsSingle.
 */
using UnityEngine;
using Zenject;
using Gameplay;

public class GameEntitiesInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        // interfaces and entities
        Container.BindInterfacesAndSelfTo<DraggingStorage>().AsCached();
        Container.BindInterfacesAndSelfTo<TalentInjectUI>().AsCached();
        Container.BindInterfacesAndSelfTo<CameraEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<CursorEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<InjectedCreatingPrefabsFactory>().AsCached();
        Container.BindInterfacesAndSelfTo<PlayerFactory>().AsCached();
        Container.BindInterfacesAndSelfTo<PlayerEntity>().AsSingle();
        Container.BindInterfacesAndSelfTo<PlayerWalletEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<WorldEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<SpiderEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<TurretEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<FoeEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<TalentInjector>().AsCached();
        // AbilityRegisterHandler is also copied into every direct subcontainer.
        Container.BindInterfacesAndSelfTo<AbilityRegisterHandler>().AsSingle().CopyIntoDirectSubContainers();
        Container.BindInterfacesAndSelfTo<ScrapProvider>().AsCached();
        // NonLazy makes the container build TutorialGame at startup even when nothing injects it.
        Container.BindInterfacesAndSelfTo<TutorialGame>().AsCached().NonLazy();
        Container.BindInterfacesAndSelfTo<BossEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<WeatherEntity>().AsCached();
        Container.BindInterfacesAndSelfTo<DungeonEntranceBlockerEntity>().AsCached();
    }
}
