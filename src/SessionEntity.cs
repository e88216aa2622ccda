/*
 * Coordinates session parts that may initialize asynchronously. Each entity reports readiness
 * through a callback. SessionEntitiesInitable counts those reports, and once every registered
 * entity has answered it runs the waiting init callbacks, hooks the time entity's tick and day-end
 * events and calls PostInit on each entity. SessionEntitiesRegisterHandler feeds locally bound
 * entities into that container, and SessionEntity, built by its factory, delegates its Init and
 * Deinit to it.
 */
using System;
using System.Collections.Generic;

using Zenject;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;
using Gameplay;

/// <summary>
/// Init and Deinit report completion through their callback, which may run later. The container
/// ticks an entity only while its IsInited is true.
/// </summary>
public interface ISessionEntity
{
    bool IsInited { get; }

    void Init(Action callBack);
    void PostInit();
    void Deinit(Action callback);
    void Tick();
}

public class SessionEntityBase : ISessionEntity
{
    public bool IsInited { get; protected set; }
    
    /// <summary>
    /// Completes at once, setting the flag before the callback so the entity already counts as
    /// initialized when the container counts reports.
    /// </summary>
    public virtual void Init(Action callBack)
    {
       IsInited = true;
       callBack.Invoke();
    }

    public virtual void PostInit()
    {
       
    }

    public virtual void Deinit(Action callback)
    {
        IsInited = false;
        callback.Invoke();
    }

    public virtual void Tick()
    {
    }
}

public class SessionEntitiesInitable : IDisposable
{
    [Inject] private TimeEntity TimeEntity;

    public bool IsInited { get; private set; }
    
    private IList<ISessionEntity> Entities = new List<ISessionEntity>();
    private IList<IDayNotifier> DayNotifiers = new List<IDayNotifier>();

    private Action OnInit;
    private Action OnDeinit;
    /// <summary>
    /// Counts init reports minus deinit reports, and is compared with Entities.Count to detect full
    /// readiness.
    /// </summary>
    private int CurrentInitedEntities;

    /// <summary>
    /// If everything is already initialized the callback runs at once; otherwise it waits in OnInit
    /// until the last entity reports.
    /// </summary>
    public void Init(Action callback)
    {
        if(callback == null)
            return;
        
        if (IsInited)
        {
            callback.Invoke();
            return;
        }

        OnInit += callback;
    }

    public void Deinit(Action callback)
    {
        if(callback == null)
            return;
        
        if (!IsInited)
        {
            callback.Invoke();
            return;
        }
        
        // Removes every entity through RemoveEntity, then calls back as soon as those calls
        // return.
        RemoveEntity(Entities.ToArray());
        callback.Invoke();
    }

    public void Tick()
    {
        foreach (ISessionEntity entity in Entities)
        {
            if (entity.IsInited)
                entity.Tick();
        }
    }

    public void DayEnded(int day)
    {
        foreach (var dayNotifier in DayNotifiers)
        {
            dayNotifier.DayEnded(day);
        }
    }

    public void ImplementEntity(params ISessionEntity[] entities)
    {
        // Skips entities already registered, then inits every registered entity not yet
        // initialized; day notifiers are collected only at that point.
        Entities.AddRange(entities.Where(x => !Entities.Contains(x)));
        foreach (var entity in Entities)
        {
            if (!entity.IsInited)
            {
                entity.Init(OnInitedEntity);

                if (entity is IDayNotifier notifier)
                    DayNotifiers.Add(notifier);
            }
        }
    }

    public void RemoveEntity(params ISessionEntity[] entities)
    {
        foreach (ISessionEntity entity in entities)
        {
            // The time entity stays in the list but is still deinited and dropped from the day
            // notifiers.
            if(entity != TimeEntity)
                Entities.Remove(entity);
            
            entity.Deinit(OnDeinitedEntity);
            
            if (entity is IDayNotifier notifier)
                DayNotifiers.Remove(notifier);
        }
    }

    private void OnInitedEntity()
    {
        // For example, with three registered entities the third report makes the count 3 and
        // completes setup.
        CurrentInitedEntities++;

        if (Entities.Count == 1)
            return;
        
        if (CurrentInitedEntities >= Entities.Count )
        {
            // OnInit runs once, before IsInited is set, and PostInit runs after tick and day
            // subscriptions are added.
            OnInit?.Invoke();
            OnInit = null;
            IsInited = true;
            TimeEntity.OnTick += Tick;
            TimeEntity.OnDayEnded += DayEnded;

            foreach (ISessionEntity entity in Entities)
            {
                entity.PostInit();
            }
        }
    }
    
