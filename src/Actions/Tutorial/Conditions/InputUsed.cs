using System.Linq;
using UnityEngine.InputSystem;

namespace Actions.Tutorial.Conditions
{
    /// <summary>
    /// Met while the player holds a control of the named input. InputName is a name that LockByName takes
    /// ("Map_Action"); the gamepad action gated by the same name ("Construction_BuildGamepad") counts too.
    /// </summary>
    public class InputUsed : ITutorialCondition
    {
        public string InputName;

        public bool IsMet(TutorialContext context) => context.Input.InternalInput
            .Any(action => action.phase == InputActionPhase.Performed && $"{action.actionMap.name}_{action.name}".StartsWith(InputName));
    }
}
