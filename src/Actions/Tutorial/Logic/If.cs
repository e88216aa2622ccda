/*
 * Tutorial step that runs Action only when Condition holds. A null Condition counts as met, and a
 * null Action makes the step end with no effect.
 */
using System.Collections;

namespace Actions.Tutorial.Logic
{
    public class If : TutorialAction
    {
        // условие
        public ITutorialCondition Condition;
        // действие, выполняемое, если условие выполняется
        public TutorialAction Action;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // если условие выполняется
            if (Condition == null || Condition.IsMet(context))
            {
                // передаем выполнение действию
                if (Action != null)
                {
                    // Yielding the child's enumerator hands control to Action until it finishes,
                    // so If lasts as long as its action.
                    yield return Action.Handle(context);
                }
            }
        }
    }
}
