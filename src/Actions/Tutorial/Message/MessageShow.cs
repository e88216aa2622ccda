using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Message
{
    public class MessageShow : TutorialAction
    {
        // данные для сообщения
        public TutorialMessageData Message;
        // использовать ли данные из ассета?
        public bool UseAsset = true;
        // ассет с данными о сообщении
        public TutorialMessageAsset Asset;
        
        /// <summary>
        /// When UseAsset is true, Asset must be set and Message is ignored. When it is false, Asset
        /// is never read. A prefab on the asset selects the custom window; otherwise the standard
        /// window is built from the asset.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // если необходимо использовать данные из ассета
            if (UseAsset)
            {
                // если в ассете указан кастомный префаб для окна
                if (Asset.Prefab)
                {
                    // загружаем кастомное окно
                    context.Tutorial.CreateCustom(Asset);
                }
                // иначе, если префаб не указан
                else
                {
                    // загружаем стандартное окно
                    context.Tutorial.Create(Asset);
                }
            }
            // иначе, если данные не из ассета
            else
            {
                // просто показываем стандартное окно с переданными в него параметрами
                context.Tutorial.Create(Message);
            }

            yield break;
        }
    }
}
