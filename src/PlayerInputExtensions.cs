using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

/// <summary>
/// Reads the controls bound to actions of a PlayerInput, for hints and icons.
/// </summary>
public static class PlayerInputExtensions
{
    /// <summary>
    /// Effective paths, e.g. "&lt;Keyboard&gt;/e", of the named actions' bindings that start with
    /// bindingPath (a device such as "&lt;Keyboard&gt;" or a full path), in action and binding order,
    /// each once. Composite headers are skipped, their parts count.
    /// </summary>
    public static List<string> GetStringKeys(this PlayerInput input, string bindingPath, params string[] actionNames)
    {
        var keys = new List<string>();
        if (actionNames == null)
        {
            return keys;
        }

        foreach (var actionName in actionNames)
        {
            var action = input.FindAction(actionName);
            if (action == null)
            {
                continue;
            }

            foreach (var binding in action.bindings)
            {
                var path = binding.effectivePath;
                if (binding.isComposite || string.IsNullOrEmpty(path)
                    || !path.StartsWith(bindingPath ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!keys.Contains(path))
                {
                    keys.Add(path);
                }
            }
        }

        return keys;
    }

    /// <summary>
    /// The same bindings read as values of TKey (Key or MouseButton): "&lt;Keyboard&gt;/leftShift" gives
    /// Key.LeftShift, "&lt;Keyboard&gt;/1" Key.Digit1, "&lt;Mouse&gt;/rightButton" MouseButton.Right. Controls
    /// with no such value are left out.
    /// </summary>
    public static List<TKey> GetKeys<TKey>(this PlayerInput input, string bindingPath, params string[] actionNames)
        where TKey : struct, Enum
    {
        var keys = new List<TKey>();
        foreach (var path in input.GetStringKeys(bindingPath, actionNames))
        {
            var control = path.Substring(path.LastIndexOf('/') + 1);
            if (TryParseControl(control, out TKey key) && !keys.Contains(key))
            {
                keys.Add(key);
            }
        }

        return keys;
    }

    private static bool TryParseControl<TKey>(string control, out TKey key) where TKey : struct, Enum
    {
        var candidates = new[]
        {
            control,
            "Digit" + control,
            control.EndsWith("Button", StringComparison.OrdinalIgnoreCase)
                ? control.Substring(0, control.Length - "Button".Length)
                : null
        };

        foreach (var candidate in candidates)
        {
            // Plain numbers would parse as the enum's underlying value, so only names count.
            if (string.IsNullOrEmpty(candidate) || candidate.All(char.IsDigit))
            {
                continue;
            }

            if (Enum.TryParse(candidate, true, out key) && Enum.IsDefined(typeof(TKey), key))
            {
                return true;
            }
        }

        key = default;
        return false;
    }
}
