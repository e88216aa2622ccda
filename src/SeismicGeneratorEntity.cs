/*
 * Controls one seismic generator. It follows its view's pick, drop, spider-exit and spawner events
 * to decide when it is active. Taking it from the spawner starts a lifetime loop that counts time
 * only while the generator is not held. That loop periodically fires a wave which, once the
 * particle finishes, destroys cells in a radius and adds any freed resources to the level. When
 * the lifetime passes its maximum, or Destroy is called, the token cancels pending waits and
 * OnRuin tells the owner to drop it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class SeismicGeneratorEntity : ICarriedItem
{
    /// <summary>
    /// Step of the lifetime loop, in milliseconds.
    /// </summary>
    private const int TimerDelay = 50;

    [Inject]
    private InjectedCreatingPrefabsFactory Factory;
    [Inject]
    private WorldEntity World;

    private SeismicGeneratorDescription Description;

    private SeismicGenerator View;
    private CancellationTokenSource LifetimeToken;

    public event Action<SeismicGeneratorEntity> OnRuin = (a) => { };
    public event Action<SeismicGeneratorEntity> OnTake = (a) => { };

    private ParticleSystem Particle;
    private float LastWaveSpawnTime;

    /// <summary>
    /// Accumulated unheld time in seconds. It is compared against LifetimeMax and also serves as
    /// the clock for spacing waves.
    /// </summary>
    private float Lifetime;
    private bool IsPicked;
    private bool IsActive;

    private float WaveCooldown;
    private float LifetimeMax;

    private float Range;
    private float Damage;

    public bool PickLocked { get; private set; }
    public Vector2 Position => View.transform.position;
    public bool IntoTheSpider => View.IntoTheSpider;

    public SeismicGeneratorEntity(SeismicGeneratorDescription description, SeismicGenerator seismicGenerator)
    {
        Description = description;
        View = seismicGenerator;
        View.OnExitFromSpider += TryActivate;
        View.OnDrop += OnDropSeismicGenerator;
        View.OnPick += OnPickSeismicGenerator;
        View.OnTakeFromSpawner += OnTakeFromSpawner;
        View.SetPickCondition(CanPick);
    }

    public void SetParams(float lifetime, float waveCooldown, float range, float damage)
    {
        LifetimeMax = lifetime;
        WaveCooldown = waveCooldown;
        Range = range;
        Damage = damage;
    }

    /// <summary>
    /// Raises OnRuin before touching the view, so owners drop their references even when the view
    /// is already gone.
    /// </summary>
    public void Destroy(bool showFx = true)
    {
        LifetimeToken?.Cancel();
        IsActive = false;
        OnRuin.Invoke(this);

        if (View)
        {
            View.OnExitFromSpider -= TryActivate;
            View.OnDrop -= OnDropSeismicGenerator;
            View.OnPick -= OnPickSeismicGenerator;
            View.OnTakeFromSpawner -= OnTakeFromSpawner;

            if (showFx)
            {
                View.ShowRuinFx();
            }

            UnityEngine.Object.Destroy(View.gameObject);
        }
    }

    public void PushOut(Vector3 position, float force)
    {
        if (force != 0)
        {
            View.PushToDirection((Vector2)position - Position, force);
        }
    }

    /// <summary>
    /// ContinueWith absorbs the cancellation, so the check below ends the loop quietly. Example:
    /// with LifetimeMax 60, it takes about 1200 unheld steps of 50 ms before Destroy runs with
    /// effects.
    /// </summary>
    private async void LaunchLifetimer()
    {
        LifetimeToken = new CancellationTokenSource();
        do
        {
            float time = Time.timeSinceLevelLoad;
            await Task.Delay(TimerDelay, LifetimeToken.Token).ContinueWith(_ => { });

            if (LifetimeToken.IsCancellationRequested) return;
            // Held time is not counted, so carrying the generator pauses both its life and its
            // wave clock.
            Lifetime += IsPicked ? 0 : Time.timeSinceLevelLoad - time;
            TryShowWave();
        }
        while (Lifetime <= LifetimeMax);

        Destroy();
    }

    private void TryShowWave()
    {
        // Wave timing uses lifetime, not level time. Example: with WaveCooldown 7 and the last
        // wave at 7.0, the next wave comes no sooner than lifetime 14.0, and only while active.
        if (!IsActive || Lifetime < LastWaveSpawnTime + WaveCooldown) return;
        SpawnWave();
    }

    /// <summary>
    /// The particle is created once and reused. The loop waits until the particle's start lifetime
    /// has passed since it began playing, repeating because a delay can end early or be cut to
    /// whole milliseconds. Cancellation on destroy abandons the wave before any damage is applied.
    /// </summary>
    private async void SpawnWave()
    {
        if (!Particle)
        {
            Particle = Factory.Instantiate<ParticleSystem>(Description.Wave, Position, Quaternion.identity);
        }

        View.PlayWaveSound();
        Particle.transform.position = Position;
        IList<ResourceEntity> items;

        var lifeTime = Particle.main.startLifetime.constant;

        Particle.Play();
        LastWaveSpawnTime = Lifetime;

        var waveSpawnTime = Time.timeSinceLevelLoad;

        do
        {
            var totalMilliseconds = (int)((waveSpawnTime + lifeTime - Time.timeSinceLevelLoad) * 1000);

            if (totalMilliseconds < 0)
            {
                break;
            }

            await Task.Delay(totalMilliseconds, LifetimeToken.Token).ContinueWith(_ => { });
            if (LifetimeToken.IsCancellationRequested) return;
            await Task.Yield();
        }
        while (waveSpawnTime + lifeTime > Time.timeSinceLevelLoad);

        Particle.Stop();

        // Range is truncated to an int here; for example, 7.9 becomes 7.
        items = World.CurrentBranch.DestroyPerRadius(out List<Vector3Int> destroyedCells, Position, (int)Range, false, (int)Damage, 0);
        Log.iDebug($"Damage: {Damage}, Lifetime: {Lifetime}, LifetimeMax: {LifetimeMax}, Range: {Range}, WaveCooldown: {WaveCooldown}");

        if (items.Count > 0)
        {
            World.LevelResources.AddRange(items);
        }
    }

    private void TryActivate()
    {
        if (!IsPicked)
        {
            Activate();
        }
    }

    private void Activate()
    {
        View.SetActive(true);
        IsActive = true;
    }

    /// <summary>
    /// Ignored when picking is locked or the view is destroyed. Otherwise the generator is
    /// deactivated, so no wave fires while it is held.
    /// </summary>
    private void OnPickSeismicGenerator()
    {
        if (PickLocked || !View) return;

        if (IsActive)
        {
            View.SetActive(false);
        }

        IsActive = false;
        IsPicked = true;
    }

    /// <summary>
    /// Dropping it inside the spider leaves it inactive; it activates later through the
    /// exit-from-spider event.
    /// </summary>
    private void OnDropSeismicGenerator()
    {
        IsPicked = false;

        if (!View.IntoTheSpider)
        {
            Activate();
        }
    }

    private void OnTakeFromSpawner()
    {
        OnTake.Invoke(this);
        LaunchLifetimer();
    }

    private bool CanPick()
    {
        return !PickLocked;
    }
}
