/*
 * Binds the audio, tutorial and font settings assigned on this component, each as an instance
 * under its concrete type only.
 */
using UnityEngine;
using Zenject;

public class ProjectSettingsInstaller : MonoInstaller
{
    public GameAudioSettings AudioSettings;
    public TutorialSettings TutorialSettings;
    public FontSettings FontSettings;

    public override void InstallBindings()
    {
        Container.Bind<GameAudioSettings>().FromInstance(AudioSettings);
        Container.Bind<TutorialSettings>().FromInstance(TutorialSettings);
        Container.Bind<FontSettings>().FromInstance(FontSettings);
    }
}
