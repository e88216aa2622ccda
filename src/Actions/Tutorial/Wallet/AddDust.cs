using System.Collections;

namespace Actions.Tutorial.Wallet
{
    public class AddDust : TutorialAction
    {
        // значение для добавления или вычитания
        public int Value;
        
        /// <summary>
        /// A negative Value subtracts; the step finishes in the same frame.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // добавляем или вычитаем указанное количество кристаллов
            context.Profile.AdjustDust(Value);
            yield break;
        }
    }
}
