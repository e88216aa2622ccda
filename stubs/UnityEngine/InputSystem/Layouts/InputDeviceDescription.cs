// Stand-in for Unity Input System's InputDeviceDescription (UnityEngine.InputSystem.Layouts): only what src/ uses.
namespace UnityEngine.InputSystem.Layouts
{
    public struct InputDeviceDescription
    {
        // Null when the device reports no maker, as in Unity.
        public string manufacturer { get; set; }
    }
}
