// Stand-in for UnityEngine.UI's Slider (UnityEngine.UI): only what src/ uses.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get; set; } = 0f;

        public float maxValue { get; set; } = 1f;

        // Setting clamps to [minValue, maxValue] and notifies only on a change.
        public float value
        {
            get => current;
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (current == clamped)
                {
                    return;
                }
                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public void SetValueWithoutNotify(float input)
        {
            current = Mathf.Clamp(input, minValue, maxValue);
        }
    }
}
