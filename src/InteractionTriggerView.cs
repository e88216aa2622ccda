/*
 * Base class for zones the player can interact with. Collision handlers are registered in Awake,
 * and interaction input is subscribed in Start; all are removed in OnDestroy, so subclass
 * overrides must call base. Masked colliders entering or leaving set IsInZone and toggle
 * ZoneObjects, and interaction input reaches OnInteract only while IsInZone is true.
 */
using System;
using System.Collections.Generic;
using Physics;
using UnityEngine;
using Zenject;

public abstract class InteractionTriggerView : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
{
    [SerializeField] private CollisionTriggerBase Trigger;
    [SerializeField] private LayerMask LayerMask;
    [SerializeField] protected GameObject ZoneObject;
    [SerializeField] protected List<GameObject> ZoneObjects;

    [Inject] protected PlayerInputSystemHandler Input;
    [Inject] protected InjectedCreatingPrefabsFactory PrefabsFactory;
    
    protected bool IsInZone;

    private void Awake()
    {
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);
    }

    protected virtual void Start()
    {
        Input.OnInteract += OnInteractInternal;

        // ZoneObjects may be null, so every loop over it is guarded.
        if (ZoneObjects != null)
        {
            for (int i = 0; i < ZoneObjects.Count; i++)
            {
                // Prompts start hidden until something enters the zone.
                ZoneObjects[i].SetActive(false);
            }
        }
    }

    private void OnInteractInternal()
    {
        // Input is global, so this gate keeps each zone's interaction to the player inside it.
        if (!IsInZone)
        {
            return;
        }
        
        OnInteract();
    }
    
    protected abstract void OnInteract();

    protected virtual void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);
        Input.OnInteract -= OnInteractInternal;
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!LayerMask.Contains(collision.gameObject.layer))
        {
            return;
        }

        OnEnterZone();
    }

    protected virtual void OnEnterZone()
    {
        if (ZoneObjects != null)
        {
            for (int i = 0; i < ZoneObjects.Count; i++)
            {
                ZoneObjects[i].SetActive(true);
            }
        }
        // No count of colliders is kept: any masked exit clears the flag, even if another masked
        // collider is still inside.
        IsInZone = true;
    }

    protected virtual void OnExitZone()
    {
        if (ZoneObjects != null)
        {
            for (int i = 0; i < ZoneObjects.Count; i++)
            {
                ZoneObjects[i].SetActive(false);
            }
        }
        IsInZone = false;
    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!LayerMask.Contains(collision.gameObject.layer))
        {
            return;
        }

        OnExitZone();
    }
}
