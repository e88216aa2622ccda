/*
 * Interaction point for the turret: its trigger tracks whether a collider is in the zone, and
 * OnInteract and OnQuitInteract turn the assigned TurretEntity on or off and raise OnChangeState
 * with the new state. Init must assign the entity before either interact call, because both read
 * its State. Each call acts only when the state actually changes.
 */
using System;
using Physics;
using UnityEngine;
using Zenject;

public class TurretControlPoint : MonoBehaviour , ICollisionTriggerEnter , ICollisionTriggerExit
{
    [SerializeField] private Physics.Triggers.Trigger Trigger;

    [Inject] private IInteractInput Input;

    private bool IsPlayerInZone;

    public TurretEntity TurretEntity { get; private set; }
    /// <summary>
    /// Starts with an empty handler, so Invoke works with no subscribers.
    /// </summary>
    public event Action<bool> OnChangeState = e => { };

    private void Awake()
    {
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);
    }

    public void OnInteract()
    {
        if (!TurretEntity.State)
        {
            TurretEntity.SetActive(true);
            OnChangeState.Invoke(true);
        }
    }

    public void OnQuitInteract()
    {
        if (TurretEntity.State)
        {
            TurretEntity.SetActive(false);
            OnChangeState.Invoke(false);
        }
    }

    public void Init(TurretEntity turretEntity)
    {
        TurretEntity = turretEntity;
    }

    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        IsPlayerInZone = true;
    }

    void ICollisionTriggerExit.OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        IsPlayerInZone = false;
    }
}
