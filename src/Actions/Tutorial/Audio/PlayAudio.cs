/*
 * Tutorial step that plays Sound through AdvancedAudioManager with only the clip given, leaving
 * the other arguments at their defaults.
 */
using System.Collections;

namespace Actions.Tutorial.Audio
{
    public class PlayAudio : TutorialAction
    {
        // аудиоклип для воспроизведения
        public AudioClipContext Sound;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // проигрываем звук
            AdvancedAudioManager.Play(Sound);
            yield break;
        }
    }
}
