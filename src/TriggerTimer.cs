/*
 * Starts a single timer when a collider on the player layers enters the given trigger, then
 * invokes OnTimeEnd after Time seconds.
 */
using System;
using System.Collections;
using Physics;
using UnityEngine;
using UnityEngine.Events;

public class TriggerTimer : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField] CollisionTriggerBase Trigger;
    [SerializeField] float Time;
    [SerializeField] UnityEvent OnTimeEnd;
    [SerializeField] LayerMask PlayerLayer;
    bool TimerStarted;
    
    void Start()
    {
        // Registers this component as the trigger's enter handler; OnDestroy removes it.
        Trigger.SetHandlerEnter(this);
    }

    void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!PlayerLayer.Contains(collision.gameObject.layer))
        {
            return;
        }

        // While a timer runs, further entries are ignored, so only one timer exists at a time.
        if(TimerStarted)
        {
            return;
        }

        TimerStarted = true;
        StartCoroutine(TimerCoroutine());
    }

    IEnumerator TimerCoroutine()
    {
        // WaitForSeconds uses scaled time, so the timer stalls while timeScale is zero.
        yield return new WaitForSeconds(Time);
        OnTimeEnd.Invoke();
        // Cleared after the event so a later entry can start a new timer.
        TimerStarted = false;
    }
}
