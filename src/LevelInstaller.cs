/*
 * Binds one shared LevelGenerator under its own type and every interface it implements.
 */
using UnityEngine;
using Zenject;

public class LevelInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<LevelGenerator>().AsSingle();
    }
}
