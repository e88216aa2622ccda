// Stand-in for Unity Input System's InputDeviceDescription (UnityEngine.InputSystem.Layouts): only what src/ uses.
namespace UnityEngine.InputSystem.Layouts
{
    public struct InputDeviceDescription
    {
        private string m_Manufacturer;

        // Never null, so callers can test it with Contains.
        public string manufacturer
        {
            get => m_Manufacturer ?? "";
            set => m_Manufacturer = value;
        }
    }
}
