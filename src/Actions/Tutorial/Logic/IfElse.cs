using System.Collections;

namespace Actions.Tutorial.Logic
{
    public class IfElse : TutorialAction
    {
        // условие
        public ITutorialCondition Condition;
        // действие, выполняемое, если условие выполняется
        public TutorialAction IfAction;
        // действие, выполняемое, если условие не выполняется
        public TutorialAction ElseAction;
        
        /// <summary>
        /// A null Condition counts as met, so only IfAction runs and ElseAction is never reached.
        /// Either branch may be null, in which case it finishes immediately.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // если условие выполняется
            if (Condition == null || Condition.IsMet(context))
            {
                // передаем выполнение действию
                if (IfAction != null)
                {
                    yield return IfAction.Handle(context);
                }
            }
            // иначе, если условие не выполняется
            else
            {
                // передаем выполнение действию
                if (ElseAction != null)
                {
                    yield return ElseAction.Handle(context);
                }
            }
        }
    }
}
