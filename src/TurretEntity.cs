/*
 * Session-level owner of the player's turrets. Init looks up the scene's TurretPoint, retrying
 * each frame until one exists. It then creates the starting turret, binds the control point and
 * subscribes to aim, shoot and switch input. Input handlers act only while State is on and time is
 * not paused. Tick forwards to the current turret once a short activation delay has passed and
 * input is unlocked. Switching hides and cleans the old turret, then shows the next one
 * asynchronously, and talents go to the first turret whose description lists them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class TurretEntity : SessionEntityBase, ITalentContainer
{
    /// <summary>
    /// 10e-3 is 0.01 s, the wait after SetActive(true) before the turret is ticked.
    /// </summary>
    private const float ActivateTurretAttackDelay = 10e-3f;

    private int CurrentTurretId;

    private TalentInjector TalentInjector;
    private CursorEntity CursorEntity;
    private TurretPoint TurretPoint;
    private TurretSettings Settings;
    private PlayerEntity Player;
    private TimeEntity TimeEntity;
    private ITurretInput Input;
    private float Angle;
    private float PrevMoveInput;
    private float FinishActivationTime;
    private float TurretMovingStartTime;

    private CancellationTokenSource TurretMovingToken;

    private List<ITurret> Turrets = new List<ITurret>();
    private List<TalentDescription> TalentsInternal = new List<TalentDescription>();

    public event Action<bool> OnTurretStateChanged;
    public event Action<TurretDescription> OnSwitchTurret;
    public event Action OnTurretQuantityChanged = () => { };

    public bool IsCanSwitchTurret { get; set; } = true;

    public ITurret Turret { get; private set; }
    public bool SwitchingProcess { get; private set; }
    
    public int TurretsQuantity => Turrets.Count;

    private bool TurretActivationCompleted => FinishActivationTime < Time.timeSinceLevelLoad;

    public PlayerEntity PlayerEntity => Player;

    public bool State { get; private set; }

    public List<TalentDescription> Talents => TalentsInternal;

    [Inject]
    public TurretEntity(
        PlayerEntity player,
        ITurretInput input,
        TurretSettings settings,
        CursorEntity cursorEntity,
        TimeEntity timeEntity,
        TalentInjector talentInjector)
    {
        Player = player;
        Input = input;
        Settings = settings;
        CursorEntity = cursorEntity;
        TimeEntity = timeEntity;
        TalentInjector = talentInjector;
    }

    public void SetActive(bool value)
    {
        // Repeated calls with the same value return early, so OnTurretStateChanged fires only on a
        // real change.
        if (State == value)
            return;
        if (value)
            FinishActivationTime = Time.timeSinceLevelLoad + ActivateTurretAttackDelay;
        else
        {
            // Deactivation stops the moving sound regardless of its minimum time. It also calls
            // ForceCleanUp, which makes the railgun release its shot and the stakes thrower drop
            // its charge.
            StopTurretMovingSound(forced: true);
            Turret?.ForceCleanUp();
        }
        State = value;

        OnTurretStateChanged?.Invoke(State);
    }

    public override void Init(Action callBack)
    {
        OnChangeGameZone();
        base.Init(callBack);
    }

    /// <summary>
    /// As async void, Init does not wait here, so base.Init completes while Turret is still null
    /// until a TurretPoint is found.
    /// </summary>
    private async void OnChangeGameZone()
    {
        TurretPoint = UnityEngine.Object.FindObjectOfType<TurretPoint>();
        while (!TurretPoint)
        {
            await Task.Yield();
            TurretPoint = UnityEngine.Object.FindObjectOfType<TurretPoint>();
        }

        // The starting turret is created active; turrets added later default to inactive.
        Turret = AddTurret(Settings.StartingTurret, state: true);
        OnSwitchTurret?.Invoke(Turret.Description);
        // The first TurretControlPoint in the scene receives this entity, which its interact calls
        // depend on.
        UnityEngine.Object.FindObjectOfType<TurretControlPoint>().Init(this);
        Input.OnAimInput += OnRotateInput;
        Input.OnShootStart += OnShootStart;
        Input.OnShootFinish += OnShootFinish;
        Input.OnSwitchTurret += TrySwitchTurret;
        // With the unlock-all cheat, every configured turret not already owned is added, marked
        // unlocked and has its talent branch opened.
        if (ShortAccess.Cheats.CheatUnlockAllTurrets)
        {
            for (int i = 0; i < Settings.Turrets.Count; i++)
            {
                if (!Turrets.Exists(t => t.Description == Settings.Turrets[i]))
                {
                    AddTurret(Settings.Turrets[i]);
                    Settings.Turrets[i].IsUnlocked = true;
                    TalentInjector.OpenBranch(Settings.Turrets[i].TalentBranch);
                }
            }
        }
    }

    public override void Deinit(Action callback)
    {
        State = false;

        Input.OnAimInput -= OnRotateInput;
        Input.OnShootStart -= OnShootStart;
        Input.OnShootFinish -= OnShootFinish;
        Input.OnSwitchTurret -= TrySwitchTurret;

        base.Deinit(callback);
        for (int i = 0; i < Turrets.Count; i++)
            Turrets[i].Dispose();
    }

    public ITurret AddTurret(TurretDescription description, bool state = false)
    {
        ITurret turret = description.Create(TurretPoint);
        turret.SetActive(state);
        Turrets.Add(turret);
        // Each new turret's talents are appended to the list exposed as Talents.
        TalentsInternal.AddRange(turret.Description.Talents);
        OnTurretQuantityChanged();

        return turret;
    }

    public bool HasTurret(TurretDescription turret) => Turrets.Exists(t => t.Description == turret);

    public override void Tick()
    {
        // While input is locked, the current turret is cleaned up every frame and is not ticked.
        if (Input.IsLocked && Turret != null)
            Turret.CleanUp();
        if (State && TurretActivationCompleted && !Input.IsLocked)
            Turret?.Tick();
    }

    private void OnRotateInput(Vector2 input)
    {
        if (!State || TimeEntity.IsPaused)
            return;

        // Angle from the turret point to the cursor, signed against Vector2.left, so a cursor
        // straight to the left gives 0.
        float targetAngle = Vector2.SignedAngle(CursorEntity.GetCursorWorldPosition() - (Vector2)TurretPoint.transform.position, Vector2.left);
        // Skips rotation when already on target, or when already at the plus or minus MovingAngle
        // limit with the target further outside it. The moving sound is then asked to stop,
        // subject to its minimum play time.
        if (Math.Abs(targetAngle - Angle) < float.Epsilon || (Angle >= Turret.Description.MovingAngle && targetAngle > Angle || Angle <= -Turret.Description.MovingAngle && targetAngle < Angle))
        {
            StopTurretMovingSound();
            return;
        }

        float currentAngle = targetAngle;
        // Turns by at most MovingSpeed times deltaTime toward the target and snaps when closer. At
        // 90°/s and 0.02 s, a 10° gap moves 1.8°, while a 1° gap lands exactly.
        float distance = Math.Abs(targetAngle - Angle);
        if (distance > 0)
        {
            float moveLenght = (targetAngle > Angle ? 1 : -1) * Turret.MovingSpeed * Time.deltaTime;
            if (Math.Abs(moveLenght) < distance)
                currentAngle = Angle + moveLenght;
        }

        // The clamp keeps the turret within plus or minus MovingAngle even when the cursor lies
        // beyond it.
        Angle = Mathf.Clamp(currentAngle, -Turret.Description.MovingAngle, Turret.Description.MovingAngle);

        Turret.UpdatePosition(Angle);
        StartTurretMovingSound();
    }

    private void OnShootStart()
    {
        if (!State || TimeEntity.IsPaused)
            return;

        Turret.ShootStart();
    }

    private void OnShootFinish()
    {
        if (!State || TimeEntity.IsPaused)
            return;

        Turret.ShootFinish();
    }

    private void TrySwitchTurret(int input)
    {
        // Switching needs an active entity, more than one turret and no switch in progress. The
        // current turret must also allow it (the cluster launcher refuses mid-burst), and
        // IsCanSwitchTurret must be set.
        if (!State || Turrets.Count == 1 || SwitchingProcess || !Turret.CanSwitch || !IsCanSwitchTurret)
            return;

        // Wraps the index: with 3 turrets, 2 + 1 gives 0, and 0 − 1 gives −1, which becomes the
        // last index, 2.
        int newState = (CurrentTurretId + input) % Turrets.Count;
        CurrentTurretId = newState < 0 ? Turrets.Count - 1 : newState;

        Switch(Turrets[CurrentTurretId]);
    }

    /// <summary>
    /// SwitchingProcess blocks further switches across the awaits. The old turret is hidden,
    /// deactivated and cleaned before the new one takes the stored Angle, so it appears aimed where
    /// the last one was.
    /// </summary>
    private async void Switch(ITurret turret)
    {
        AdvancedAudioManager.Play(Settings.TurretSwitchSound);
        SwitchingProcess = true;

        await Turret.Hide();
        Turret.SetActive(false);
        Turret.CleanUp();
        Turret = turret;

        Turret.UpdatePosition(Angle);

        // If switching was disabled during the hide, the new turret becomes current but stays
        // inactive and unshown.
        if (IsCanSwitchTurret)
        {
            Turret.SetActive(true);
            await Turret.Show();
        }

        OnSwitchTurret?.Invoke(turret.Description);
        Log.i($"Current {Turret.Description.Name}");

        SwitchingProcess = false;
    }

    /// <summary>
    /// Shifts the current turret through the int overload of UpdatePosition; the player state view
    /// uses this to slide the turret in and out.
    /// </summary>
    public void Move(int customRadus) => Turret.UpdatePosition(customRadus);

    private void StartTurretMovingSound()
    {
        if (TurretMovingToken == null)
        {
            TurretMovingToken = new CancellationTokenSource();
            TurretMovingStartTime = Time.timeSinceLevelLoad;
            // A new token is created per moving spell, and StopTurretMovingSound uses it to cancel
            // the sound.
            AdvancedAudioManager.Play(Settings.TurretMovingSound, default, true, TurretMovingToken);
        }
    }

    private void StopTurretMovingSound(bool forced = false)
    {
        if (TurretMovingToken != null)
        {
            // Unless forced, the sound stops only after it has played longer than
            // TurretMovingSoundMinTime, so short pauses in aiming do not cut it off.
            if (forced || Time.timeSinceLevelLoad - TurretMovingStartTime > Settings.TurretMovingSoundMinTime)
            {
                TurretMovingToken.Cancel();
                TurretMovingToken = null;
            }
        }
    }

    void ITalentContainer.SetTalent(TalentDescription talent)
    {
        for (int i = 0; i < Turrets.Count; i++)
        {
            ITurret turret = Turrets[i];
            if (turret.Description.Talents.Contains(talent))
            {
                turret.SetParameters(talent.Params);
                // Only the first turret whose talents contain this one receives the parameters.
                break;
            }
        }
    }
}
