/*
 * At startup, applies the saved override for each binding of every action in the player's input,
 * falling back to the default path. Overrides are stored under the action name plus the binding
 * index.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

public class BindingPrefsApplied : MonoBehaviour
{

    [Inject]
    private PlayerInputSystemHandler Input;

    private void Start()
    {
        foreach (var action in Input.InternalInput)
        {
            for(int bindingInd = 0; bindingInd < action.bindings.Count; bindingInd++)
            {

                action.ApplyBindingOverride(bindingInd,
                    PlayerPrefs.GetString(action.name + bindingInd, action.bindings[bindingInd].path));
            }
            
        }

    }

}
