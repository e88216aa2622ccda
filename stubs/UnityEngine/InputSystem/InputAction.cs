// Stand-in for Unity Input System's InputAction (Unity.InputSystem): only what src/ uses, plus what a
// generated input class needs. Its value is worked out from the device stand-in's control state:
// for each binding (a composite as a whole) the value of the controls its effective path finds, and the
// binding with the largest magnitude wins. Phases: a Button is started and performed when pressed
// (magnitude >= 0.5) and canceled when released; a Value is started and performed when it leaves zero,
// performed again on each change, canceled back at zero; a PassThrough is performed on every change.
// Interactions and processors of the asset are not modelled.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        private readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        private InputActionPhase m_Phase = InputActionPhase.Disabled;
        private object m_LastValue;
        private InputControl m_ActiveControl;

        internal InputAction(string name, InputActionType type)
        {
            this.name = name;
            this.type = type;
        }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public string name { get; }

        public InputActionType type { get; }

        public InputActionMap actionMap { get; internal set; }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings.ToArray());

        public bool enabled => m_Phase != InputActionPhase.Disabled;

        public InputActionPhase phase => m_Phase;

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            // A control already held when the action is enabled does not start it (like Unity's buttons).
            m_Phase = InputActionPhase.Waiting;
            // Unity gives Value actions an initial state check, so one whose bound control is
            // already actuated starts and performs on the next update. Here the value is only
            // recorded, and no action of any type starts until its value changes after Enable.
            m_LastValue = ComputeValue(null, out m_ActiveControl, out _);
            InputSystem.s_EnabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            InputActionPhase was = m_Phase;
            m_Phase = InputActionPhase.Disabled;
            m_LastValue = null;
            InputSystem.s_EnabledActions.Remove(this);
            if (was == InputActionPhase.Started || was == InputActionPhase.Performed)
            {
                Raise(canceled, InputActionPhase.Canceled, m_ActiveControl, null);
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct =>
            enabled ? Convert<TValue>(ComputeValue(null, out _, out _)) : default;

        internal void AddBinding(InputBinding binding) => m_Bindings.Add(binding);

        internal void SetOverridePath(int bindingIndex, string path)
        {
            if (bindingIndex < 0 || bindingIndex >= m_Bindings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex),
                    $"Action '{this}' has {m_Bindings.Count} bindings, no binding #{bindingIndex}.");
            }
            InputBinding b = m_Bindings[bindingIndex];
            b.overridePath = path;
            m_Bindings[bindingIndex] = b;
        }

        // Silent disable for InputSystem.ResetState.
        internal void Forget()
        {
            m_Phase = InputActionPhase.Disabled;
            m_LastValue = null;
        }

        // Called by the device stand-in after a control (or a whole removed device) changed.
        internal void OnControlChanged(InputControl changed)
        {
            if (!enabled)
            {
                return;
            }
            object value = ComputeValue(changed, out InputControl best, out InputControl related);
            InputControl control = related ?? best ?? m_ActiveControl;
            object last = m_LastValue;
            m_LastValue = value;
            // A press elsewhere that leaves this action's value alone does not concern it.
            if (related == null && !(changed is InputDevice) && Same(value, last))
            {
                return;
            }
            if (best != null)
            {
                m_ActiveControl = best;
            }
            float magnitude = InputControl.Magnitude(value);
            switch (type)
            {
                case InputActionType.Button:
                {
                    // One threshold serves both ways, so a button is released as soon as its
                    // magnitude falls below 0.5. Unity releases only below the press point times
                    // InputSettings.buttonReleaseThreshold, which is 0.75 by default, giving
                    // 0.375.
                    bool pressed = magnitude >= ButtonControl.PressPoint;
                    bool wasPressed = InputControl.Magnitude(last) >= ButtonControl.PressPoint;
                    if (m_Phase == InputActionPhase.Waiting && pressed && !wasPressed)
                    {
                        StartAndPerform(control, value);
                    }
                    else if (m_Phase == InputActionPhase.Performed && !pressed)
                    {
                        m_Phase = InputActionPhase.Waiting;
                        Raise(canceled, InputActionPhase.Canceled, control, null);
                    }
                    break;
                }
                case InputActionType.Value:
                    if (m_Phase == InputActionPhase.Waiting && magnitude > 0f)
                    {
                        StartAndPerform(control, value);
                    }
                    else if (m_Phase == InputActionPhase.Performed && magnitude > 0f && !Same(value, last))
                    {
                        Raise(performed, InputActionPhase.Performed, control, value);
                    }
                    else if (m_Phase == InputActionPhase.Performed && magnitude <= 0f)
                    {
                        m_Phase = InputActionPhase.Waiting;
                        Raise(canceled, InputActionPhase.Canceled, control, null);
                    }
                    break;
                // Like a Value action, a PassThrough here reports the largest-magnitude value over
                // all bindings. Unity does no disambiguation for PassThrough and performs with the
                // value of whichever bound control changed.
                case InputActionType.PassThrough:
                    if (!Same(value, last))
                    {
                        m_Phase = InputActionPhase.Performed;
                        Raise(performed, InputActionPhase.Performed, control, value);
                    }
                    break;
            }
        }

        private void StartAndPerform(InputControl control, object value)
        {
            m_Phase = InputActionPhase.Started;
            Raise(started, InputActionPhase.Started, control, value);
            // A started callback may have disabled the action.
            if (m_Phase != InputActionPhase.Started)
            {
                return;
            }
            m_Phase = InputActionPhase.Performed;
            Raise(performed, InputActionPhase.Performed, control, value);
        }

        private void Raise(Action<CallbackContext> callbacks, InputActionPhase phase, InputControl control, object value)
        {
            if (callbacks == null)
            {
                return;
            }
            var context = new CallbackContext(this, control, phase, value);
            // Like Unity, an exception in one callback is logged and the others still run.
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, null);
                }
            }
        }

        private static bool Same(object a, object b) =>
            InputControl.Magnitude(a) <= 0f && InputControl.Magnitude(b) <= 0f || Equals(a, b);

        // Current value (float or Vector2), null when nothing bound is actuated.
        // best: control that gives the value; related: bound control that is, contains or is inside `changed`.
        private object ComputeValue(InputControl changed, out InputControl best, out InputControl related)
        {
            best = null;
            related = null;
            object bestValue = null;
            float bestMagnitude = 0f;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                InputBinding binding = m_Bindings[i];
                if (binding.isPartOfComposite)
                {
                    continue;
                }
                object value;
                InputControl control;
                if (binding.isComposite)
                {
                    int end = i + 1;
                    while (end < m_Bindings.Count && m_Bindings[end].isPartOfComposite)
                    {
                        end++;
                    }
                    value = Composite2DVector(binding.effectivePath, i + 1, end, changed, ref related, out control);
                }
                else
                {
                    value = ReadPath(binding.effectivePath, changed, ref related, out control);
                }
                float magnitude = InputControl.Magnitude(value);
                if (magnitude > bestMagnitude)
                {
                    bestMagnitude = magnitude;
                    bestValue = value;
                    best = control;
                }
            }
            return bestValue;
        }

        private static object ReadPath(string path, InputControl changed, ref InputControl related, out InputControl control)
        {
            control = null;
            object result = null;
            float best = -1f;
            foreach (InputControl c in InputSystem.Resolve(path))
            {
                object v = c.ReadValueAsObject();
                if (v == null)
                {
                    continue;
                }
                if (changed != null && (c.IsSelfOrAncestorOf(changed) || changed.IsSelfOrAncestorOf(c)))
                {
                    related = c;
                }
                float m = InputControl.Magnitude(v);
                if (m > best)
                {
                    best = m;
                    result = v;
                    control = c;
                }
            }
            return result;
        }

        // "2DVector" (or "2DVector(mode=N)"): parts up/down/left/right. Mode 0 (default) reads the parts as
        // pressed or not and normalizes, 1 reads them as pressed or not, 2 takes their analog values.
        private Vector2 Composite2DVector(string compositePath, int from, int to, InputControl changed,
            ref InputControl related, out InputControl control)
        {
            int mode = compositePath.Contains("mode=2") ? 2 : compositePath.Contains("mode=1") ? 1 : 0;
            float up = 0f, down = 0f, left = 0f, right = 0f, strongest = 0f;
            control = null;
            for (int j = from; j < to; j++)
            {
                InputBinding part = m_Bindings[j];
                float v = InputControl.Magnitude(ReadPath(part.effectivePath, changed, ref related, out InputControl c));
                if (mode != 2)
                {
                    v = v >= ButtonControl.PressPoint ? 1f : 0f;
                }
                if (v > strongest)
                {
                    strongest = v;
                    control = c;
                }
                switch (part.name?.ToLowerInvariant())
                {
                    case "up": up = Math.Max(up, v); break;
                    case "down": down = Math.Max(down, v); break;
                    case "left": left = Math.Max(left, v); break;
                    case "right": right = Math.Max(right, v); break;
                }
            }
            var result = new Vector2(right - left, up - down);
            return mode == 0 && result.magnitude > 1f ? result.normalized : result;
        }

        internal static TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value == null)
            {
                return default;
            }
            if (value is TValue t)
            {
                return t;
            }
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from an action whose value is a '{value.GetType().Name}'.");
        }

        public struct CallbackContext
        {
            private readonly object m_Value;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, object value)
            {
                this.action = action;
                this.control = control;
                this.phase = phase;
                m_Value = value;
            }

            public InputAction action { get; }

            // The bound control that caused the callback.
            public InputControl control { get; }

            public InputActionPhase phase { get; }

            public bool started => phase == InputActionPhase.Started;

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
        }
    }
}
