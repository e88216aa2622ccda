using System.Collections;
using System.Collections.Generic;

namespace Actions.Tutorial.Input
{
    public class LockInputByName : TutorialAction
    {
        // имя интпута для блокировки
        public string InputName;
        
        /// <summary>
        /// Affects only the named input; every other input keeps its current state.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // отключаем инпут по его имени
            context.Input.LockByName(InputName);
            yield break;
        }
    }
}
