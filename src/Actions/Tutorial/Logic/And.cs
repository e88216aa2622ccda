/*
 * Tutorial step that runs Actions in list order, yielding each child's enumerator so the next one
 * starts after it; a null entry yields null.
 */
using System.Collections;
using System.Collections.Generic;

namespace Actions.Tutorial.Logic
{
    public class And : TutorialAction
    {
        public List<TutorialAction> Actions;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            for (var i = 0; i < Actions.Count; ++i)
            {
                yield return Actions[i]?.Handle(context);
            }
        }
    }
}
