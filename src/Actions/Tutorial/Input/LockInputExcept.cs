/*
 * Tutorial step that locks every input except those named in KeyNames, through
 * context.Input.LockAllExcept, and ends without yielding a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Actions.Tutorial.Input
{
    [Obsolete]
    public class LockInputExcept : TutorialAction
    {
        public List<string> KeyNames;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // отключаем все интпуты, кроме указанных в списке KeyNames
            context.Input.LockAllExcept(KeyNames);
            yield break;
        }
    }
}
