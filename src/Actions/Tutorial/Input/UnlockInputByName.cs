using System.Collections;
using System.Collections.Generic;

namespace Actions.Tutorial.Input
{
    public class UnlockInputByName : TutorialAction
    {
        // имя инпута для разблокировки
        public string InputName;
        
        /// <summary>
        /// Affects only the named input; every other input keeps its current state.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // включаем инпут по его имени
            context.Input.UnlockByName(InputName);
            yield break;
        }
    }
}
