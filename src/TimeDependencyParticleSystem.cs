/*
 * Stops and hides a particle system while the injected TimeEntity is paused. On resume, it
 * reactivates the object only if the system was playing when the pause began.
 */
using UnityEngine;
using Zenject;

[RequireComponent(typeof(ParticleSystem))]
public class TimeDependencyParticleSystem : MonoBehaviour
{
    [Inject] TimeEntity Time;
    ParticleSystem System;
    bool IsPlaying;
    float LastTime;
    
    void Awake()
    {
        System = GetComponent<ParticleSystem>();
        // Subscribed in Awake and removed in OnDestroy because pausing deactivates the GameObject,
        // which would end an OnEnable/OnDisable subscription.
        Time.OnPauseStateChanged += OnPauseStateChanged;
    }

    void OnPauseStateChanged(bool isPaused)
    {
        if (isPaused)
        {
            IsPlaying = System.isPlaying;
            if(!IsPlaying)
            {
                return;
            }

            System.Stop();
            LastTime = System.time;
            gameObject.SetActive(false);
            return;
        }

        // IsPlaying holds the state recorded at the last pause.
        if (!IsPlaying)
        {
            return;
        }

        gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        Time.OnPauseStateChanged -= OnPauseStateChanged; 
    }
}
