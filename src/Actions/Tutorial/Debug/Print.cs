using System.Collections;

namespace Actions.Tutorial.Debug
{
    public class Print : TutorialAction
    {
        // текст для вывода в консоль
        public string Text;
        
        /// <summary>
        /// Completes in the same frame, so it never delays the next step.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // выводим переданный параметр в консоль
            Log.w(Text);
            yield break;
        }
    }
}
