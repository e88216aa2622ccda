/*
 * MonoBehaviour on the hub prefab that exposes its serialized spawn points, enemy paths and dome
 * collider. Awake makes the dome a trigger, and RenderClose raises OnCloseHub and then makes the
 * dome solid. Init wires the contact receiver so that each contact plays the damage sound at this
 * transform and returns the receiver produced by the supplied function.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HubView : MonoBehaviour
{
    [SerializeField] private SpawnTagPaths[] Paths;
    [SerializeField] private Collider2D ClosingCollder;
    [SerializeField] private List<EnemySpawnPoint> EnemySpawnPoints;
    [SerializeField] private HubContactReceiver Receiver;
    [SerializeField] private Spider Spider;

    [SerializeField] private AudioClipContext DamageHubContext;
    
    private Func<Vector3, IHealthReceiver> GetBlockFunc;

    public event Action OnCloseHub = () => { };

    public List<EnemySpawnPoint> SpawnPoints => EnemySpawnPoints;
    public Vector2 DomePosition => ClosingCollder.transform.position;
    public SpawnTagPaths[] EnemiesPaths => Paths;

    public Spider SpiderView => Spider;

    public void Init(Func<IHealthReceiver> getBlockFunc)
    {
        Receiver.Init(_ =>
        {
            AdvancedAudioManager.Play(DamageHubContext, new AudioContext(transform.position, true, transform), false);
            // The function is invoked on every contact, so the receiver is looked up fresh each
            // time rather than stored.
            return getBlockFunc();
        });
    }

    private void Awake()
    {
        ClosingCollder.isTrigger = true;
    }

    /// <summary>
    /// Tests against the collider's axis-aligned bounding box, so corners outside a round or
    /// rotated shape still count as inside.
    /// </summary>
    public bool CheckClosest(Vector3 position)
    {
        var collderBounds = ClosingCollder.bounds;
        return collderBounds.Contains(position);
    }

    public void RenderClose()
    {
        OnCloseHub();
        ClosingCollder.isTrigger = false;
    }
}
