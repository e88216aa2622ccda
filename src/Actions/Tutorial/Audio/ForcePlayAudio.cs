/*
 * Tutorial step that plays Sound through AdvancedAudioManager with a default context and a true
 * third argument, then ends at once.
 */
using System.Collections;

namespace Actions.Tutorial.Audio
{
    public class ForcePlayAudio : TutorialAction
    {
        // аудиоклип для воспроизведения
        public AudioClipContext Sound;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            AdvancedAudioManager.Play(Sound, default, true);
            yield break;
        }
    }
}
