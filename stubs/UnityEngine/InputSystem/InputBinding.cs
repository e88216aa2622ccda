// Stand-in for Unity Input System's InputBinding (Unity.InputSystem): only what src/ uses.
// A composite binding ("2DVector") is followed in its action's binding list by its parts
// (isPartOfComposite, name "up"/"down"/"left"/"right").
using System;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions
        {
            DontIncludeInteractions = 4
        }

        public string name { get; set; }

        // Authored path, e.g. "<Keyboard>/space", "<Gamepad>/leftStick" or "2DVector" for a composite.
        public string path { get; set; }

        // Set by ApplyBindingOverride / interactive rebinding; null when there is no override.
        public string overridePath { get; set; }

        public string effectivePath => overridePath ?? path;

        public string groups { get; set; }

        // Name of the action the binding belongs to.
        public string action { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        public override string ToString() => $"{action}:{effectivePath}";
    }
}
