using System.Collections;

namespace Actions.Tutorial.Time
{
    public class FreezeTime : TutorialAction
    {
        // остановлено ли игровое время
        public bool IsFreezed;
        
        /// <summary>
        /// False releases the freeze, so the same action both sets and clears it.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // управляем остановкой времени в фабрике времени
            context.Time.Freeze(IsFreezed);
            yield break;
        }
    }
}
