// Stand-in for TextMesh Pro's TMP_InputField (Unity.TextMeshPro): only what src/ uses.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    // Typing is done by setting text, which raises onValueChanged when it changes.
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string value = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => value;
            set
            {
                var next = value ?? string.Empty;
                if (this.value == next)
                {
                    return;
                }
                this.value = next;
                onValueChanged.Invoke(next);
            }
        }

        // There is no keyboard focus in the stand-in.
        public void ActivateInputField()
        {
        }

        public void DeactivateInputField()
        {
        }
    }
}
