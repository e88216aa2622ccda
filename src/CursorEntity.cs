/*
 * Shows a custom cursor as a prefab instance under a marker on its own canvas, and hides the
 * system pointer while the entity lives. Aim input updates a screen position, which UpdatePosition
 * projects onto the canvas to place the marker. Pause, input mode and spider status changes each
 * recompute visibility through UpdateVisible. CursorSettings maps tags to prefabs for Set and
 * Reset.
 */
using System;
using System.Threading.Tasks;
using Balance;
using UnityEngine;
using Zenject;
using Gameplay;

[Serializable]
public struct CursorData
{
    public CursorTag Tag;
    public GameObject Prefab;

    /// <summary>
    /// Needs both a tag and a prefab. A default CursorData has no prefab and fails, which is how
    /// Set falls back to EnableDefault.
    /// </summary>
    public bool IsValid => Tag && Prefab;
}

public class CursorSettings : BalanceObject
{
    public Canvas CursorCanvas;
    public CursorTag DefaultCursor;

    public CursorData[] Cursors;

    public CursorData Get(CursorTag tag)
    {
        for (var i = 0; i < Cursors.Length; i++)
        {
            if (Cursors[i].Tag == tag)
                return Cursors[i];
        }

        return default;
    }
}

public class CursorEntity : SessionEntityBase
{
    private CameraEntity CameraEntity;
    private CursorSettings Settings;
    private TimeEntity TimeEntity;
    private IAimInput AimInput;
    private Canvas Canvas;

    private Vector2 cursorPosition = Vector2.zero;
    private Vector2 aimDirection = Vector2.right;
    /// <summary>
    /// Subtracted before projecting in SetCursorWorldPosition, so the stored point lies 7 world
    /// units left of the given position.
    /// </summary>
    private Vector2 cursorPositionOffset = Vector2.right * 7;

    private CursorData CursorType;

    private Transform Marker;
    private GameObject CursorView;

    /// <summary>
    /// Screen pixels per second at full stick deflection. At 500, a 0.02 s frame moves the cursor
    /// 10 pixels.
    /// </summary>
    public float GamepadSensivity = 500;

    private bool IsVisible;
    private bool IsPaused;
    private InputMode inputMode;

    private SpiderEntity.SpiderStatus spiderStatus;

    public bool IsPointing { get; private set; }
    public bool IsOtherCursorInteractionLocked { get; private set; }

    public event Action OnReset;

    [Inject]
    public CursorEntity(CameraEntity cameraEntity, CursorSettings settings, TimeEntity time,
        IAimInput aimInput)
    {
        CameraEntity = cameraEntity;
        Settings = settings;
        AimInput = aimInput;
        TimeEntity = time;

        AimInput.OnAimInput += UpdateCursor;
        TimeEntity.OnPauseStateChanged += OnPauseStateChanged;

        InputModeUtil.OnInputModeChanged += OnInputModeChanged;
        inputMode = InputModeUtil.CurrentInputMode;

        Canvas = UnityEngine.Object.Instantiate(Settings.CursorCanvas);
        Canvas.worldCamera = CameraEntity.Camera;

        Marker = new GameObject("Cursor", typeof(RectTransform)).transform;
        Marker.SetParent(Canvas.transform);
        Marker.transform.localScale = Vector3.one;
        Marker.localPosition = Vector3.zero;

        cursorPosition = new Vector2(Screen.width / 2, Screen.height / 2);
        // EnableCustom does not set CursorType, so its Tag stays unset and a later
        // Set(DefaultCursor) still rebuilds the view. SetVisible(false) then hides the cursor
        // until an update shows it.
        EnableCustom(Settings.Get(Settings.DefaultCursor));
        SetVisible(false);

        Cursor.visible = false;
    }

    public override void Deinit(Action callback)
    {
        base.Deinit(callback);

        if (AimInput != null)
            AimInput.OnAimInput -= UpdateCursor;

        TimeEntity.OnPauseStateChanged -= OnPauseStateChanged;

        InputModeUtil.OnInputModeChanged -= OnInputModeChanged;

        Cursor.visible = true;
    }

    public void SetCursorWorldPosition(Vector2 pos)
    {
        cursorPosition = CameraEntity.Camera.WorldToScreenPoint(pos - cursorPositionOffset);
    }

