/*
 * Wraps one hub: it spawns the hub prefab, tracks whether the player is inside its dome, and
 * reacts when the hub's health dies. The constructor creates the view inactive. Generate then
 * activates it, sets the team, links the view's contact receiver back to this entity, and
 * subscribes to death. Death raises OnHubDestroyed, marks the hub destroyed and opens the
 * "DeathScreen" window. Call Tick each frame to raise the enter and exit events. Dispose removes
 * the death handler and destroys the view's GameObject.
 */
using System;
using System.Collections.Generic;
using Helpers;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

#nullable enable
public class HubEntity : IDisposable, IHealthReceiver
{
    public bool InHub { get; private set; }
    public bool IsDestroyed { get; private set; }
    
    private HubDescription Description { get; }

    public List<EnemySpawnPoint> EnemySpawnPoints => HubObject.SpawnPoints;

    /// <summary>
    /// Uses TransformPoint, so the exit point follows the view's current position, rotation and
    /// scale rather than the spawn position.
    /// </summary>
    public Vector3 StartDungeonPoint =>
        HubObject.transform.TransformPoint(Description.ExitPointLocalPosition);

    public Vector2 HubPosition => HubObject.DomePosition;
    public SpawnTagPaths[] EnemiesPaths => HubObject.EnemiesPaths;
    
    private readonly IDictionary<Vector3Int, BlockHubEntity> Blocks = new Dictionary<Vector3Int, BlockHubEntity>();

    /// <summary>
    /// Declared nullable, but it is initialised to an empty list and has no setter.
    /// </summary>
    public IList<IDragging>? DraggingObjects { get; } = new List<IDragging>();
    
    public event Action? OnHubDestroyed;
    public event Action OnEnterFirePosition = () => { };
    public event Action OnExitFirePosition = () => { };
    private HubView HubObject { get; }

    private Vector3 StartHubPoint { get; }

    public HubEntity(HubDescription hub, Vector3 startHubLocationPoint, InjectedCreatingPrefabsFactory InjectedCreatingPrefabsFactory)
    {
        Description = hub;
        Health = hub.HubHealthEntity;
        StartHubPoint = startHubLocationPoint;
        // The root is placed at StartHubPoint minus the entry offset, so with an unrotated,
        // unscaled root the prefab's entry point lands on the requested point. For example, start
        // (10,0,0) with entry (2,1,0) puts the root at (8,-1,0).
        HubObject = InjectedCreatingPrefabsFactory.Instantiate<HubView>(Description.Hub,
            (StartHubPoint - Description.EntryPointLocalPosition), Quaternion.identity, null);
        HubObject.gameObject.SetActive(false);
    }


    public void Generate()
    {
        HubObject.gameObject.SetActive(true);
        Team = Description.Team;

        // The view's contact receiver resolves every contact to this entity, so damage from the
        // hub's colliders goes to this entity's Health.
        HubObject.Init(() => this);

        // Health is subscribed only in play mode and only when the description supplies one.
        if (Health != null && Application.isPlaying)
        {
            Health.OnDeath += OnDeathHub;
        }
    }

    private void OnDeathHub(HealthChangeContext Obj)
    {
        // The handler detaches from the dying victim's health before it raises anything.
        Obj.Victim.Health.OnDeath -= OnDeathHub;
        OnHubDestroyed?.Invoke();
        IsDestroyed = true;
        Windows.Core.WindowsAggregator.SetWindow("DeathScreen", true);
    }

    public void Dispose()
    {
        Health.OnDeath -= OnDeathHub;
        if (HubObject && HubObject.gameObject)
        {
            Object.Destroy(HubObject.gameObject);
        }
    }

    /// <summary>
    /// Call every frame. Enter fires once, on the first frame the player is inside the dome bounds;
    /// exit fires once, on the first frame the player is outside again, and InHub is reset.
    /// </summary>
    public void Tick(Vector3 playerPosition)
    {
        if (HubObject.CheckClosest(playerPosition) && InHub == false)
        {
            OnEnterFirePosition.Invoke();
            InHub = true;
            return;
        }

        if (InHub && !HubObject.CheckClosest(playerPosition))
        {
            OnExitFirePosition.Invoke();
            InHub = false;
        }
    }

    /// <summary>
    /// The view's RenderClose turns the dome collider from a trigger into a solid collider.
    /// </summary>
    public void CloseHub()
    {
        HubObject.RenderClose();
    }

    public string Name => "HubEntity";

    /// <summary>
    /// Team stays null until Generate runs, while Health is assigned in the constructor.
    /// </summary>
    public TeamTag? Team { get; private set; }
    public HealthEntity? Health { get; private set; }
}
