/*
 * Gives the menu scene the injecting prefab factory, the navigation input handler and the gamepad
 * selectable group controller, each cached and also bound to its interfaces.
 */
using UnityEngine;
using Zenject;

public class MenuSceneInstaller : MonoInstaller<MenuSceneInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<InjectedCreatingPrefabsFactory>().AsCached();
        Container.BindInterfacesAndSelfTo<NavigationInputSystemHandler>().AsCached();
        Container.BindInterfacesAndSelfTo<GamepadSelectableGroupController>().AsCached();
    }
}
