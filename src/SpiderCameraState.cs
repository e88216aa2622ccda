/*
 * Picks the spider camera description from the spider's status and whether a wave or boss is
 * active, and hands it to the camera through start and end events. Awake fills a table of twelve
 * descriptions, keyed by status plus a time offset, and injects the spider or player entity into
 * descriptions that need one. OnEnable subscribes to spider status, wave and boss events. Each
 * change ends the current description before starting the new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Gameplay;

public class SpiderCameraState : MonoBehaviour, ICameraTrigger
{
    /// <summary>
    /// Default no-op handlers let these fire with no subscribers.
    /// </summary>
    public event Action<CameraDescriptionBase> OnTriggerStart = a => { };
    public event Action<CameraDescriptionBase> OnTriggerEnd = a => { };

    [Header("Stationary state with player")]
    [SerializeField]
    private CameraDescriptionBase ImmobilizedSpiderState;
    [SerializeField]
    private CameraDescriptionBase ImmobilizedBattleSpiderState;

    [Space]
    [Header("Docking state")]
    [SerializeField]
    private CameraDescriptionBase DockingSpiderState;
    [SerializeField]
    private CameraDescriptionBase DockingSpiderBattleState;

    [Space]
    [Header("Undocking state")]
    [SerializeField]
    private CameraDescriptionBase UndockingSpiderState;
    [SerializeField]
    private CameraDescriptionBase UndockingSpiderBattleState;

    [Space]
    [Header("Mobile state")]
    [SerializeField]
    private CameraDescriptionBase MobilizedSpiderState;
    [SerializeField]
    private CameraDescriptionBase MobilizedBattleSpiderState;

    [Space]
    [Header("The player in the mine")]
    [SerializeField]
    private CameraDescriptionBase WaitingSpiderState;
    [SerializeField]
    private CameraDescriptionBase WaitingBattleSpiderState;

    [Space]
    [Header("The player in the spider")]
    [SerializeField]
    private CameraDescriptionBase WaitingIntoSpiderState;
    [SerializeField]
    private CameraDescriptionBase WaitingIntoSpiderBattleState;

    [Inject]
    private PlayerEntity Player;
    [Inject]
    private SpiderEntity Spider;
    [Inject]
    private FoeEntity Foe;
    [Inject]
    private BossEntity Boss;

    /// <summary>
    /// Set by Inject and used again in OnDestroy to unregister.
    /// </summary>
    private CameraEntity Camera;

    /// <summary>
    /// The description last started; SetCamera ends it before starting the next.
    /// </summary>
    private CameraDescriptionBase CurrentCameraDescription;

    /// <summary>
    /// Filled in Awake; SetCamera ignores keys missing here.
    /// </summary>
    IDictionary<SpiderCamera, CameraDescriptionBase> CameraDescriptions = new Dictionary<SpiderCamera, CameraDescriptionBase>();

    /// <summary>
    /// Registers with the camera and starts on the mobile day description. It is recorded as current,
    /// so the first SetCamera call sends the end event for this start.
    /// </summary>
    [Inject]
    private void Inject(CameraEntity camera)
    {
        Camera = camera;
        Camera.AddTrigger(this);
        CurrentCameraDescription = MobilizedSpiderState;
        OnTriggerStart(MobilizedSpiderState);
    }

    /// <summary>
    /// Unknown keys leave the camera as it is. The bool test skips the end event when no
    /// description is current.
    /// </summary>
    private void SetCamera(SpiderCamera cameraState)
    {
        if (!CameraDescriptions.ContainsKey(cameraState))
        {
            return;
        }

        if (CurrentCameraDescription)
        {
            OnTriggerEnd(CurrentCameraDescription);
        }

        CurrentCameraDescription = CameraDescriptions[cameraState];
        OnTriggerStart(CurrentCameraDescription);
    }

    private void Awake()
    {
        CameraDescriptions.Add(SpiderCamera.ImmobilizedSpiderDay, ImmobilizedSpiderState);
        CameraDescriptions.Add(SpiderCamera.ImmobilizedSpiderNight, ImmobilizedBattleSpiderState);
        CameraDescriptions.Add(SpiderCamera.MobilizedSpiderDay, MobilizedSpiderState);
        CameraDescriptions.Add(SpiderCamera.MobilizedSpiderNight, MobilizedBattleSpiderState);
        CameraDescriptions.Add(SpiderCamera.DockingSpiderDay, DockingSpiderState);
        CameraDescriptions.Add(SpiderCamera.DockingSpiderNight, DockingSpiderBattleState);
        CameraDescriptions.Add(SpiderCamera.UndockingSpiderDay, UndockingSpiderState);
        CameraDescriptions.Add(SpiderCamera.UndockingSpiderNight, UndockingSpiderBattleState);
        CameraDescriptions.Add(SpiderCamera.WaitingSpiderDay, WaitingSpiderState);
        CameraDescriptions.Add(SpiderCamera.WaitingSpiderNight, WaitingBattleSpiderState);
        CameraDescriptions.Add(SpiderCamera.WaitingIntoSpiderDay, WaitingIntoSpiderState);
        CameraDescriptions.Add(SpiderCamera.WaitingIntoSpiderNight, WaitingIntoSpiderBattleState);

        // Spider or player descriptions get the matching injected entity; a type that matches both
        // receives both.
        foreach (var a in CameraDescriptions.Values)
        {
            if (a is SpiderCameraDescription spiderDescription)
            {
                spiderDescription.Inject(Spider);
            }

            if (a is PlayerCameraDescription playerDescription)
            {
                playerDescription.Inject(Player);
            }
        }
    }

    private void OnDestroy()
    {
        Camera.RemoveTrigger(this);
    }

    /// <summary>
    /// These subscriptions pair with OnDisable, so a disabled object ignores status and wave
    /// changes.
    /// </summary>
    private void OnEnable()
    {
        Spider.OnChangeStatus += OnChangeSpiderStatus;

        Foe.OnWaveSpawned += OnChangeWaveState;
        Boss.OnBossSpawnedStateChange += OnChangeWaveState;
    }

    private void OnDisable()
    {
        Spider.OnChangeStatus -= OnChangeSpiderStatus;

        Foe.OnWaveSpawned -= OnChangeWaveState;
        Boss.OnBossSpawnedStateChange -= OnChangeWaveState;
    }

    /// <summary>
    /// state is the event's "active" flag: true selects the night (battle) set, false falls back to
    /// whether any wave or boss is still active.
    /// </summary>
    private void OnChangeWaveState(bool state)
    {
        var status = Spider.CurrentStatus;

        // CanDocking has no camera of its own and uses the Mobilized one.
        if (status == SpiderEntity.SpiderStatus.CanDocking)
        {
            status = SpiderEntity.SpiderStatus.Mobilized;
        }

        // Example: a boss despawns (state false) while a wave is still up, so GetTime still
        // returns Night.
        SetState(status, state ? TimeState.Night : GetTime());
    }

    private void OnChangeSpiderStatus(SpiderEntity.SpiderStatus status)
    {
        if (status == SpiderEntity.SpiderStatus.CanDocking)
        {
            status = SpiderEntity.SpiderStatus.Mobilized;
        }

        SetState(status, GetTime());
    }

    /// <summary>
    /// Adds the time offset to the status value: status n gives 101+n by day and 201+n by night.
    /// For example, n = 2 at night gives 203, MobilizedSpiderNight. Sums with no table entry do
    /// nothing.
    /// </summary>
    private void SetState(SpiderEntity.SpiderStatus status, TimeState time)
    {
        SetCamera((SpiderCamera)((int)status+ (int)time));
    }

    /// <summary>
    /// Night while either a wave or the boss is spawned; otherwise Day.
    /// </summary>
    private TimeState GetTime()
    {
        if (Foe.WaveSpawned || Boss.IsSpawned)
        {
            return TimeState.Night;
        }

        return TimeState.Day;
    }

    /// <summary>
    /// Day keys run 101–106 and night keys 201–206, so a status value from 0 to 5 plus a TimeState
    /// lands on one of them.
    /// </summary>
    private enum SpiderCamera
    {
        ImmobilizedSpiderDay = 102,
        ImmobilizedSpiderNight = 202,

        MobilizedSpiderDay = 103,
        MobilizedSpiderNight = 203,

        DockingSpiderDay = 104,
        DockingSpiderNight = 204,

        UndockingSpiderDay = 105,
        UndockingSpiderNight = 205,

        WaitingSpiderDay = 101,
        WaitingSpiderNight = 201,


        WaitingIntoSpiderDay = 106,
        WaitingIntoSpiderNight = 206,
    }

    /// <summary>
    /// Offsets added to a status value; the gap of 100 keeps day and night keys apart.
    /// </summary>
    private enum TimeState
    {
        Day = 101,
        Night = 201,
    }
}
