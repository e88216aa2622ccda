// Stand-in for Unity Input System's InputActionAsset (Unity.InputSystem): only what src/ and a generated
// input class use. FromJson reads the .inputactions format:
//   { "name": "PlayerInput", "maps": [ { "name": "Spider",
//       "actions":  [ { "name": "Docking", "type": "Button" }, { "name": "Move", "type": "Value" } ],
//       "bindings": [ { "path": "<Keyboard>/e", "action": "Docking" },
//                     { "name": "WASD", "path": "2DVector", "action": "Move", "isComposite": true },
//                     { "name": "up", "path": "<Keyboard>/w", "action": "Move", "isPartOfComposite": true }, ... ] } ] }
// Other fields (ids, interactions, processors, groups' schemes, controlSchemes) are accepted; only "groups"
// is kept. Composites: "2DVector" with parts up/down/left/right.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        private readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_Maps.ToArray());

        public IEnumerable<InputBinding> bindings => m_Maps.SelectMany(m => m.bindings);

        public static InputActionAsset FromJson(string json)
        {
            JObject root = JObject.Parse(json);
            var asset = CreateInstance<InputActionAsset>();
            asset.name = (string)root["name"] ?? "";
            foreach (JObject mapJson in (root["maps"] as JArray ?? new JArray()).Cast<JObject>())
            {
                var map = new InputActionMap((string)mapJson["name"] ?? "") { asset = asset };
                foreach (JObject actionJson in (mapJson["actions"] as JArray ?? new JArray()).Cast<JObject>())
                {
                    string typeName = (string)actionJson["type"];
                    InputActionType type = string.IsNullOrEmpty(typeName)
                        ? InputActionType.Value
                        : Enum.Parse<InputActionType>(typeName, true);
                    map.AddAction(new InputAction((string)actionJson["name"], type));
                }
                foreach (JObject bindingJson in (mapJson["bindings"] as JArray ?? new JArray()).Cast<JObject>())
                {
                    var binding = new InputBinding
                    {
                        name = (string)bindingJson["name"] ?? "",
                        path = (string)bindingJson["path"] ?? "",
                        groups = (string)bindingJson["groups"] ?? "",
                        action = (string)bindingJson["action"] ?? "",
                        isComposite = (bool?)bindingJson["isComposite"] ?? false,
                        isPartOfComposite = (bool?)bindingJson["isPartOfComposite"] ?? false
                    };
                    // Only 2DVector composites are read here, and any other composite kind throws
                    // NotSupportedException, whereas Unity also reads its other composites such as
                    // 1DAxis.
                    if (binding.isComposite && !binding.path.StartsWith("2DVector", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new NotSupportedException(
                            $"Composite '{binding.path}' is not supported by the input stand-in (only 2DVector).");
                    }
                    // A binding whose action name matches no action in its map is dropped in this
                    // stub, while Unity keeps such bindings in the map.
                    map.FindAction(binding.action)?.AddBinding(binding);
                }
                asset.m_Maps.Add(map);
            }
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            // Maps match by name only, ignoring case; Unity also accepts a map id here.
            InputActionMap map = m_Maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            }
            return map;
        }

        // "Map/Action", or "Action" looked up in every map in order.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = null;
            // In this stub a null name gives a null action, or an ArgumentException with
            // throwIfNotFound, while Unity throws ArgumentNullException; action ids are not
            // matched either.
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash >= 0)
            {
                action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            }
            if (action == null)
            {
                action = m_Maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            }
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            }
            return action;
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_Maps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_Maps)
            {
                map.Disable();
            }
        }

        public bool Contains(InputAction action) => m_Maps.Any(m => m.Contains(action));

        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
