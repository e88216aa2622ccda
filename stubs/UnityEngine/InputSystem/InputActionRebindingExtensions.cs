// Stand-in for Unity Input System's InputActionRebindingExtensions (Unity.InputSystem): only what src/ and
// a generated input class use. Overrides are kept on the bindings (overridePath); the JSON of
// SaveBindingOverridesAsJson is {"bindings":[{"action":"Map/Action","index":0,"path":"<Keyboard>/e"}]}.
// An interactive rebinding listens to the device stand-in: the next control pressed (not excluded, of the
// expected layout) becomes the override path "<Layout>/control", a canceling-through control cancels it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        private static readonly InputDevice[] s_Prototypes = { new Keyboard(), new Mouse(), new Gamepad() };

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) =>
            action.SetOverridePath(bindingIndex, path);

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) =>
            action.SetOverridePath(bindingIndex, null);

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (InputAction action in actions)
            {
                for (int i = 0; i < action.bindings.Count; i++)
                {
                    action.SetOverridePath(i, null);
                }
            }
        }

        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var list = new JArray();
            foreach (InputAction action in actions)
            {
                ReadOnlyArray<InputBinding> bindings = action.bindings;
                for (int i = 0; i < bindings.Count; i++)
                {
                    if (bindings[i].overridePath != null)
                    {
                        // Each entry names a binding by its index in the action, while Unity's
                        // saved overrides name it by binding id and also carry interactions and
                        // processors, so the two JSON formats differ.
                        list.Add(new JObject
                        {
                            ["action"] = action.ToString(),
                            ["index"] = i,
                            ["path"] = bindings[i].overridePath
                        });
                    }
                }
            }
            return new JObject { ["bindings"] = list }.ToString(Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json,
            bool removeExisting = true)
        {
            if (removeExisting)
            {
                actions.RemoveAllBindingOverrides();
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            foreach (JObject entry in (JObject.Parse(json)["bindings"] as JArray ?? new JArray()).Cast<JObject>())
            {
                string actionName = (string)entry["action"];
                // An entry without "index", as in Unity-saved JSON, applies to binding 0.
                int index = (int?)entry["index"] ?? 0;
                InputAction action = actions.FirstOrDefault(a =>
                    string.Equals(a.ToString(), actionName, StringComparison.OrdinalIgnoreCase));
                if (action != null && index < action.bindings.Count)
                {
                    action.SetOverridePath(index, (string)entry["path"]);
                }
            }
        }

        // Display text of the binding's effective path, e.g. "Space", "W", "Left Button"; a composite gives
        // its parts joined with "/" ("W/S/A/D").
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex,
            InputBinding.DisplayStringOptions options = default)
        {
            // options is ignored here, and composite parts are joined in binding-list order, so
            // up/down/left/right gives "W/S/A/D", whereas Unity formats a 2D vector composite by
            // its own pattern.
            ReadOnlyArray<InputBinding> bindings = action.bindings;
            InputBinding binding = bindings[bindingIndex];
            if (!binding.isComposite)
            {
                return DisplayString(binding.effectivePath);
            }
            var parts = new List<string>();
            for (int i = bindingIndex + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
            {
                parts.Add(DisplayString(bindings[i].effectivePath));
            }
            return string.Join("/", parts);
        }

        // deviceLayoutName and controlPath split the effective path: "<Keyboard>/space" gives "Keyboard" and
        // "space" (both null for a composite).
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex,
            out string deviceLayoutName, out string controlPath, InputBinding.DisplayStringOptions options = default)
        {
            deviceLayoutName = null;
            controlPath = null;
            string path = action.bindings[bindingIndex].effectivePath ?? "";
            int close = path.IndexOf('>');
            if (path.StartsWith("<") && close > 0)
            {
                deviceLayoutName = path.Substring(1, close - 1);
                controlPath = path.Substring(close + 1).TrimStart('/');
            }
            return action.GetBindingDisplayString(bindingIndex, options);
        }

        /// <summary>
        /// This stub sets no defaults on the operation, while Unity's PerformInteractiveRebinding
        /// already applies the action's expected control type and other default settings.
        /// </summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex) =>
            new RebindingOperation(action, bindingIndex);

        private static string DisplayString(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            InputControl control = InputSystem.Resolve(path).FirstOrDefault();
            int close = path.IndexOf('>');
            if (control == null && path.StartsWith("<") && close > 0)
            {
                string layout = path.Substring(1, close - 1);
                control = s_Prototypes.FirstOrDefault(d => d.IsBasedOn(layout))?.FindChild(path.Substring(close + 1));
            }
            return control?.fullDisplayName ?? path.Substring(path.LastIndexOf('/') + 1);
        }

        public sealed class RebindingOperation : IDisposable
        {
            private readonly InputAction m_Action;
            private readonly int m_BindingIndex;
            private readonly List<string> m_Excluded = new List<string>();
            private readonly List<string> m_CancelingThrough = new List<string>();
            private string m_ExpectedControlType;
            private Action<RebindingOperation> m_OnComplete;
            private Action<RebindingOperation> m_OnCancel;
            private bool m_Started;
            private bool m_Finished;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_BindingIndex = bindingIndex;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                m_Excluded.Add(path);
                return this;
            }

            // Layout the control must be or be based on ("axis" takes keys and buttons, not sticks).
            public RebindingOperation WithExpectedControlType(string layoutName)
            {
                m_ExpectedControlType = layoutName;
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                m_CancelingThrough.Add(binding);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                m_OnCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (m_Started)
                {
                    return this;
                }
                if (m_Action.enabled)
                {
                    throw new InvalidOperationException($"Cannot rebind action '{m_Action}' while it is enabled");
                }
                m_Started = true;
                InputSystem.s_Rebindings.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!m_Started || m_Finished)
                {
                    return;
                }
                Finish(m_OnCancel);
            }

            // Stops listening without calling back.
            public void Dispose()
            {
                m_Finished = true;
                InputSystem.s_Rebindings.Remove(this);
            }

            internal void OnActuated(InputControl control)
            {
                if (m_Finished)
                {
                    return;
                }
                if (m_CancelingThrough.Any(p => Matches(p, control)))
                {
                    Cancel();
                    return;
                }
                if (m_Excluded.Any(p => Matches(p, control))
                    || (m_ExpectedControlType != null && !control.IsBasedOn(m_ExpectedControlType)))
                {
                    return;
                }
                m_Action.SetOverridePath(m_BindingIndex, $"<{control.device.layout}>/{control.relativePath}");
                Finish(m_OnComplete);
            }

            private void Finish(Action<RebindingOperation> callback)
            {
                m_Finished = true;
                InputSystem.s_Rebindings.Remove(this);
                try
                {
                    callback?.Invoke(this);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, null);
                }
            }

            private static bool Matches(string path, InputControl control) =>
                InputSystem.Resolve(path).Any(c => c.IsSelfOrAncestorOf(control));
        }
    }
}
