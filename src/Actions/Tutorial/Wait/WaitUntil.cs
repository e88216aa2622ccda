using System.Collections;

namespace Actions.Tutorial.Wait
{
    public class WaitUntil : TutorialAction
    {
        // условие, при достижении которого должно прекратиться ожидание
        public ITutorialCondition Until;
        // действие, которое нужно осуществлять, пока не будет завершено ожидание (необязательный параметр)
        public TutorialAction WaitAction;
        
        /// <summary>
        /// The condition is checked first, so if it is already met, WaitAction never runs.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // проверяем, выполнено ли условие
            while (!Until.IsMet(context))
            {
                // если есть действие ожидания, вызываем его
                if (WaitAction != null)
                {
                    yield return WaitAction.Handle(context);
                }
                
                // Waits a frame on each pass, so the loop cannot spin within one frame when
                // WaitAction finishes instantly.
                yield return null;
            }
        }
    }
}
