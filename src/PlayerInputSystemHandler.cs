/*
 * Turns the actions of a generated Unity Input System asset into plain C# events and polled values
 * for the rest of the game. The constructor creates and enables the asset and subscribes one
 * private handler per action phase. Each handler then checks a name-based lock list and the
 * injected pause state before raising its event. Input is blocked in two separate ways: the
 * Lock/Unlock method pairs detach and re-attach whole handlers, while LockByName, LockAllExcept
 * and UnlockAll edit the name list that handlers check. Zenject calls Tick every frame, which
 * polls aim, movement and spider movement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

/// <summary>
/// Implements several narrow input interfaces on one instance, so every consumer shares one enabled
/// action asset, one lock list and one IsLocked flag.
/// </summary>
public class PlayerInputSystemHandler : IMovementInput, ITickable, ITakingInput, ITurretInput, IStoreInput, ISpiderInput, IShopAbilityInput, IAimInput, IRelicInput, IConstructionInput
{
    /// <summary>
    /// Horizontal and Vertical hold the last movement vector Tick computed; they keep their old
    /// values while Tick returns early because of a lock or pause.
    /// </summary>
    public float Horizontal { get; private set; }
    public float Vertical { get; private set; }
    /// <summary>
    /// Set to true by every Lock* method and LockAllExcept, and to false by every Unlock* method
    /// and UnlockAll. Tick checks it to stop movement polling; the event handlers do not read it.
    /// </summary>
    public bool IsLocked { get; private set; }
    /// <summary>
    /// Exposes the live action asset, so callers can read actions directly without going through
    /// the lock list or pause checks.
    /// </summary>
    public PlayerInput InternalInput => PlayerInput;
    /// <summary>
    /// Holds the last spider movement value from Tick, which is always -1, 0 or 1.
    /// OnDashAbilityGamepad reads it to choose a dash direction.
    /// </summary>
    private float spiderMoveValue = 0;
    /// <summary>
    /// The events given an empty delegate never have a null invocation list, so handlers can call
    /// Invoke on them without a null check.
    /// </summary>
    public event Action<Vector2> OnInput = delegate { };
    public event Action OnTake = delegate { };
    public event Action OnDrop = delegate { };
    public event Action OnInteract = delegate { };
    public event Action OnSkip = delegate { };
    public event Action OnQuitInteraction = delegate { };
    public event Action<Vector2> OnAimInput = delegate { };
    public event Action OnPrimaryPush = delegate { };
    public event Action OnPrimaryRelease = delegate { };

    public event Action OnAlternativePush = delegate { };

    public event Action OnAlternativeRelease = delegate { };
    public event Action<int> OnSwitchTurret = delegate { };
    public event Action OnShootStart = delegate { };
    public event Action OnShootFinish = delegate { };
    public event Action<Vector2> OnMoveInput = delegate { };
    public event Action<float> OnSpiderInput = delegate { };
    public event Action OnChoose = delegate { };
    public event Action OnDocking = delegate { };
    public event Action OnUndocking = delegate { };
    public event Action OnPlayerAttaching = delegate { };
    public event Action OnPlayerDeattaching = delegate { };

    public event Action OnShopOpening = delegate { };
    public event Action<Vector2> OnNavigationInput = delegate { };
    public event Action OnTabNext = delegate { };
    public event Action OnTabPrev = delegate { };
    public event Action OnBuild = delegate { };
    public event Action OnBuildClose = delegate { };
    /// <summary>
    /// OnAbilityShot and OnRelicInput have no default delegate, which is why every call to them
    /// uses the null-conditional ?.Invoke.
    /// </summary>
    public event Action<int> OnAbilityShot;
    public event Action<int> OnRelicInput;
    /// <summary>
    /// Zenject sets this through Inject after the constructor has run. The handlers read
    /// Time.IsPaused without a null check, so they rely on injection finishing before any bound
    /// action fires.
    /// </summary>
    private TimeEntity Time;
    /// <summary>
    /// A single instance is created in the constructor and used for the lifetime of the handler;
    /// every subscription and every InputNames entry refers to it.
    /// </summary>
    private PlayerInput PlayerInput;
    public PlayerInputSystemHandler()
    {
        PlayerInput = new PlayerInput();
        // Enabling before subscribing means every action in the asset is live from construction
        // on. Blocking is done only by detaching handlers or by name locks, never by disabling
        // actions.
        PlayerInput.Enable();
        // Most actions raise their event on started, which is the first phase of a press. Shoot,
        // Primary, Alternative and BuildGamepad also listen for canceled so that releases are
        // reported.
        PlayerInput.Spider.ShopOpening.started += OnSpiderShopOpening;
        PlayerInput.Resources.Take.started += OnResourcesTake;
        PlayerInput.Resources.Drop.started += OnResourcesDrop;
        PlayerInput.Interaction.Interact.started += OnInteractionInteract;
        PlayerInput.Interaction.SkipDialog.started += OnInteractionSkip;
        PlayerInput.Interaction.Quit.started += OnInteractionQuit;
        PlayerInput.Turret.Shoot.started += OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled += OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started += OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started += OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started += OnSpiderDocking;
        PlayerInput.Spider.Undocking.started += OnSpiderUndocking;
        PlayerInput.Spider.PlayerAttaching.started += OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started += OnSpiderPlayerDeattaching;
        PlayerInput.ShopAbilities.RocketAbility.started += OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started += OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started += OnUpDashAbility;
        PlayerInput.ShopAbilities.DashGamepad.started += OnDashAbilityGamepad;
        PlayerInput.ShopAbilities.ShockWave.started += OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started += OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started += TeslaCoilAbility;
        // HeroDash listens for performed instead of started, so it fires only once the action's
        // interaction has completed.
        PlayerInput.RelicAbilities.HeroDash.performed += OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started += OnAimPush;
        PlayerInput.Targeting.Primary.canceled += OnAimRelease;
        PlayerInput.Targeting.Alternative.started += OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled += OnAimAlternativeRelease;
        PlayerInput.Construction.Build.started += OnBuildInput;
        // The keyboard Build and gamepad BuildGamepad actions both raise OnBuild, but only the
        // gamepad action raises OnBuildClose when released.
        PlayerInput.Construction.BuildGamepad.started += OnBuildInput;
        PlayerInput.Construction.BuildGamepad.canceled += OnBuildCloseInput;
        PlayerInput.Navigation.TabNext.started += OnNextTab;
        PlayerInput.Navigation.TabPrev.started += OnPrevTab;

        // Maps lock names to actions; only the keys matter to LockAllExcept, which locks by key.
        // Moving.*, Interaction.SkipDialog, Spider.Undocking and Targeting aim actions have no
        // key, so name locks never cover them.
        InputNames = new Dictionary<string, InputAction>
        {
            {
                "ShopAbilities_RocketAbility", PlayerInput.ShopAbilities.RocketAbility
            },
            {
                "ShopAbilities_DashDown", PlayerInput.ShopAbilities.DashDown
            },
            {
                "ShopAbilities_DashUp", PlayerInput.ShopAbilities.DashUp
            },
            {
                "ShopAbilities_DashGamepad", PlayerInput.ShopAbilities.DashGamepad
            },
            {
                "ShopAbilities_ShockWave", PlayerInput.ShopAbilities.ShockWave
            },
            {
                "ShopAbilities_Scanner", PlayerInput.ShopAbilities.Scanner
            },
            {
                "ShopAbilities_TeslaCoil", PlayerInput.ShopAbilities.TeslaCoil
            },

            {"Turret_Shoot", PlayerInput.Turret.Shoot},
            {"Turret_SwitchNext", PlayerInput.Turret.SwitchNext},
            {"Turret_SwitchPrev", PlayerInput.Turret.SwitchPrev},

            {"RelicAbilities_HeroDash", PlayerInput.RelicAbilities.HeroDash},

            {"Construction_Build", PlayerInput.Construction.Build},


            {"Resources_Take", PlayerInput.Resources.Take},
            {"Resources_Drop", PlayerInput.Resources.Drop},

            {"Interaction_Interact", PlayerInput.Interaction.Interact},
            {"Interaction_Quit", PlayerInput.Interaction.Quit},

            {"Spider_Docking", PlayerInput.Spider.Docking},
            {"Spider_ShopOpening", PlayerInput.Spider.ShopOpening},
            {"Spider_PlayerAttaching", PlayerInput.Spider.PlayerAttaching},
            {"Spider_PlayerDeattaching", PlayerInput.Spider.PlayerDeattaching},
            {"Spider_MovingUp", PlayerInput.Spider.MovingUp},
            {"Spider_MovingDown", PlayerInput.Spider.MovingDown},


            {"Targeting_Primary", PlayerInput.Targeting.Primary},
            {"Targeting_Alternative", PlayerInput.Targeting.Alternative},

            {"Navigation_TabNext", PlayerInput.Navigation.TabNext},
            {"Navigation_TabPrev", PlayerInput.Navigation.TabPrev},
        };
    }

    /// <summary>
    /// Detaches every handler the constructor attached.
    /// </summary>
    ~PlayerInputSystemHandler()
    {
        // Runs on the garbage collector's finalizer thread, so it only removes subscriptions and
        // does not disable the action asset.
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Resources.Take.started -= OnResourcesTake;
        PlayerInput.Resources.Drop.started -= OnResourcesDrop;
        PlayerInput.Interaction.Interact.started -= OnInteractionInteract;
        PlayerInput.Interaction.SkipDialog.started -= OnInteractionSkip;
        PlayerInput.Interaction.Quit.started -= OnInteractionQuit;
        PlayerInput.Turret.Shoot.started -= OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled -= OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started -= OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started -= OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started -= OnSpiderDocking;
        PlayerInput.Spider.Undocking.started -= OnSpiderUndocking;
        PlayerInput.Spider.PlayerAttaching.started -= OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started -= OnSpiderPlayerDeattaching;
        PlayerInput.ShopAbilities.RocketAbility.started -= OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started -= OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started -= OnUpDashAbility;
        PlayerInput.ShopAbilities.DashGamepad.started -= OnDashAbilityGamepad;
        PlayerInput.ShopAbilities.ShockWave.started -= OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started -= OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started -= TeslaCoilAbility;
        PlayerInput.RelicAbilities.HeroDash.performed -= OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started -= OnAimPush;
        PlayerInput.Targeting.Primary.canceled -= OnAimRelease;
        PlayerInput.Targeting.Alternative.started -= OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled -= OnAimAlternativeRelease;
        PlayerInput.Construction.Build.started -= OnBuildInput;
        PlayerInput.Construction.BuildGamepad.started -= OnBuildInput;
        PlayerInput.Construction.BuildGamepad.canceled -= OnBuildCloseInput;
        PlayerInput.Navigation.TabNext.started -= OnNextTab;
        PlayerInput.Navigation.TabPrev.started -= OnPrevTab;
    }

    /// <summary>
    /// Zenject calls this method injection after construction, which is the first point at which
    /// the pause-aware handlers can run.
    /// </summary>
    [Inject]
    void Inject(TimeEntity time)
    {
        Time = time;
    }

    private void OnSpiderShopOpening(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // A name lock is tested before the pause state, so a locked action is dropped whether or
        // not the game is paused.
        if (InputLocked.Contains("Spider_ShopOpening"))
        {
            return;
        }
        // While paused the press is discarded instead of being queued, so it does not fire once
        // the pause ends.
        if (Time.IsPaused == true) return;

        OnShopOpening.Invoke();
    }

    private void OnResourcesTake(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Resources_Take"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnTake.Invoke();
    }

    private void OnResourcesDrop(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Resources_Drop"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnDrop.Invoke();
    }

    /// <summary>
    /// Interact, SkipDialog and Quit check neither InputLocked nor the pause state. While
    /// subscribed they always fire, even though Interaction_Interact and Interaction_Quit are keys
    /// in InputNames.
    /// </summary>
    private void OnInteractionInteract(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {

        OnInteract.Invoke();
    }
    private void OnInteractionSkip(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {

        OnSkip.Invoke();
    }

    /// <summary>
    /// Quit is blocked only by detaching this handler, which LockAllExceptDocking,
    /// LockAllExceptRocket, LockAllExceptTurretSwitch, LockAllExceptConstruction and
    /// LockAllExceptQuitFromSpider all do.
    /// </summary>
    private void OnInteractionQuit(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        OnQuitInteraction.Invoke();
    }

    /// <summary>
    /// Shoot start and finish share the Turret_Shoot lock name, so a lock applied mid-press also
    /// drops the matching finish event.
    /// </summary>
    private void OnTurretShootStart(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Turret_Shoot"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnShootStart.Invoke();
    }

    /// <summary>
    /// A release that happens while paused or locked is dropped, so subscribers can see
    /// OnShootStart without a later OnShootFinish.
    /// </summary>
    private void OnTurretShootFinish(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Turret_Shoot"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnShootFinish.Invoke();
    }

    /// <summary>
    /// OnSwitchTurret carries +1 for next and -1 for previous.
    /// </summary>
    private void OnTurretSwitchNext(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Turret_SwitchNext"))
        {
            return;
        }
        // Unlike the plain pause check, this form also passes when Time.IsTutorPause(this) returns
        // true, so the input can still work during that kind of pause.
        if (Time.IsPaused == false || Time.IsTutorPause(this))
            OnSwitchTurret.Invoke(1);
    }

    private void OnTurretSwitchPrev(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Turret_SwitchPrev"))
        {
            return;
        }
        if (Time.IsPaused == false || Time.IsTutorPause(this))
            OnSwitchTurret.Invoke(-1);
    }

    private void OnSpiderDocking(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Spider_Docking"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnDocking.Invoke();
    }

    private void OnSpiderUndocking(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // Undocking is gated by the Spider_Docking lock name, so LockByName("Spider_Docking")
        // blocks both docking and undocking.
        if (InputLocked.Contains("Spider_Docking"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnUndocking.Invoke();
    }

    private void OnSpiderPlayerAttaching(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Spider_PlayerAttaching"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnPlayerAttaching.Invoke();
    }

    private void OnSpiderPlayerDeattaching(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Spider_PlayerDeattaching"))
        {
            return;
        }
        if (Time.IsPaused == true) return;
        OnPlayerDeattaching.Invoke();
    }


    /// <summary>
    /// Primary and Alternative pushes are dropped while paused but ignore the name list, even
    /// though Targeting_Primary and Targeting_Alternative are keys in InputNames.
    /// </summary>
    private void OnAimPush(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (Time.IsPaused == true) return;
        OnPrimaryPush.Invoke();
    }

    /// <summary>
    /// Releases skip the pause check, so a push accepted before a pause still gets its release
    /// event during the pause.
    /// </summary>
    private void OnAimRelease(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        OnPrimaryRelease.Invoke();
    }

    private void OnAimAlternativePush(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (Time.IsPaused == true) return;
        OnAlternativePush.Invoke();
    }

    private void OnAimAlternativeRelease(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        OnAlternativeRelease.Invoke();
    }

    private void OnNextTab(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {

        OnTabNext.Invoke();
    }

    private void OnPrevTab(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        OnTabPrev.Invoke();
    }

    /// <summary>
    /// Build uses no pause check and only the Construction_Build name lock, which covers both the
    /// keyboard and gamepad build actions.
    /// </summary>
    private void OnBuildInput(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Construction_Build"))
        {
            return;
        }
        OnBuild.Invoke();
    }

    /// <summary>
    /// Raised only from BuildGamepad's canceled phase; the keyboard Build action never closes
    /// construction through this event.
    /// </summary>
    private void OnBuildCloseInput(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("Construction_Build"))
        {
            return;
        }
        OnBuildClose.Invoke();
    }

    /// <summary>
    /// Raises ability id 1 and checks no lock name, so ShopAbilities_RocketAbility in the lock list
    /// has no effect here. It is blocked only by detaching the handler.
    /// </summary>
    private void OnRocketAbility(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if(Time.IsPaused == false || Time.IsTutorPause(this))
            OnAbilityShot?.Invoke(1);
    }

    /// <summary>
    /// The keyboard dashes map DashDown to ability id 3 and DashUp to id 2. OnDashAbilityGamepad
    /// reuses the same two ids.
    /// </summary>
    private void OnDashAbility(UnityEngine.InputSystem.InputAction.CallbackContext Obj)
    {
        if (InputLocked.Contains("ShopAbilities_DashDown"))
        {
            return;
        }
        if (Time.IsPaused == false || Time.IsTutorPause(this))
            OnAbilityShot?.Invoke(3);

    }

    private void OnUpDashAbility(UnityEngine.InputSystem.InputAction.CallbackContext Obj)
    {
        if (InputLocked.Contains("ShopAbilities_DashUp"))
        {
            return;
        }
        if (Time.IsPaused == false || Time.IsTutorPause(this))
            OnAbilityShot?.Invoke(2);
    }

    /// <summary>
    /// The gamepad dash has no direction of its own. It borrows the spider movement direction from
    /// the most recent Tick and uses the plain pause check with no tutorial exception.
    /// </summary>
    private void OnDashAbilityGamepad(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (InputLocked.Contains("ShopAbilities_DashGamepad"))
        {
            return;
        }

        if (Time.IsPaused == true) return;

        // spiderMoveValue is only ever -1, 0 or 1, so this threshold just tests for nonzero. With
        // neither spider direction held the press does nothing.
        if (Math.Abs(spiderMoveValue) > 0.1f)
        {
            // Example: MovingUp held and MovingDown released gives spiderMoveValue = 1 - 0 = 1, so
            // id 2 (the up dash id) fires; the reverse gives -1 and id 3.
            if(spiderMoveValue > 0)
                OnAbilityShot?.Invoke(2);
            else OnAbilityShot?.Invoke(3);
        }
    }

    /// <summary>
    /// Ability ids in use: 1 rocket, 2 up dash, 3 down dash, 4 shock wave, 5 scanner, 6 tesla coil.
    /// Subscribers branch on these numbers, so changing one here means changing it there too.
    /// </summary>
    private void OnShockWaveAbility(UnityEngine.InputSystem.InputAction.CallbackContext Obj)
    {
        if (InputLocked.Contains("ShopAbilities_ShockWave"))
        {
            return;
        }
        if (Time.IsPaused == false || Time.IsTutorPause(this))
            OnAbilityShot?.Invoke(4);
    }

    private void OnScannerAbility(UnityEngine.InputSystem.InputAction.CallbackContext Obj)
    {
        if (InputLocked.Contains("ShopAbilities_Scanner"))
        {
            return;
        }
        if (Time.IsPaused == false || Time.IsTutorPause(this))
        OnAbilityShot?.Invoke(5);
    }

    private void TeslaCoilAbility(InputAction.CallbackContext Obj)
    {
        if (InputLocked.Contains("ShopAbilities_TeslaCoil"))
        {
            return;
        }
        if (Time.IsPaused == false || Time.IsTutorPause(this))
            OnAbilityShot?.Invoke(6);
    }

    /// <summary>
    /// The relic event carries id 0 and goes out on OnRelicInput, a separate event from the shop
    /// ability ids.
    /// </summary>
    private void OnHeroDashRelic(UnityEngine.InputSystem.InputAction.CallbackContext Obj)
    {
        if (InputLocked.Contains("RelicAbilities_HeroDash"))
        {
            return;
        }
        if (Time.IsPaused == false|| Time.IsTutorPause(this))
            OnRelicInput?.Invoke(0);
    }

    /// <summary>
    /// Called every frame by Zenject through ITickable. It polls the continuous actions here,
    /// unlike the button actions, which arrive through callbacks.
    /// </summary>
    public void Tick()
    {
        // Aim is polled before the lock and pause check, so OnAimInput keeps firing while movement
        // is locked or the game is paused.
        CheckAimInput();

        // Unlike the handlers, this checks Time for null, so Tick does not throw if it runs before
        // Inject.
        if (IsLocked == true || (Time != null && Time.IsPaused == true)) return;

        var up = PlayerInput.Moving.Up.ReadValue<float>();
        var down = PlayerInput.Moving.Down.ReadValue<float>();
        var left = PlayerInput.Moving.Left.ReadValue<float>();
        var right = PlayerInput.Moving.Right.ReadValue<float>();

        // The axes are not normalized. With right = 1, left = 0, up = 1 and down = 0 the vector is
        // (1, 1), whose length is about 1.41, and opposite keys held together cancel to 0.
        var vector = new Vector2(right - left, up - down);

        // OnInput is raised before Horizontal and Vertical are updated, so a subscriber that reads
        // those properties inside the callback sees the previous frame's values.
        OnInput?.Invoke(vector);
        Horizontal = vector.x;
        Vertical = vector.y;

        // Each spider direction becomes 0 or 1 whatever the analog strength, and a name-locked
        // direction is treated as released instead of being left at its last value.
        float inputUp = 0;
        if (!InputLocked.Contains("Spider_MovingUp"))
        {
            inputUp = PlayerInput.Spider.MovingUp.ReadValue<float>() > 0 ? 1 : 0;
        }

        float inputDown = 0;
        if (!InputLocked.Contains("Spider_MovingDown"))
        {
            inputDown = PlayerInput.Spider.MovingDown.ReadValue<float>() > 0 ? 1 : 0;
        }

        // Holding both directions gives 1 - 1 = 0. This value is stored for OnDashAbilityGamepad
        // and raised every unlocked, unpaused frame, including when it is 0.
        spiderMoveValue = inputUp - inputDown;
        OnSpiderInput?.Invoke(spiderMoveValue);
    }

    /// <summary>
    /// Chooses the aim action by the global InputModeUtil.CurrentInputMode, so switching devices
    /// changes the aim source on the next frame without any subscription change.
    /// </summary>
    private void CheckAimInput()
    {
        if (InputModeUtil.CurrentInputMode == InputMode.KeyboardAndMouse)
        {
            Vector2 inputs = PlayerInput.Targeting.MouseAim.ReadValue<Vector2>();
            OnAimInput?.Invoke(inputs);
        }
        else
        {
            var inputs = PlayerInput.Targeting.GamepadAim.ReadValue<Vector2>();
            OnAimInput?.Invoke(inputs);
        }
    }

    /// <summary>
    /// Detaches the handlers listed here but leaves Docking, Undocking, abilities, targeting,
    /// navigation and construction attached. Because += on an attached handler adds a second copy,
    /// call this before UnlockAllExceptDocking to avoid handlers firing twice.
    /// </summary>
    public void LockAllExceptDocking()
    {
        // Removing a handler that is not attached is a no-op for C# events, so removing
        // ShopOpening twice here has no further effect.
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Interaction.SkipDialog.started -= OnInteractionSkip;
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Resources.Take.started -= OnResourcesTake;
        PlayerInput.Resources.Drop.started -= OnResourcesDrop;
        PlayerInput.Interaction.Interact.started -= OnInteractionInteract;
        PlayerInput.Interaction.Quit.started -= OnInteractionQuit;
        PlayerInput.Turret.Shoot.started -= OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled -= OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started -= OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started -= OnTurretSwitchPrev;
        PlayerInput.Spider.PlayerAttaching.started -= OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started -= OnSpiderPlayerDeattaching;
        // Sends a zero spider input at once so listeners stop. Tick then returns early while
        // IsLocked is true, so no further spider values go out until unlock.
        OnSpiderInput.Invoke(0);
        IsLocked = true;
    }

    /// <summary>
    /// Re-attaches exactly the handlers LockAllExceptDocking removed. Calling it without that lock
    /// first, or twice, subscribes duplicates, and each press then raises its event more than once.
    /// </summary>
    public void UnlockAllExceptDocking()
    {
        PlayerInput.Spider.ShopOpening.started += OnSpiderShopOpening;
        PlayerInput.Interaction.SkipDialog.started += OnInteractionSkip;
        PlayerInput.Resources.Take.started += OnResourcesTake;
        PlayerInput.Resources.Drop.started += OnResourcesDrop;
        PlayerInput.Interaction.Interact.started += OnInteractionInteract;
        PlayerInput.Interaction.Quit.started += OnInteractionQuit;
        PlayerInput.Turret.Shoot.started += OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled += OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started += OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started += OnTurretSwitchPrev;
        PlayerInput.Spider.PlayerAttaching.started += OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started += OnSpiderPlayerDeattaching;
        IsLocked = false;
    }

    /// <summary>
    /// Mirrors LockAllExceptRocket. It re-attaches only keyboard Build and leaves BuildGamepad
    /// untouched, matching what that lock removed.
    /// </summary>
    public void UnlockAllExceptRocket()
    {
        PlayerInput.Interaction.SkipDialog.started += OnInteractionSkip;
        PlayerInput.Spider.ShopOpening.started += OnSpiderShopOpening;
        PlayerInput.Resources.Take.started += OnResourcesTake;
        PlayerInput.Resources.Drop.started += OnResourcesDrop;
        PlayerInput.Interaction.Interact.started += OnInteractionInteract;
        PlayerInput.Interaction.Quit.started += OnInteractionQuit;
        PlayerInput.Turret.Shoot.started += OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled += OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started += OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started += OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started += OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started += OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started += OnSpiderPlayerDeattaching;
        PlayerInput.Targeting.Primary.started += OnAimPush;
        PlayerInput.Targeting.Primary.canceled += OnAimRelease;
        PlayerInput.Targeting.Alternative.started += OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled += OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started += OnNextTab;
        PlayerInput.Navigation.TabPrev.started += OnPrevTab;
        PlayerInput.Construction.Build.started += OnBuildInput;
        IsLocked = false;
    }

    /// <summary>
    /// Leaves all shop abilities, the hero dash relic, SkipDialog, Undocking and BuildGamepad
    /// attached, so those can still fire while everything listed here is blocked.
    /// </summary>
    public void LockAllExceptRocket()
    {
        PlayerInput.Interaction.SkipDialog.started -= OnInteractionSkip;
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Resources.Take.started -= OnResourcesTake;
        PlayerInput.Resources.Drop.started -= OnResourcesDrop;
        PlayerInput.Interaction.Interact.started -= OnInteractionInteract;
        PlayerInput.Interaction.Quit.started -= OnInteractionQuit;
        PlayerInput.Turret.Shoot.started -= OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled -= OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started -= OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started -= OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started -= OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started -= OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started -= OnSpiderPlayerDeattaching;
        PlayerInput.Targeting.Primary.started -= OnAimPush;
        PlayerInput.Targeting.Primary.canceled -= OnAimRelease;
        PlayerInput.Targeting.Alternative.started -= OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled -= OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started -= OnNextTab;
        PlayerInput.Navigation.TabPrev.started -= OnPrevTab;
        PlayerInput.Construction.Build.started -= OnBuildInput;
        IsLocked = true;
    }

    /// <summary>
    /// Mirrors LockAllExceptTurretSwitch handler for handler, including leaving DashGamepad and
    /// BuildGamepad alone because that lock never removed them.
    /// </summary>
    public void UnlockAllExceptTurretSwitch()
    {
        PlayerInput.Spider.ShopOpening.started += OnSpiderShopOpening;
        PlayerInput.Resources.Take.started += OnResourcesTake;
        PlayerInput.Resources.Drop.started += OnResourcesDrop;
        PlayerInput.Interaction.Interact.started += OnInteractionInteract;
        PlayerInput.Interaction.Quit.started += OnInteractionQuit;
        PlayerInput.Turret.Shoot.started += OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled += OnTurretShootFinish;
        PlayerInput.Spider.Docking.started += OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started += OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started += OnSpiderPlayerDeattaching;
        PlayerInput.ShopAbilities.RocketAbility.started += OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started += OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started += OnUpDashAbility;
        PlayerInput.ShopAbilities.ShockWave.started += OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started += OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started += TeslaCoilAbility;
        PlayerInput.RelicAbilities.HeroDash.performed += OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started += OnAimPush;
        PlayerInput.Targeting.Primary.canceled += OnAimRelease;
        PlayerInput.Targeting.Alternative.started += OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled += OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started += OnNextTab;
        PlayerInput.Navigation.TabPrev.started += OnPrevTab;
        PlayerInput.Construction.Build.started += OnBuildInput;

        IsLocked = false;
    }

    /// <summary>
    /// Keeps SwitchNext, SwitchPrev, SkipDialog, Undocking, DashGamepad and BuildGamepad attached
    /// and removes the rest, including all other ability handlers.
    /// </summary>
    public void LockAllExceptTurretSwitch()

    {
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Resources.Take.started -= OnResourcesTake;
        PlayerInput.Resources.Drop.started -= OnResourcesDrop;
        PlayerInput.Interaction.Interact.started -= OnInteractionInteract;
        PlayerInput.Interaction.Quit.started -= OnInteractionQuit;
        PlayerInput.Turret.Shoot.started -= OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled -= OnTurretShootFinish;
        PlayerInput.Spider.Docking.started -= OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started -= OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started -= OnSpiderPlayerDeattaching;
        PlayerInput.ShopAbilities.RocketAbility.started -= OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started -= OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started -= OnUpDashAbility;
        PlayerInput.ShopAbilities.ShockWave.started -= OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started -= OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started -= TeslaCoilAbility;
        PlayerInput.RelicAbilities.HeroDash.performed -= OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started -= OnAimPush;
        PlayerInput.Targeting.Primary.canceled -= OnAimRelease;
        PlayerInput.Targeting.Alternative.started -= OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled -= OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started -= OnNextTab;
        PlayerInput.Navigation.TabPrev.started -= OnPrevTab;
        PlayerInput.Construction.Build.started -= OnBuildInput;
        IsLocked = true;
    }

    /// <summary>
    /// Keeps both Build actions, SkipDialog, Undocking and DashGamepad attached. IsLocked still
    /// becomes true, so movement and spider polling in Tick stop as well.
    /// </summary>
    public void LockAllExceptConstruction()
    {
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Resources.Take.started -= OnResourcesTake;
        PlayerInput.Resources.Drop.started -= OnResourcesDrop;
        PlayerInput.Interaction.Interact.started -= OnInteractionInteract;
        PlayerInput.Interaction.Quit.started -= OnInteractionQuit;
        PlayerInput.Turret.Shoot.started -= OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled -= OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started -= OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started -= OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started -= OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started -= OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started -= OnSpiderPlayerDeattaching;
        PlayerInput.ShopAbilities.RocketAbility.started -= OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started -= OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started -= OnUpDashAbility;
        PlayerInput.ShopAbilities.ShockWave.started -= OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started -= OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started -= TeslaCoilAbility;
        PlayerInput.RelicAbilities.HeroDash.performed -= OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started -= OnAimPush;
        PlayerInput.Targeting.Primary.canceled -= OnAimRelease;
        PlayerInput.Targeting.Alternative.started -= OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled -= OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started -= OnNextTab;
        PlayerInput.Navigation.TabPrev.started -= OnPrevTab;
        IsLocked = true;
    }

    /// <summary>
    /// Restores the same handler set LockAllExceptConstruction removed; keyboard and gamepad build
    /// were never detached, so they are not re-added here.
    /// </summary>
    public void UnlockAllExceptConstruction()
    {
        PlayerInput.Spider.ShopOpening.started += OnSpiderShopOpening;
        PlayerInput.Resources.Take.started += OnResourcesTake;
        PlayerInput.Resources.Drop.started += OnResourcesDrop;
        PlayerInput.Interaction.Interact.started += OnInteractionInteract;
        PlayerInput.Interaction.Quit.started += OnInteractionQuit;
        PlayerInput.Turret.Shoot.started += OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled += OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started += OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started += OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started += OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started += OnSpiderPlayerAttaching;
        PlayerInput.Spider.PlayerDeattaching.started += OnSpiderPlayerDeattaching;
        PlayerInput.ShopAbilities.RocketAbility.started += OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started += OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started += OnUpDashAbility;
        PlayerInput.ShopAbilities.ShockWave.started += OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started += OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started += TeslaCoilAbility;
        PlayerInput.RelicAbilities.HeroDash.performed += OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started += OnAimPush;
        PlayerInput.Targeting.Primary.canceled += OnAimRelease;
        PlayerInput.Targeting.Alternative.started += OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled += OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started += OnNextTab;
        PlayerInput.Navigation.TabPrev.started += OnPrevTab;
        IsLocked = false;
    }

    /// <summary>
    /// PlayerDeattaching is the spider handler left attached, together with SkipDialog, Undocking,
    /// DashGamepad and both Build actions.
    /// </summary>
    public void LockAllExceptQuitFromSpider()
    {
        PlayerInput.Spider.ShopOpening.started -= OnSpiderShopOpening;
        PlayerInput.Resources.Take.started -= OnResourcesTake;
        PlayerInput.Resources.Drop.started -= OnResourcesDrop;
        PlayerInput.Interaction.Interact.started -= OnInteractionInteract;
        PlayerInput.Interaction.Quit.started -= OnInteractionQuit;
        PlayerInput.Turret.Shoot.started -= OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled -= OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started -= OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started -= OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started -= OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started -= OnSpiderPlayerAttaching;
        PlayerInput.ShopAbilities.RocketAbility.started -= OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started -= OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started -= OnUpDashAbility;
        PlayerInput.ShopAbilities.ShockWave.started -= OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started -= OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started -= TeslaCoilAbility;
        PlayerInput.Targeting.Primary.started -= OnAimPush;
        PlayerInput.RelicAbilities.HeroDash.performed -= OnHeroDashRelic;
        PlayerInput.Targeting.Primary.canceled -= OnAimRelease;
        PlayerInput.Targeting.Alternative.started -= OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled -= OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started -= OnNextTab;
        PlayerInput.Navigation.TabPrev.started -= OnPrevTab;
        IsLocked = true;
    }

    /// <summary>
    /// Re-attaches the exact set LockAllExceptQuitFromSpider removed; PlayerDeattaching is not
    /// added again because that lock left it attached.
    /// </summary>
    public void UnlockAllExceptQuitFromSpider()
    {
        PlayerInput.Spider.ShopOpening.started += OnSpiderShopOpening;
        PlayerInput.Resources.Take.started += OnResourcesTake;
        PlayerInput.Resources.Drop.started += OnResourcesDrop;
        PlayerInput.Interaction.Interact.started += OnInteractionInteract;
        PlayerInput.Interaction.Quit.started += OnInteractionQuit;
        PlayerInput.Turret.Shoot.started += OnTurretShootStart;
        PlayerInput.Turret.Shoot.canceled += OnTurretShootFinish;
        PlayerInput.Turret.SwitchNext.started += OnTurretSwitchNext;
        PlayerInput.Turret.SwitchPrev.started += OnTurretSwitchPrev;
        PlayerInput.Spider.Docking.started += OnSpiderDocking;
        PlayerInput.Spider.PlayerAttaching.started += OnSpiderPlayerAttaching;
        PlayerInput.ShopAbilities.RocketAbility.started += OnRocketAbility;
        PlayerInput.ShopAbilities.DashDown.started += OnDashAbility;
        PlayerInput.ShopAbilities.DashUp.started += OnUpDashAbility;
        PlayerInput.ShopAbilities.ShockWave.started += OnShockWaveAbility;
        PlayerInput.ShopAbilities.Scanner.started += OnScannerAbility;
        PlayerInput.ShopAbilities.TeslaCoil.started += TeslaCoilAbility;
        PlayerInput.RelicAbilities.HeroDash.performed += OnHeroDashRelic;
        PlayerInput.Targeting.Primary.started += OnAimPush;
        PlayerInput.Targeting.Primary.canceled += OnAimRelease;
        PlayerInput.Targeting.Alternative.started += OnAimAlternativePush;
        PlayerInput.Targeting.Alternative.canceled += OnAimAlternativeRelease;
        PlayerInput.Navigation.TabNext.started += OnNextTab;
        PlayerInput.Navigation.TabPrev.started += OnPrevTab;
        IsLocked = false;
    }

    /// <summary>
    /// Field initializers run before the constructor body, so the constructor replaces this empty
    /// dictionary with the filled one.
    /// </summary>
    private Dictionary<string, InputAction> InputNames = new Dictionary<string, InputAction>();

    /// <summary>
    /// Holds lock names without duplicates, matched with exact, case-sensitive string comparison.
    /// It works on its own, separate from handler subscriptions: a name lock stays in force even
    /// after an Unlock* method re-attaches handlers.
    /// </summary>
    private List<string> InputLocked = new List<string>();
    /// <summary>
    /// Any string is accepted, including names not in InputNames; a name that no handler checks is
    /// stored but has no effect.
    /// </summary>
    public void LockByName(string inputName)
    {
        if (!InputLocked.Contains(inputName))
            InputLocked.Add(inputName);
    }

    /// <summary>
    /// List.Remove removes the first match and does nothing if the name is absent. Since LockByName
    /// never adds duplicates, one call fully unlocks the name.
    /// </summary>
    public void UnlockByName(string inputName)
    {
        InputLocked.Remove(inputName);
    }

    /// <summary>
    /// Locks every InputNames key not in keyNames, and with null it locks them all. Names already
    /// locked stay locked even if they appear in keyNames, so call UnlockAll first for an exact
    /// lock set.
    /// </summary>
    public void LockAllExcept(List<string> keyNames = null)
    {
        foreach (var input in InputNames)
        {
            // Example: keyNames = ["Turret_Shoot"] locks the other 27 keys, including
            // Spider_MovingUp and Spider_MovingDown, so Tick reports spider input as 0.
            if (keyNames != null && keyNames.Contains(input.Key))
                continue;
            LockByName(input.Key);
        }
        IsLocked = true;
    }
    
    /// <summary>
    /// Clears only the name list and the flag. Handlers detached by a Lock* method stay detached
    /// until the matching Unlock* method runs.
    /// </summary>
    public void UnlockAll()
    {
        InputLocked.Clear();
        IsLocked = false;
    }

    /// <summary>
    /// Formats the last polled movement vector using Unity's Vector2.ToString.
    /// </summary>
    public override string ToString()
    {
        return new Vector2(Horizontal, Vertical).ToString();
    }

    /// <summary>
    /// Toggles only the PlayerDeattaching subscription and leaves IsLocked unchanged. Passing false
    /// while the handler is already attached adds a second copy, so true and false calls should
    /// alternate.
    /// </summary>
    public void DeatachLockToggle(bool isLocked)
    {
        if(isLocked)
            PlayerInput.Spider.PlayerDeattaching.started -= OnSpiderPlayerDeattaching;
        else 
            PlayerInput.Spider.PlayerDeattaching.started += OnSpiderPlayerDeattaching;
    }
}