    private void UpdateCursor(Vector2 value)
    {
        if (!CursorView)
            return;

        // A gamepad gives a velocity: it is scaled by sensitivity and frame time, added, clamped
        // to the screen, and kept as the aim direction. Mouse input is an absolute screen
        // position, and aimDirection keeps its last gamepad value.
        if (inputMode.IsGamepad())
        {
            var moveValue = value * GamepadSensivity * Time.deltaTime;
            cursorPosition += moveValue;

            cursorPosition = new Vector2(Mathf.Clamp(cursorPosition.x, 0, Screen.width),
                Mathf.Clamp(cursorPosition.y, 0, Screen.height));

            aimDirection = value;
        }
        else
        {
            cursorPosition = value;
        }

        UpdatePosition(cursorPosition);
        UpdateVisible();
    }

    public void Reset()
    {
        // Switches back to the configured default cursor unless it is already the current one.
        Set(Settings.DefaultCursor);
        OnReset?.Invoke();
    }

    public Vector2 GetCursorWorldPosition()
    {
        return Marker.position;
    }

    public Vector2 GetAimDirection()
    {
        return aimDirection;
    }

    private void UpdatePosition(Vector2 position)
    {
        if (CursorView)
        {
            var pos = Canvas.GetWorldPositionFromScreen(position);
            pos.z = 0;
            Marker.position = pos;

            pos = Marker.localPosition;
            pos.z = 0;
            Marker.localPosition = pos;
        }
    }

    public void Set(CursorTag tag)
    {
        // Compares with the last tag passed to Set. An unknown tag stores default data, so Tag
        // becomes unset and repeating that tag runs again.
        if (CursorType.Tag == tag)
            return;

        CursorType = Settings.Get(tag);

        if (CursorType.IsValid)
            EnableCustom(CursorType);
        else
            EnableDefault();
    }

    private void UpdateVisible()
    {
        // With a gamepad the cursor hides while paused and otherwise follows the spider status;
        // statuses not listed leave it as it is. With a mouse it is shown whenever hidden, even
        // while paused.
        if (inputMode.IsGamepad())
        {
            if (IsPaused)
            {
                SetVisible(false);
                return;
            }

            switch (spiderStatus)
            {
                case SpiderEntity.SpiderStatus.Mobilized:
                case SpiderEntity.SpiderStatus.Immobilized:
                case SpiderEntity.SpiderStatus.CanDocking:
                case SpiderEntity.SpiderStatus.Docking:
                case SpiderEntity.SpiderStatus.Undocking:
                    SetVisible(true);
                    break;

                case SpiderEntity.SpiderStatus.Waiting:
                case SpiderEntity.SpiderStatus.WaitingInSpider:
                    SetVisible(false);
                    break;
            }
        }
        else
        {
            if (!IsVisible)
                SetVisible(true);
        }

    }

    /// <summary>
    /// The view changes at once, but this call is async void and writes the lock flag only after
    /// its own 100 ms delay. With rapid toggles, the call that finishes last sets the flag.
    /// </summary>
    public async void SetVisible(bool state)
    {
        IsVisible = state;
        if (CursorView)
            CursorView.SetActive(IsVisible);

        await Task.Delay(100); 

        IsOtherCursorInteractionLocked = state;
    }

    private void EnableCustom(CursorData data)
    {
        if (CursorView)
            UnityEngine.Object.Destroy(CursorView);

        Marker.transform.localScale = Vector3.one;
        Marker.localPosition = Vector3.zero;

        CursorView = UnityEngine.Object.Instantiate(data.Prefab, Marker);
        SetVisible(true);
    }

    private void EnableDefault()
    {
        // The instance is destroyed and the cursor marked hidden. Once the destroy takes effect,
        // UpdateCursor ignores input until a tag with a prefab is set.
        if (CursorView)
            UnityEngine.Object.Destroy(CursorView);

        SetVisible(false);
    }

    public void UpdateSpiderStatus(SpiderEntity.SpiderStatus status)
    {
        spiderStatus = status;

        UpdateVisible();
    }

    private void OnPauseStateChanged(bool value)
    {
        IsPaused = value;

        UpdateVisible();
    }

    private void OnInputModeChanged(InputMode value)
    {
        inputMode = value;

        UpdateVisible();
    }
}
