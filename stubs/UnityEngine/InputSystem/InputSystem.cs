// Stand-in for Unity Input System's InputSystem (Unity.InputSystem): only what src/ uses, plus the device
// stand-in on which a caller presses controls:
//   InputSystem.Press("<Keyboard>/space"); InputSystem.Release("<Mouse>/leftButton");
//   InputSystem.SetValue("<Gamepad>/leftStick", new Vector2(0, 1)); InputSystem.SetValue("<Mouse>/position", v);
//   var pad = InputSystem.AddDevice<Gamepad>("Xbox Controller", "Microsoft"); InputSystem.RemoveDevice(pad);
// A path is "<Layout>/control[/child]" (layouts Keyboard, Mouse, Pointer, Gamepad; names ignore case) or an
// absolute control path "/Gamepad1/buttonSouth"; with several matching devices the one used last is written.
// A write updates the control, makes its device current, runs every enabled action whose effective bindings
// find the control (started/performed/canceled), then feeds a running interactive rebinding.
// Keyboard and Mouse exist from the start; no gamepad until one is added.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> s_Rebindings =
            new List<InputActionRebindingExtensions.RebindingOperation>();
        private static long s_UseCounter;
        private static int s_NextDeviceId = 1;

        static InputSystem()
        {
            AddStartDevices();
        }

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(s_Devices.ToArray());

        // ---- device stand-in ----

        public static void Press(string controlPath) => Write(controlPath, 1f);

        public static void Release(string controlPath) => Write(controlPath, 0f);

        public static void SetValue(string controlPath, float value) => Write(controlPath, value);

        public static void SetValue(string controlPath, Vector2 value) => Write(controlPath, value);

        // Plugs in a device (raises onDeviceChange Added) and makes it current. displayName defaults to the
        // layout ("Gamepad"); the game tells Xbox pads by "Xbox" in it and Sony pads by the manufacturer.
        public static TDevice AddDevice<TDevice>(string displayName = null, string manufacturer = null)
            where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (displayName != null)
            {
                device.displayName = displayName;
            }
            device.description = new InputDeviceDescription { manufacturer = manufacturer };
            string baseName = device.name;
            for (int n = 1; s_Devices.Any(d => d.name == device.name); n++)
            {
                device.name = baseName + n;
            }
            device.deviceId = s_NextDeviceId++;
            s_Devices.Add(device);
            device.m_LastUsed = ++s_UseCounter;
            device.MakeCurrent();
            RaiseDeviceChange(device, InputDeviceChange.Added);
            return device;
        }

        // Unplugs a device: actions it was driving are canceled, then onDeviceChange gets Removed and
        // Disconnected (as Unity reports an unplugged device).
        public static void RemoveDevice(InputDevice device)
        {
            if (device == null || !s_Devices.Remove(device))
            {
                return;
            }
            device.OnRemoved();
            foreach (InputAction action in s_EnabledActions.ToArray())
            {
                action.OnControlChanged(device);
            }
            RaiseDeviceChange(device, InputDeviceChange.Removed);
            RaiseDeviceChange(device, InputDeviceChange.Disconnected);
        }

        // ---- internals ----

        // Touching this runs the static constructor (the start devices).
        internal static void EnsureInitialized()
        {
        }

        // Called by Engine.Reset: back to a keyboard and a mouse, no enabled actions, no listeners.
        internal static void ResetState()
        {
            foreach (InputAction action in s_EnabledActions)
            {
                action.Forget();
            }
            s_EnabledActions.Clear();
            s_Rebindings.Clear();
            onDeviceChange = null;
            InputDevice[] old = s_Devices.ToArray();
            s_Devices.Clear();
            foreach (InputDevice device in old)
            {
                device.OnRemoved();
            }
            s_UseCounter = 0;
            s_NextDeviceId = 1;
            AddStartDevices();
        }

        internal static TDevice LastUsed<TDevice>() where TDevice : InputDevice =>
            s_Devices.OfType<TDevice>().OrderByDescending(d => d.m_LastUsed).FirstOrDefault();

        // Controls of the connected devices that a binding path finds.
        internal static IEnumerable<InputControl> Resolve(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                yield break;
            }
            string rest;
            Func<InputDevice, bool> deviceMatches;
            if (path[0] == '<')
            {
                int close = path.IndexOf('>');
                if (close < 0)
                {
                    yield break;
                }
                string layout = path.Substring(1, close - 1);
                rest = path.Substring(close + 1);
                deviceMatches = d => d.IsBasedOn(layout);
            }
            else if (path[0] == '/')
            {
                int slash = path.IndexOf('/', 1);
                string deviceName = slash < 0 ? path.Substring(1) : path.Substring(1, slash - 1);
                rest = slash < 0 ? "" : path.Substring(slash);
                deviceMatches = d => string.Equals(d.name, deviceName, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                yield break;
            }
            if (rest.Trim('/').Length == 0)
            {
                yield break;
            }
            foreach (InputDevice device in s_Devices.ToArray())
            {
                if (deviceMatches(device))
                {
                    InputControl control = device.FindChild(rest);
                    if (control != null)
                    {
                        yield return control;
                    }
                }
            }
        }

        private static void Write(string controlPath, object value)
        {
            EnsureInitialized();
            InputControl control = Resolve(controlPath).OrderByDescending(c => c.device.m_LastUsed).FirstOrDefault();
            if (control == null)
            {
                throw new ArgumentException($"No connected device has a control at '{controlPath}'.", nameof(controlPath));
            }
            control.WriteValue(value);
            InputDevice device = control.device;
            device.m_LastUsed = ++s_UseCounter;
            device.MakeCurrent();
            foreach (InputAction action in s_EnabledActions.ToArray())
            {
                action.OnControlChanged(control);
            }
            if (InputControl.Magnitude(control.ReadValueAsObject()) >= 0.2f)
            {
                foreach (InputActionRebindingExtensions.RebindingOperation operation in s_Rebindings.ToArray())
                {
                    operation.OnActuated(control);
                }
            }
        }

        private static void AddStartDevices()
        {
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
        }

        private static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            if (onDeviceChange == null)
            {
                return;
            }
            foreach (Action<InputDevice, InputDeviceChange> listener in onDeviceChange.GetInvocationList())
            {
                try
                {
                    listener(device, change);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, null);
                }
            }
        }
    }
}
