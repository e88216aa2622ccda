using System.Collections;

namespace Actions.Tutorial.Logic
{
    public class ForceComplete : TutorialAction
    {
        // ассет для пропуска
        public TutorialAsset Asset;
        
        /// <summary>
        /// Records Asset in the profile as finished; completes in the same frame.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // заполняем завершение статуса у ассета
            context.Profile.SaveTutorial(Asset);
            yield break;
        }
    }
}
