/*
 * Binds the camera descriptions, navigation handlers and gizmo renderer that player control needs.
 */
using UnityEngine;
using Zenject;
using Gameplay;

public class PlayerControlInstaller : MonoInstaller
{
    [SerializeField]
    private GizmosRender Gizmos; 
    [SerializeField]
    private PlayerCameraDescription StartDescription;  
    [SerializeField]
    private SpiderCameraDescription SpiderDescription;

    public override void InstallBindings()
    {
        // Bind scriptable objects
        Container.BindInterfacesAndSelfTo<PlayerCameraDescription>().FromNewScriptableObject(StartDescription).AsCached();
        Container.BindInterfacesAndSelfTo<SpiderCameraDescription>().FromNewScriptableObject(SpiderDescription).AsCached();
        // Bind handlers and controls
        Container.BindInterfacesAndSelfTo<NavigationInputSystemHandler>().AsCached();
        Container.BindInterfacesAndSelfTo<GamepadSelectableGroupController>().AsCached();
        // Uses the scene reference as is, bound only to its concrete type.
        Container.Bind<GizmosRender>().FromInstance(Gizmos);
    }
}
