using System.Collections;

namespace Actions.Tutorial.Time
{
    public class PauseToggle : TutorialAction
    {
        // поставлена ли пауза
        public bool IsPause;
        
        /// <summary>
        /// The input context goes to both Pause and Play, so input is adjusted together with
        /// pausing and resuming.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // если накладываем паузу
            if (IsPause)
            {
                // ставим на паузу
                context.Time.Pause(context.Input);
            }
            // иначе убираем с паузы
            else
            {
                context.Time.Play(context.Input);
            }

            yield break;
        }
    }
}
