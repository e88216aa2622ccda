/*
 * Sets up profiles: a factory that builds a ProfileEntity from a string and an int, the file
 * settings asset, one Saver reachable only through its interfaces, and a cached container.
 */
using Balance;
using Saves;
using UnityEngine;
using Zenject;

public class ProfileInstaller : MonoInstaller<ProfileInstaller>
{
    [SerializeField]
    private FileSettings Settings;

    public override void InstallBindings()
    {
        Container.BindFactory<string, int, ProfileEntity, ProfileEntity.Factory>();

        Container.BindInterfacesAndSelfTo<FileSettings>().FromInstance(Settings);
        Container.BindInterfacesTo<Saver>().AsSingle();
        Container.Bind<ProfileEntityContainer>().AsCached();
    }
}
