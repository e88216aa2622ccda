// The game's input actions in the form of the Input System's "Generate C# Class" output for the
// PlayerInput.inputactions asset: one action map property per map, one InputAction property per action.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions with their default bindings: binding 0 of an action is its keyboard or mouse
/// control (the one the binding options rebind), the gamepad control follows. Every instance wraps the
/// same asset, so a rebinding or an enable made through one handler reaches every handler that reads it.
/// </summary>
public class PlayerInput : IInputActionCollection2
{
    /// <summary>
    /// Holds the one asset that every PlayerInput wraps. Being static, it is filled by the first
    /// constructor call and then reused. Because it is a UnityEngine.Object, the null test in the
    /// constructor is also true once the engine has destroyed it, and that is what makes the
    /// constructor build it again.
    /// </summary>
    private static InputActionAsset SharedAsset;

    /// <summary>
    /// This instance's reference to SharedAsset, fixed at construction. The collection members
    /// below (bindings, Contains, enumeration, Enable, Disable, FindAction) all forward to it. If
    /// SharedAsset is later rebuilt, instances made earlier keep the old asset and its actions,
    /// while instances made afterwards get the new one.
    /// </summary>
    private readonly InputActionAsset asset;

    /// <summary>
    /// Builds or reuses the shared asset, then looks up each map and action once and caches them in
    /// readonly fields for the action structs below. Every lookup passes throwIfNotFound: true, so
    /// a name spelled differently in the JSON and in a lookup throws here at construction. It is
    /// not left as a null field that would fail at first use. Instances made while the same
    /// SharedAsset is alive cache references to the same InputAction objects.
    /// </summary>
    public PlayerInput()
    {
        // A destroyed asset (the engine was reset) counts as missing and is built again.
        if (SharedAsset == null)
        {
            // Parses ten maps from this JSON. Each binding names its action and tags its group as
            // "Keyboard&Mouse" or "Gamepad". Some controls are bound in several maps: gamepad
            // buttonEast drives Undocking, SkipDialog, Quit and Cancel, buttonSouth drives
            // Docking, Interact and ConfirmChoice, and the left mouse button drives Take, Shoot
            // and Primary. So which maps are enabled decides what one press performs. Renaming a
            // map or action here needs the same change in the lookups below.
            SharedAsset = InputActionAsset.FromJson(@"{
  ""name"": ""PlayerInput"",
  ""maps"": [
    {
      ""name"": ""Spider"",
      ""actions"": [
        {""name"": ""ShopOpening"", ""type"": ""Button""},
        {""name"": ""Docking"", ""type"": ""Button""},
        {""name"": ""Undocking"", ""type"": ""Button""},
        {""name"": ""PlayerAttaching"", ""type"": ""Button""},
        {""name"": ""PlayerDeattaching"", ""type"": ""Button""},
        {""name"": ""MovingUp"", ""type"": ""Button""},
        {""name"": ""MovingDown"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/c"", ""groups"": ""Keyboard&Mouse"", ""action"": ""ShopOpening""},
        {""path"": ""<Gamepad>/buttonWest"", ""groups"": ""Gamepad"", ""action"": ""ShopOpening""},
        {""path"": ""<Keyboard>/f"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Docking""},
        {""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Gamepad"", ""action"": ""Docking""},
        {""path"": ""<Keyboard>/g"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Undocking""},
        {""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Gamepad"", ""action"": ""Undocking""},
        {""path"": ""<Keyboard>/r"", ""groups"": ""Keyboard&Mouse"", ""action"": ""PlayerAttaching""},
        {""path"": ""<Gamepad>/dpad/up"", ""groups"": ""Gamepad"", ""action"": ""PlayerAttaching""},
        {""path"": ""<Keyboard>/t"", ""groups"": ""Keyboard&Mouse"", ""action"": ""PlayerDeattaching""},
        {""path"": ""<Gamepad>/dpad/down"", ""groups"": ""Gamepad"", ""action"": ""PlayerDeattaching""},
        {""path"": ""<Keyboard>/w"", ""groups"": ""Keyboard&Mouse"", ""action"": ""MovingUp""},
        {""path"": ""<Gamepad>/leftStick/up"", ""groups"": ""Gamepad"", ""action"": ""MovingUp""},
        {""path"": ""<Keyboard>/s"", ""groups"": ""Keyboard&Mouse"", ""action"": ""MovingDown""},
        {""path"": ""<Gamepad>/leftStick/down"", ""groups"": ""Gamepad"", ""action"": ""MovingDown""}
      ]
    },
    {
      ""name"": ""Resources"",
      ""actions"": [
        {""name"": ""Take"", ""type"": ""Button""},
        {""name"": ""Drop"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Mouse>/leftButton"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Take""},
        {""path"": ""<Gamepad>/rightTrigger"", ""groups"": ""Gamepad"", ""action"": ""Take""},
        {""path"": ""<Mouse>/rightButton"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Drop""},
        {""path"": ""<Gamepad>/leftTrigger"", ""groups"": ""Gamepad"", ""action"": ""Drop""}
      ]
    },
    {
      ""name"": ""Interaction"",
      ""actions"": [
        {""name"": ""Interact"", ""type"": ""Button""},
        {""name"": ""SkipDialog"", ""type"": ""Button""},
        {""name"": ""Quit"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/e"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Interact""},
        {""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Gamepad"", ""action"": ""Interact""},
        {""path"": ""<Keyboard>/space"", ""groups"": ""Keyboard&Mouse"", ""action"": ""SkipDialog""},
        {""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Gamepad"", ""action"": ""SkipDialog""},
        {""path"": ""<Keyboard>/escape"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Quit""},
        {""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Gamepad"", ""action"": ""Quit""}
      ]
    },
    {
      ""name"": ""Turret"",
      ""actions"": [
        {""name"": ""Shoot"", ""type"": ""Button""},
        {""name"": ""SwitchNext"", ""type"": ""Button""},
        {""name"": ""SwitchPrev"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Mouse>/leftButton"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Shoot""},
        {""path"": ""<Gamepad>/rightTrigger"", ""groups"": ""Gamepad"", ""action"": ""Shoot""},
        {""path"": ""<Keyboard>/x"", ""groups"": ""Keyboard&Mouse"", ""action"": ""SwitchNext""},
        {""path"": ""<Gamepad>/rightShoulder"", ""groups"": ""Gamepad"", ""action"": ""SwitchNext""},
        {""path"": ""<Keyboard>/z"", ""groups"": ""Keyboard&Mouse"", ""action"": ""SwitchPrev""},
        {""path"": ""<Gamepad>/leftShoulder"", ""groups"": ""Gamepad"", ""action"": ""SwitchPrev""}
      ]
    },
    {
      ""name"": ""ShopAbilities"",
      ""actions"": [
        {""name"": ""RocketAbility"", ""type"": ""Button""},
        {""name"": ""DashDown"", ""type"": ""Button""},
        {""name"": ""DashUp"", ""type"": ""Button""},
        {""name"": ""DashGamepad"", ""type"": ""Button""},
        {""name"": ""ShockWave"", ""type"": ""Button""},
        {""name"": ""Scanner"", ""type"": ""Button""},
        {""name"": ""TeslaCoil"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/1"", ""groups"": ""Keyboard&Mouse"", ""action"": ""RocketAbility""},
        {""path"": ""<Gamepad>/dpad/left"", ""groups"": ""Gamepad"", ""action"": ""RocketAbility""},
        {""path"": ""<Keyboard>/2"", ""groups"": ""Keyboard&Mouse"", ""action"": ""DashDown""},
        {""path"": ""<Keyboard>/3"", ""groups"": ""Keyboard&Mouse"", ""action"": ""DashUp""},
        {""path"": ""<Gamepad>/leftStickPress"", ""groups"": ""Gamepad"", ""action"": ""DashGamepad""},
        {""path"": ""<Keyboard>/4"", ""groups"": ""Keyboard&Mouse"", ""action"": ""ShockWave""},
        {""path"": ""<Gamepad>/dpad/right"", ""groups"": ""Gamepad"", ""action"": ""ShockWave""},
        {""path"": ""<Keyboard>/5"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Scanner""},
        {""path"": ""<Gamepad>/select"", ""groups"": ""Gamepad"", ""action"": ""Scanner""},
        {""path"": ""<Keyboard>/6"", ""groups"": ""Keyboard&Mouse"", ""action"": ""TeslaCoil""},
        {""path"": ""<Gamepad>/rightStickPress"", ""groups"": ""Gamepad"", ""action"": ""TeslaCoil""}
      ]
    },
    {
      ""name"": ""RelicAbilities"",
      ""actions"": [
        {""name"": ""HeroDash"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/leftShift"", ""groups"": ""Keyboard&Mouse"", ""action"": ""HeroDash""},
        {""path"": ""<Gamepad>/leftStickPress"", ""groups"": ""Gamepad"", ""action"": ""HeroDash""}
      ]
    },
    {
      ""name"": ""Targeting"",
      ""actions"": [
        {""name"": ""Primary"", ""type"": ""Button""},
        {""name"": ""Alternative"", ""type"": ""Button""},
        {""name"": ""MouseAim"", ""type"": ""Value""},
        {""name"": ""GamepadAim"", ""type"": ""Value""}
      ],
      ""bindings"": [
        {""path"": ""<Mouse>/leftButton"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Primary""},
        {""path"": ""<Gamepad>/rightTrigger"", ""groups"": ""Gamepad"", ""action"": ""Primary""},
        {""path"": ""<Mouse>/rightButton"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Alternative""},
        {""path"": ""<Gamepad>/leftTrigger"", ""groups"": ""Gamepad"", ""action"": ""Alternative""},
        {""path"": ""<Mouse>/position"", ""groups"": ""Keyboard&Mouse"", ""action"": ""MouseAim""},
        {""path"": ""<Gamepad>/rightStick"", ""groups"": ""Gamepad"", ""action"": ""GamepadAim""}
      ]
    },
    {
      ""name"": ""Construction"",
      ""actions"": [
        {""name"": ""Build"", ""type"": ""Button""},
        {""name"": ""BuildGamepad"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/b"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Build""},
        {""path"": ""<Gamepad>/buttonNorth"", ""groups"": ""Gamepad"", ""action"": ""BuildGamepad""}
      ]
    },
    {
      ""name"": ""Navigation"",
      ""actions"": [
        {""name"": ""TabNext"", ""type"": ""Button""},
        {""name"": ""TabPrev"", ""type"": ""Button""},
        {""name"": ""Select"", ""type"": ""Value""},
        {""name"": ""AlternativeSelect"", ""type"": ""Value""},
        {""name"": ""SelectDPad"", ""type"": ""Value""},
        {""name"": ""ConfirmChoice"", ""type"": ""Button""},
        {""name"": ""ConfirmChoiceAlternative"", ""type"": ""Button""},
        {""name"": ""Confirm2ndAction"", ""type"": ""Button""},
        {""name"": ""Confirm3rdAction"", ""type"": ""Button""},
        {""name"": ""Cancel"", ""type"": ""Button""},
        {""name"": ""Start"", ""type"": ""Button""},
        {""name"": ""KeyboardAndMousAnyKey"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/tab"", ""groups"": ""Keyboard&Mouse"", ""action"": ""TabNext""},
        {""path"": ""<Gamepad>/rightShoulder"", ""groups"": ""Gamepad"", ""action"": ""TabNext""},
        {""path"": ""<Keyboard>/q"", ""groups"": ""Keyboard&Mouse"", ""action"": ""TabPrev""},
        {""path"": ""<Gamepad>/leftShoulder"", ""groups"": ""Gamepad"", ""action"": ""TabPrev""},
        {""path"": ""<Gamepad>/leftStick"", ""groups"": ""Gamepad"", ""action"": ""Select""},
        {""path"": ""<Gamepad>/rightStick"", ""groups"": ""Gamepad"", ""action"": ""AlternativeSelect""},
        {""path"": ""<Gamepad>/dpad"", ""groups"": ""Gamepad"", ""action"": ""SelectDPad""},
        {""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Gamepad"", ""action"": ""ConfirmChoice""},
        {""path"": ""<Keyboard>/enter"", ""groups"": ""Keyboard&Mouse"", ""action"": ""ConfirmChoiceAlternative""},
        {""path"": ""<Gamepad>/buttonWest"", ""groups"": ""Gamepad"", ""action"": ""Confirm2ndAction""},
        {""path"": ""<Gamepad>/buttonNorth"", ""groups"": ""Gamepad"", ""action"": ""Confirm3rdAction""},
        {""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Gamepad"", ""action"": ""Cancel""},
        {""path"": ""<Gamepad>/start"", ""groups"": ""Gamepad"", ""action"": ""Start""},
        {""path"": ""<Keyboard>/anyKey"", ""groups"": ""Keyboard&Mouse"", ""action"": ""KeyboardAndMousAnyKey""}
      ]
    },
    {
      ""name"": ""Moving"",
      ""actions"": [
        {""name"": ""Up"", ""type"": ""Button""},
        {""name"": ""Down"", ""type"": ""Button""},
        {""name"": ""Left"", ""type"": ""Button""},
        {""name"": ""Right"", ""type"": ""Button""}
      ],
      ""bindings"": [
        {""path"": ""<Keyboard>/w"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Up""},
        {""path"": ""<Gamepad>/leftStick/up"", ""groups"": ""Gamepad"", ""action"": ""Up""},
        {""path"": ""<Keyboard>/s"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Down""},
        {""path"": ""<Gamepad>/leftStick/down"", ""groups"": ""Gamepad"", ""action"": ""Down""},
        {""path"": ""<Keyboard>/a"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Left""},
        {""path"": ""<Gamepad>/leftStick/left"", ""groups"": ""Gamepad"", ""action"": ""Left""},
        {""path"": ""<Keyboard>/d"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Right""},
        {""path"": ""<Gamepad>/leftStick/right"", ""groups"": ""Gamepad"", ""action"": ""Right""}
      ]
    }
  ]
}");
        }
        // After the branch above, SharedAsset holds a live asset, so every lookup that follows
        // reads from it through this field.
        asset = SharedAsset;
        // Maps are looked up in the JSON's order. Each action is then found inside its own map
        // rather than in the whole asset, so action names only need to be unique within their map.
        m_Spider = asset.FindActionMap("Spider", throwIfNotFound: true);
        m_Spider_ShopOpening = m_Spider.FindAction("ShopOpening", throwIfNotFound: true);
        m_Spider_Docking = m_Spider.FindAction("Docking", throwIfNotFound: true);
        m_Spider_Undocking = m_Spider.FindAction("Undocking", throwIfNotFound: true);
        m_Spider_PlayerAttaching = m_Spider.FindAction("PlayerAttaching", throwIfNotFound: true);
        m_Spider_PlayerDeattaching = m_Spider.FindAction("PlayerDeattaching", throwIfNotFound: true);
        m_Spider_MovingUp = m_Spider.FindAction("MovingUp", throwIfNotFound: true);
        m_Spider_MovingDown = m_Spider.FindAction("MovingDown", throwIfNotFound: true);
        m_Resources = asset.FindActionMap("Resources", throwIfNotFound: true);
        m_Resources_Take = m_Resources.FindAction("Take", throwIfNotFound: true);
        m_Resources_Drop = m_Resources.FindAction("Drop", throwIfNotFound: true);
        // Quit and SkipDialog share the gamepad east button inside this one map, so with
        // Interaction enabled a single press performs both.
        m_Interaction = asset.FindActionMap("Interaction", throwIfNotFound: true);
        m_Interaction_Interact = m_Interaction.FindAction("Interact", throwIfNotFound: true);
        m_Interaction_SkipDialog = m_Interaction.FindAction("SkipDialog", throwIfNotFound: true);
        m_Interaction_Quit = m_Interaction.FindAction("Quit", throwIfNotFound: true);
        m_Turret = asset.FindActionMap("Turret", throwIfNotFound: true);
        m_Turret_Shoot = m_Turret.FindAction("Shoot", throwIfNotFound: true);
        m_Turret_SwitchNext = m_Turret.FindAction("SwitchNext", throwIfNotFound: true);
        m_Turret_SwitchPrev = m_Turret.FindAction("SwitchPrev", throwIfNotFound: true);
        m_ShopAbilities = asset.FindActionMap("ShopAbilities", throwIfNotFound: true);
        m_ShopAbilities_RocketAbility = m_ShopAbilities.FindAction("RocketAbility", throwIfNotFound: true);
        m_ShopAbilities_DashDown = m_ShopAbilities.FindAction("DashDown", throwIfNotFound: true);
        m_ShopAbilities_DashUp = m_ShopAbilities.FindAction("DashUp", throwIfNotFound: true);
        m_ShopAbilities_DashGamepad = m_ShopAbilities.FindAction("DashGamepad", throwIfNotFound: true);
        m_ShopAbilities_ShockWave = m_ShopAbilities.FindAction("ShockWave", throwIfNotFound: true);
        m_ShopAbilities_Scanner = m_ShopAbilities.FindAction("Scanner", throwIfNotFound: true);
        m_ShopAbilities_TeslaCoil = m_ShopAbilities.FindAction("TeslaCoil", throwIfNotFound: true);
        // RelicAbilities holds a single action. Its gamepad control, the left stick press, is also
        // DashGamepad in ShopAbilities.
        m_RelicAbilities = asset.FindActionMap("RelicAbilities", throwIfNotFound: true);
        m_RelicAbilities_HeroDash = m_RelicAbilities.FindAction("HeroDash", throwIfNotFound: true);
        m_Targeting = asset.FindActionMap("Targeting", throwIfNotFound: true);
        m_Targeting_Primary = m_Targeting.FindAction("Primary", throwIfNotFound: true);
        m_Targeting_Alternative = m_Targeting.FindAction("Alternative", throwIfNotFound: true);
        m_Targeting_MouseAim = m_Targeting.FindAction("MouseAim", throwIfNotFound: true);
        m_Targeting_GamepadAim = m_Targeting.FindAction("GamepadAim", throwIfNotFound: true);
        m_Construction = asset.FindActionMap("Construction", throwIfNotFound: true);
        m_Construction_Build = m_Construction.FindAction("Build", throwIfNotFound: true);
        m_Construction_BuildGamepad = m_Construction.FindAction("BuildGamepad", throwIfNotFound: true);
        // Navigation is the largest map, with twelve actions. Select, AlternativeSelect and
        // SelectDPad are Value actions on the left stick, the right stick and the whole dpad, and
        // callers read their values rather than waiting for a press.
        m_Navigation = asset.FindActionMap("Navigation", throwIfNotFound: true);
        m_Navigation_TabNext = m_Navigation.FindAction("TabNext", throwIfNotFound: true);
        m_Navigation_TabPrev = m_Navigation.FindAction("TabPrev", throwIfNotFound: true);
        m_Navigation_Select = m_Navigation.FindAction("Select", throwIfNotFound: true);
        m_Navigation_AlternativeSelect = m_Navigation.FindAction("AlternativeSelect", throwIfNotFound: true);
        m_Navigation_SelectDPad = m_Navigation.FindAction("SelectDPad", throwIfNotFound: true);
        m_Navigation_ConfirmChoice = m_Navigation.FindAction("ConfirmChoice", throwIfNotFound: true);
        m_Navigation_ConfirmChoiceAlternative = m_Navigation.FindAction("ConfirmChoiceAlternative", throwIfNotFound: true);
        m_Navigation_Confirm2ndAction = m_Navigation.FindAction("Confirm2ndAction", throwIfNotFound: true);
        m_Navigation_Confirm3rdAction = m_Navigation.FindAction("Confirm3rdAction", throwIfNotFound: true);
        m_Navigation_Cancel = m_Navigation.FindAction("Cancel", throwIfNotFound: true);
        m_Navigation_Start = m_Navigation.FindAction("Start", throwIfNotFound: true);
        m_Navigation_KeyboardAndMousAnyKey = m_Navigation.FindAction("KeyboardAndMousAnyKey", throwIfNotFound: true);
        m_Moving = asset.FindActionMap("Moving", throwIfNotFound: true);
        m_Moving_Up = m_Moving.FindAction("Up", throwIfNotFound: true);
        m_Moving_Down = m_Moving.FindAction("Down", throwIfNotFound: true);
        m_Moving_Left = m_Moving.FindAction("Left", throwIfNotFound: true);
        m_Moving_Right = m_Moving.FindAction("Right", throwIfNotFound: true);
    }

    /// <summary>
    /// Enumerates the bindings of every map in the asset, not of a single map. A caller that wants
    /// one action's or one group's bindings has to filter them itself.
    /// </summary>
    public IEnumerable<InputBinding> bindings => asset.bindings;

    /// <summary>
    /// True for an action in any map of this instance's asset. An action taken from another
    /// PlayerInput built on the same shared asset counts too.
    /// </summary>
    public bool Contains(InputAction action) => asset.Contains(action);

    /// <summary>
    /// Yields the actions of all ten maps, so one foreach reaches each of them.
    /// </summary>
    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();

    /// <summary>
    /// Lets the collection be used where only the non-generic IEnumerable is expected, and forwards
    /// to the generic enumerator above.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Enables every map of the shared asset at once, so all the overlapping bindings listed in the
    /// JSON can fire together. A caller that wants only some actions to respond must enable those
    /// actions one by one instead.
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    /// <summary>
    /// Disables every map of the shared asset, including maps another PlayerInput enabled, so one
    /// caller's Disable stops input for all of them.
    /// </summary>
    public void Disable()
    {
        asset.Disable();
    }

    /// <summary>
    /// Searches all maps by action name, "map/action" path or id. With the default throwIfNotFound
    /// false, a missing name returns null, so callers must check the result before using it.
    /// </summary>
    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);

    // Spider
    private readonly InputActionMap m_Spider;
    /// <summary>
    /// Set by the constructor. The Spider struct reads these fields straight from the wrapper, so
    /// they are valid for any SpiderActions taken from a constructed instance.
    /// </summary>
    private readonly InputAction m_Spider_ShopOpening;
    private readonly InputAction m_Spider_Docking;
    private readonly InputAction m_Spider_Undocking;
    private readonly InputAction m_Spider_PlayerAttaching;
    private readonly InputAction m_Spider_PlayerDeattaching;
    /// <summary>
    /// MovingUp and MovingDown use the same keys, w and s, and the same left stick directions as Up
    /// and Down in the Moving map. With both maps enabled, one press performs an action in each.
    /// </summary>
    private readonly InputAction m_Spider_MovingUp;
    private readonly InputAction m_Spider_MovingDown;
    /// <summary>
    /// A value-type view over the wrapper. It stores only the PlayerInput, and each property
    /// returns the InputAction cached there. default(SpiderActions) has a null wrapper, so reading
    /// any of its properties throws a NullReferenceException.
    /// </summary>
    public struct SpiderActions
    {
        private PlayerInput m_Wrapper;
        public SpiderActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction ShopOpening => m_Wrapper.m_Spider_ShopOpening;
        public InputAction Docking => m_Wrapper.m_Spider_Docking;
        public InputAction Undocking => m_Wrapper.m_Spider_Undocking;
        public InputAction PlayerAttaching => m_Wrapper.m_Spider_PlayerAttaching;
        public InputAction PlayerDeattaching => m_Wrapper.m_Spider_PlayerDeattaching;
        public InputAction MovingUp => m_Wrapper.m_Spider_MovingUp;
        public InputAction MovingDown => m_Wrapper.m_Spider_MovingDown;
    }
    /// <summary>
    /// Returns a new struct on every read. It holds nothing but this, so each copy is cheap and
    /// yields the same actions.
    /// </summary>
    public SpiderActions Spider => new SpiderActions(this);

    // Resources
    private readonly InputActionMap m_Resources;
    /// <summary>
    /// Take and Drop are the left and right mouse buttons, or the right and left gamepad triggers.
    /// These are the same controls as Targeting's Primary and Alternative, and Take's controls are
    /// also Turret's Shoot.
    /// </summary>
    private readonly InputAction m_Resources_Take;
    private readonly InputAction m_Resources_Drop;
    /// <summary>
    /// Same pattern as SpiderActions: each property forwards to the wrapper's cached field.
    /// </summary>
    public struct ResourcesActions
    {
        private PlayerInput m_Wrapper;
        public ResourcesActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction Take => m_Wrapper.m_Resources_Take;
        public InputAction Drop => m_Wrapper.m_Resources_Drop;
    }
    public ResourcesActions Resources => new ResourcesActions(this);

    // Interaction
    private readonly InputActionMap m_Interaction;
    /// <summary>
    /// Interact is e on the keyboard. Its gamepad south button is also Docking and ConfirmChoice.
    /// </summary>
    private readonly InputAction m_Interaction_Interact;
    private readonly InputAction m_Interaction_SkipDialog;
    private readonly InputAction m_Interaction_Quit;
    /// <summary>
    /// Same pattern as SpiderActions, over the three Interaction actions.
    /// </summary>
    public struct InteractionActions
    {
        private PlayerInput m_Wrapper;
        public InteractionActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction Interact => m_Wrapper.m_Interaction_Interact;
        public InputAction SkipDialog => m_Wrapper.m_Interaction_SkipDialog;
        public InputAction Quit => m_Wrapper.m_Interaction_Quit;
    }
    public InteractionActions Interaction => new InteractionActions(this);

    // Turret
    private readonly InputActionMap m_Turret;
    /// <summary>
    /// Shoot uses the left mouse button and the right trigger, like Take and Primary.
    /// </summary>
    private readonly InputAction m_Turret_Shoot;
    /// <summary>
    /// SwitchNext and SwitchPrev use x and z, or the gamepad shoulders. The shoulders are also
    /// Navigation's TabNext and TabPrev.
    /// </summary>
    private readonly InputAction m_Turret_SwitchNext;
    private readonly InputAction m_Turret_SwitchPrev;
    public struct TurretActions
    {
        private PlayerInput m_Wrapper;
        public TurretActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction Shoot => m_Wrapper.m_Turret_Shoot;
        public InputAction SwitchNext => m_Wrapper.m_Turret_SwitchNext;
        public InputAction SwitchPrev => m_Wrapper.m_Turret_SwitchPrev;
    }
    public TurretActions Turret => new TurretActions(this);

    // ShopAbilities
    private readonly InputActionMap m_ShopAbilities;
    /// <summary>
    /// RocketAbility is key 1 or dpad left, and ShockWave is key 4 or dpad right. SelectDPad is
    /// bound to the whole dpad, so either press also changes SelectDPad's value.
    /// </summary>
    private readonly InputAction m_ShopAbilities_RocketAbility;
    private readonly InputAction m_ShopAbilities_DashDown;
    private readonly InputAction m_ShopAbilities_DashUp;
    /// <summary>
    /// DashGamepad has only a gamepad binding, the left stick press, while DashDown and DashUp have
    /// only keyboard bindings, keys 2 and 3. So binding 0 of DashGamepad is a gamepad control, and
    /// no single dash action covers both devices.
    /// </summary>
    private readonly InputAction m_ShopAbilities_DashGamepad;
    private readonly InputAction m_ShopAbilities_ShockWave;
    /// <summary>
    /// Scanner is key 5 or the gamepad select button. TeslaCoil, below it, is key 6 or the right
    /// stick press.
    /// </summary>
    private readonly InputAction m_ShopAbilities_Scanner;
    private readonly InputAction m_ShopAbilities_TeslaCoil;
    /// <summary>
    /// Same pattern as SpiderActions, over the seven ShopAbilities actions.
    /// </summary>
    public struct ShopAbilitiesActions
    {
        private PlayerInput m_Wrapper;
        public ShopAbilitiesActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction RocketAbility => m_Wrapper.m_ShopAbilities_RocketAbility;
        public InputAction DashDown => m_Wrapper.m_ShopAbilities_DashDown;
        public InputAction DashUp => m_Wrapper.m_ShopAbilities_DashUp;
        public InputAction DashGamepad => m_Wrapper.m_ShopAbilities_DashGamepad;
        public InputAction ShockWave => m_Wrapper.m_ShopAbilities_ShockWave;
        public InputAction Scanner => m_Wrapper.m_ShopAbilities_Scanner;
        public InputAction TeslaCoil => m_Wrapper.m_ShopAbilities_TeslaCoil;
    }
    public ShopAbilitiesActions ShopAbilities => new ShopAbilitiesActions(this);

    // RelicAbilities
    private readonly InputActionMap m_RelicAbilities;
    /// <summary>
    /// HeroDash is left shift or the left stick press. The stick press is shared with DashGamepad.
    /// </summary>
    private readonly InputAction m_RelicAbilities_HeroDash;
    public struct RelicAbilitiesActions
    {
        private PlayerInput m_Wrapper;
        public RelicAbilitiesActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction HeroDash => m_Wrapper.m_RelicAbilities_HeroDash;
    }
    public RelicAbilitiesActions RelicAbilities => new RelicAbilitiesActions(this);

    // Targeting
    private readonly InputActionMap m_Targeting;
    private readonly InputAction m_Targeting_Primary;
    private readonly InputAction m_Targeting_Alternative;
    /// <summary>
    /// MouseAim reads the mouse position, which the Input System reports in screen pixels.
    /// GamepadAim reads the right stick as a vector from -1 to 1 on each axis. The two arrive in
    /// different units and need separate handling.
    /// </summary>
    private readonly InputAction m_Targeting_MouseAim;
    /// <summary>
    /// The right stick that drives GamepadAim also drives Navigation's AlternativeSelect.
    /// </summary>
    private readonly InputAction m_Targeting_GamepadAim;
    /// <summary>
    /// Same pattern as SpiderActions, over the four Targeting actions.
    /// </summary>
    public struct TargetingActions
    {
        private PlayerInput m_Wrapper;
        public TargetingActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction Primary => m_Wrapper.m_Targeting_Primary;
        public InputAction Alternative => m_Wrapper.m_Targeting_Alternative;
        public InputAction MouseAim => m_Wrapper.m_Targeting_MouseAim;
        public InputAction GamepadAim => m_Wrapper.m_Targeting_GamepadAim;
    }
    public TargetingActions Targeting => new TargetingActions(this);

    // Construction
    private readonly InputActionMap m_Construction;
    /// <summary>
    /// Build has only the keyboard b binding, and BuildGamepad has only the gamepad north button.
    /// That button is also Navigation's Confirm3rdAction.
    /// </summary>
    private readonly InputAction m_Construction_Build;
    private readonly InputAction m_Construction_BuildGamepad;
    public struct ConstructionActions
    {
        private PlayerInput m_Wrapper;
        public ConstructionActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction Build => m_Wrapper.m_Construction_Build;
        public InputAction BuildGamepad => m_Wrapper.m_Construction_BuildGamepad;
    }
    public ConstructionActions Construction => new ConstructionActions(this);

    // Navigation
    private readonly InputActionMap m_Navigation;
    private readonly InputAction m_Navigation_TabNext;
    private readonly InputAction m_Navigation_TabPrev;
    private readonly InputAction m_Navigation_Select;
    private readonly InputAction m_Navigation_AlternativeSelect;
    /// <summary>
    /// SelectDPad reads the whole dpad as one value, while ShopAbilities and Spider bind single
    /// dpad directions as buttons.
    /// </summary>
    private readonly InputAction m_Navigation_SelectDPad;
    /// <summary>
    /// ConfirmChoice is gamepad only. Its keyboard counterpart, enter, is the separate
    /// ConfirmChoiceAlternative action.
    /// </summary>
    private readonly InputAction m_Navigation_ConfirmChoice;
    private readonly InputAction m_Navigation_ConfirmChoiceAlternative;
    /// <summary>
    /// Confirm2ndAction's gamepad west button is also Spider's ShopOpening.
    /// </summary>
    private readonly InputAction m_Navigation_Confirm2ndAction;
    private readonly InputAction m_Navigation_Confirm3rdAction;
    /// <summary>
    /// Cancel is the gamepad east button only, one of the four actions that button drives.
    /// </summary>
    private readonly InputAction m_Navigation_Cancel;
    private readonly InputAction m_Navigation_Start;
    /// <summary>
    /// Bound only to the keyboard's anyKey control, and mouse buttons have no binding here. Its
    /// name is used as written in the JSON, in the lookup and in the struct, so a rename must
    /// change all three.
    /// </summary>
    private readonly InputAction m_Navigation_KeyboardAndMousAnyKey;
    /// <summary>
    /// Same pattern as SpiderActions, over the twelve Navigation actions.
    /// </summary>
    public struct NavigationActions
    {
        private PlayerInput m_Wrapper;
        public NavigationActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction TabNext => m_Wrapper.m_Navigation_TabNext;
        public InputAction TabPrev => m_Wrapper.m_Navigation_TabPrev;
        public InputAction Select => m_Wrapper.m_Navigation_Select;
        public InputAction AlternativeSelect => m_Wrapper.m_Navigation_AlternativeSelect;
        public InputAction SelectDPad => m_Wrapper.m_Navigation_SelectDPad;
        public InputAction ConfirmChoice => m_Wrapper.m_Navigation_ConfirmChoice;
        public InputAction ConfirmChoiceAlternative => m_Wrapper.m_Navigation_ConfirmChoiceAlternative;
        public InputAction Confirm2ndAction => m_Wrapper.m_Navigation_Confirm2ndAction;
        public InputAction Confirm3rdAction => m_Wrapper.m_Navigation_Confirm3rdAction;
        public InputAction Cancel => m_Wrapper.m_Navigation_Cancel;
        public InputAction Start => m_Wrapper.m_Navigation_Start;
        public InputAction KeyboardAndMousAnyKey => m_Wrapper.m_Navigation_KeyboardAndMousAnyKey;
    }
    public NavigationActions Navigation => new NavigationActions(this);

    // Moving
    private readonly InputActionMap m_Moving;
    /// <summary>
    /// Moving has four separate button actions rather than one two-dimensional value. A left stick
    /// direction performs its action once pushed past the press point, and a caller that wants a
    /// direction combines Up, Down, Left and Right itself.
    /// </summary>
    private readonly InputAction m_Moving_Up;
    private readonly InputAction m_Moving_Down;
    private readonly InputAction m_Moving_Left;
    private readonly InputAction m_Moving_Right;
    /// <summary>
    /// Same pattern as SpiderActions, over the four Moving actions.
    /// </summary>
    public struct MovingActions
    {
        private PlayerInput m_Wrapper;
        public MovingActions(PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction Up => m_Wrapper.m_Moving_Up;
        public InputAction Down => m_Wrapper.m_Moving_Down;
        public InputAction Left => m_Wrapper.m_Moving_Left;
        public InputAction Right => m_Wrapper.m_Moving_Right;
    }
    /// <summary>
    /// Returns a new MovingActions on every read, like the other map properties.
    /// </summary>
    public MovingActions Moving => new MovingActions(this);
}
