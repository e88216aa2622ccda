// Stand-in for Unity Input System's InputActionMap (Unity.InputSystem): only what src/ and a generated
// input class use. Maps are made by InputActionAsset.FromJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap : IInputActionCollection2
    {
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public InputActionAsset asset { get; internal set; }

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions.ToArray());

        /// <summary>
        /// Bindings are gathered action by action, so the map's order follows its actions rather
        /// than the authored order that Unity keeps.
        /// </summary>
        public ReadOnlyArray<InputBinding> bindings =>
            new ReadOnlyArray<InputBinding>(m_Actions.SelectMany(a => a.bindings).ToArray());

        IEnumerable<InputBinding> IInputActionCollection2.bindings => bindings;

        public bool enabled => m_Actions.Any(a => a.enabled);

        public void Enable()
        {
            foreach (InputAction action in m_Actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in m_Actions)
            {
                action.Disable();
            }
        }

        // "Action" or "Map/Action", ignoring case.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            string actionName = actionNameOrId ?? "";
            int slash = actionName.IndexOf('/');
            if (slash >= 0 && string.Equals(actionName.Substring(0, slash), name, StringComparison.OrdinalIgnoreCase))
            {
                actionName = actionName.Substring(slash + 1);
            }
            // Only names match here, ignoring case; Unity also accepts an action id.
            InputAction action = m_Actions.Find(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            }
            return action;
        }

        public bool Contains(InputAction action) => m_Actions.Contains(action);

        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => name;

        internal void AddAction(InputAction action)
        {
            action.actionMap = this;
            m_Actions.Add(action);
        }
    }
}
