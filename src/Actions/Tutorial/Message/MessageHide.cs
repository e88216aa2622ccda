using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Message
{
    public class MessageHide : TutorialAction
    {
        // ассет, по которому нужно определить, какое окно обучения нужно скрыть
        public TutorialMessageAsset Asset;
        
        /// <summary>
        /// Identifies the window by the same asset MessageShow used to create it.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // просим систему обучения скрыть окно с данным ассетом
            context.Tutorial.Hide(Asset);
            yield break;
        }
    }
}
