// Stand-in for Unity Input System's InputActionReference (Unity.InputSystem): only what src/ uses.
// A reference read from data names its action in m_Action as "Map/Action" (where Unity keeps the asset and the
// action id); it is looked up, when first read, in the input action assets the game has built.
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        [SerializeField] private string m_Action;

        private InputAction m_Resolved;

        public InputAction action
        {
            get
            {
                if (m_Resolved == null && !string.IsNullOrEmpty(m_Action))
                {
                    m_Resolved = Engine.FindLive(typeof(InputActionAsset), false).Cast<InputActionAsset>()
                        .Select(asset => asset.FindAction(m_Action)).FirstOrDefault(found => found != null);
                }
                return m_Resolved;
            }
            private set => m_Resolved = value;
        }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action?.ToString() ?? "";
            return reference;
        }
    }
}
