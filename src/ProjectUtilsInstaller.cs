/*
 * Supplies project-wide services: time settings from the settings container, a single TimeEntity,
 * session initialisation, scene loading, and the player input handler.
 */
using UnityEngine;
using Zenject;

public class ProjectUtilsInstaller : MonoInstaller
{
    [SerializeField]
    private SettingsContainer Settings;

    public override void InstallBindings()
    {
        // TimeSettings, and below it the session register handler, are copied into each direct
        // subcontainer.
        Container.Bind<TimeSettings>().FromScriptableObject(Settings.TimeSettings).AsCached().CopyIntoDirectSubContainers();
        Container.BindInterfacesAndSelfTo<TimeEntity>().AsSingle();
        Container.Bind<SessionEntitiesInitable>().AsSingle();
        Container.Bind<LoadSceneEntity>().AsSingle();
        Container.BindInterfacesAndSelfTo<SessionEntitiesRegisterHandler>().AsSingle().CopyIntoDirectSubContainers();
        Container.BindInterfacesAndSelfTo<PlayerInputSystemHandler>().AsSingle();
    }
}
