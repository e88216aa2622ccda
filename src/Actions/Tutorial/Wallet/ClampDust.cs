using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Wallet
{
    public class ClampDust : TutorialAction
    {
        // минимальное значение
        public int MinValue;
        // максимальное значение
        public int MaxValue;
        
        /// <summary>
        /// Applies only the difference: 150 dust with range 0..100 adjusts by -50, and a value
        /// already in range adjusts by 0.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            // высчитываем диапазон, в рамках которого находится количество кристаллов
            var clampedValue = Mathf.Clamp(context.Profile.DustQuantity, MinValue, MaxValue);
            
            // изменяем количество кристаллов
            context.Profile.AdjustDust(clampedValue - context.Profile.DustQuantity);
            yield break;
        }
    }
}
