using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Menu
{
    public class PlayButtonLockToggle : TutorialAction
    {
        // заблокирована ли кнопка запуска?
        public bool IsLocked;
        
        /// <summary>
        /// Uses the first LoadSceneButton found. If there is none, nothing changes and the step
        /// still completes.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // ищем кнопку запуска
            var button = Object.FindObjectOfType<LoadSceneButton>();
            // если кнопка запуска существует
            if (button)
            {
                // ставим заблокирована ли кнопка
                button.IsActive = !IsLocked;
            }

            yield break;
        }
    }
}