    private void OnDeinitedEntity()
    {
        // When the count drops to zero, the tick and day-end subscriptions are removed and
        // IsInited is cleared.
        CurrentInitedEntities--;

        if (CurrentInitedEntities <= 0)
        {
            OnDeinit?.Invoke();
            IsInited = false;
            TimeEntity.OnTick -= Tick;
            TimeEntity.OnDayEnded -= DayEnded;
        }
    }

    public void Dispose()
    {
        OnInit = null;
        OnDeinit = null;
        Entities.Clear();
    }
}

/// <summary>
/// Zenject lifecycle hook: Initialize registers the entities bound in the local context with the
/// shared container, and Dispose removes them again.
/// </summary>
public class SessionEntitiesRegisterHandler : IInitializable, IDisposable
{
    private readonly List<ISessionEntity> Entities;
    private readonly SessionEntitiesInitable InitableContainer;

    public SessionEntitiesRegisterHandler([Inject(Source = InjectSources.Local)] List<ISessionEntity> entities,
        SessionEntitiesInitable initableContainer)
    {
        Entities = entities;
        InitableContainer = initableContainer;
    }

    public void Initialize()
    {
       InitableContainer.ImplementEntity(Entities.ToArray());
    }

    public void Dispose()
    {
        InitableContainer.RemoveEntity(Entities.ToArray());
    }
}

public class SessionEntity
{
    public bool IsInited => InitableContainer.IsInited;
    
    private TimeEntity TimeEntity;
    private SessionEntitiesInitable InitableContainer;
    private WorldEntity World;
    private UnitDrillingEntity Drill;
    private CameraEntity Camera;
    private PlayerWalletEntity PlayerWallet;
    private TurretEntity Turret;
    private PlayerEntity Player;
    private FoeEntity Foe;

    public SessionEntity(TimeEntity timeEntity, SettingsContainer settings,
        IMovementInput movement, IInteractInput interact, ITakingInput tacking)
    {
    }
    
    public void Load(string key, Action callBack)
    {
        Init(callBack);
    }

    /// <summary>
    /// Without isDeinitSession the callback runs at once; with it, completion comes through Deinit.
    /// </summary>
    public void Save(string key, Action callBack, bool isDeinitSession = false)
    {
        if (isDeinitSession)
        {
            Deinit(callBack);
            return;
        }
        
        callBack.Invoke();
    }

    /// <summary>
    /// Hooks the container's Tick to the time entity before asking the container to report
    /// readiness through callBack.
    /// </summary>
    public void Init(Action callBack)
    {
        TimeEntity.OnTick += InitableContainer.Tick;
        InitableContainer.Init(callBack);
    }

    public void Deinit(Action deinitCallback)
    {
        TimeEntity.OnTick -= InitableContainer.Tick;
        InitableContainer.Deinit(deinitCallback);
    }

    public class SessionEntityFactory : IFactory<SessionEntity>
    {
        private DiContainer Container;
        private SessionEntity CurrentInstance;
        private TimeEntity TimeEntity;
        private SettingsContainer Settings;
        private IMovementInput Movement;
        private IInteractInput Interact;
        private ITakingInput Taking;

        [Inject]
        public SessionEntityFactory(DiContainer container, TimeEntity timeEntity, SettingsContainer settings,
            IMovementInput movement, IInteractInput interactInput, ITakingInput takingInput)
        {
            Movement = movement;
            Interact = interactInput;
            Taking = takingInput;
            Container = container;
            TimeEntity = timeEntity;
            Settings = settings;
            Debug.Log("Factory install: " + container.HasBinding<Factory>());
        }

        /// <summary>
        /// Later calls return the first created instance. A new instance is injected and bound in
        /// the container so it can be resolved afterwards.
        /// </summary>
        public SessionEntity Create()
        {
            if (CurrentInstance != null)
                return CurrentInstance;

            CurrentInstance = new SessionEntity(TimeEntity, Settings, Movement, Interact, Taking);
            Container.Inject(CurrentInstance);
            Container.BindInterfacesAndSelfTo<SessionEntity>().FromInstance(CurrentInstance);
            return CurrentInstance;
        }
    }

    public class Factory : Zenject.PlaceholderFactory<SessionEntity>
    {
    }
}
