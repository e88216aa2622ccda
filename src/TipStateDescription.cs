/*
 * Balance asset listing input tips: each entry has a binding path, an optional condition, a
 * localization key and action names. For a PlayerInput, the three methods return pairs of
 * localization key and bound controls, as keyboard keys, mouse buttons or display strings, as
 * GetKeys or GetStringKeys report them for the entry's path and actions. Entries with no controls
 * are left out. Only the string map checks conditions and merges keyboard and mouse bindings.
 */
using System.Collections.Generic;
using Balance;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

public class TipStateDescription : BalanceObject
{
    [OdinSerialize]
    private TipData[] TipsData;

    private const string MousePath = "<Mouse>";
    private const string KeyboardPath = "<Keyboard>";
    
    public IList<KeyValuePair<string, Key[]>> GetMap(PlayerInput input)
    {
        var views = new List<KeyValuePair<string, Key[]>>();

        for (int i = 0; i < TipsData.Length; i++)
        {
            var keyCodes = input.GetKeys<Key>(TipsData[i].BindingPath, TipsData[i].actionName);

            // Entries with nothing bound on this path are left out of the map entirely.
            if (keyCodes.Count<=0)
            {
                continue;
            }

            views.Add(new KeyValuePair<string, Key[]>(TipsData[i].locKey, keyCodes.ToArray()));
        }

        return views;
    }

    public IList<KeyValuePair<string, MouseButton[]>> GetMouseMap(PlayerInput input)
    {
        var views = new List<KeyValuePair<string, MouseButton[]>>();

        for (int i = 0; i < TipsData.Length; i++)
        {
            var keyCodes = input.GetKeys<MouseButton>(TipsData[i].BindingPath, TipsData[i].actionName);

            if (keyCodes.Count<=0)
            {
                continue;
            }

            views.Add(new KeyValuePair<string, MouseButton[]>(TipsData[i].locKey, keyCodes.ToArray()));
        }

        return views;
    }
    
    public IList<KeyValuePair<string, string[]>> GeStringtMap(PlayerInput input)
    {
        var views = new List<KeyValuePair<string, string[]>>();

        for (int i = 0; i < TipsData.Length; i++)
        {
            var condition = TipsData[i].Condition;
            // A null condition means the tip is always offered.
            if (condition != null && !condition.IsMet())
            {
                continue;
            }
            
            var keyCodes = input.GetStringKeys(TipsData[i].BindingPath, TipsData[i].actionName);

            // Entries on the plain mouse or keyboard path also take the other device's bindings
            // for the same actions. For a "<Mouse>" entry, the mouse strings come first and the
            // keyboard strings are appended.
            if ((TipsData[i].BindingPath == MousePath || TipsData[i].BindingPath == KeyboardPath))
            {
                var otherPath = TipsData[i].BindingPath == MousePath ? KeyboardPath : MousePath;
                var otherKeyCodes = input.GetStringKeys(otherPath, TipsData[i].actionName);

                if (otherKeyCodes.Count > 0)
                {
                    keyCodes.AddRange(otherKeyCodes);
                }
            }

            // Checked after merging, so an entry with bindings only on the other device is still
            // shown.
            if (keyCodes.Count<=0)
            {
                continue;
            }

            views.Add(new KeyValuePair<string, string[]>(TipsData[i].locKey, keyCodes.ToArray()));
        }

        return views;
    }

    [System.Serializable]
    private class TipData
    {
        /// <summary>
        /// New entries default to the keyboard path.
        /// </summary>
        public string BindingPath = "<Keyboard>";
        public IInputCondition Condition;
        public string locKey;
        public string[] actionName;
    }
}
