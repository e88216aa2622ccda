/*
 * Runs actions on Unity's main thread: any thread queues them with Dispatch, and Update on the one
 * kept instance drains the queue under the same lock each frame. Init callbacks receive the thread
 * that runs Awake.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class UnityThreadExecutor : MonoBehaviour
{
    private static UnityThreadExecutor Instance;

    private static Action<Thread> OnInitCallback;
    
    private Queue<Action> DispatchCollection = new Queue<Action>();

    private void Awake()
    {
        // Pending Init callbacks fire on every Awake, even a duplicate's, then clear; ones added
        // later wait for another Awake.
        OnInitCallback?.Invoke(Thread.CurrentThread);
        OnInitCallback = null;
        
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        
        DontDestroyOnLoad(gameObject);
    }

    public static void Init(Action<Thread> initCallback)
    {
        OnInitCallback += initCallback;
    }
    
    public static void Dispatch(Action action)
    {
        lock (Instance.DispatchCollection)
            Instance.DispatchCollection.Enqueue(action);
    }

    private void Update()
    {
        lock (DispatchCollection)
        {
            while (DispatchCollection.Count > 0)
            {
                DispatchCollection.Dequeue().Invoke();
            }
        }
    }
}
