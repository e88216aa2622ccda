/*
 * Wraps one DocStation view with its game rules. A lifetime timer starts when the station leaves
 * the spawner. The station activates once it exits the spider or is dropped outside it, and while
 * active it raises buff events when the player's hero is within range. Destroy stops the timer,
 * removes any buff, raises OnRuin and destroys the view.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class DocStationEntity : ICarriedItem
{
    [Inject]
    private PlayerEntity Player;

    private DocStation View;

    private CancellationTokenSource LifetimeToken;

    private bool IsBuffActive;

    private bool IsPicked;

    private bool IsActive;

    private float LifetimeMax;

    private float Lifetime;

    private float Range;

    /// <summary>
    /// Milliseconds between steps of the lifetime timer.
    /// </summary>
    private const int TimerDelay = 50;

    public bool PickLocked { get; private set; }

    public Vector2 Position => View.transform.position;

    public bool IntoTheSpider => View.IntoTheSpider;

    public event Action<bool> OnBuff = (bool a) => { };

    public event Action<DocStationEntity> OnRuin = (DocStationEntity a) => { };

    public event Action<DocStationEntity> OnTake = (DocStationEntity a) => { };

    public DocStationEntity(DocStation docStation)
    {
        View = docStation;
        View.OnExitFromSpider += TryActivate;
        View.OnDrop += OnDropDocStation;
        View.OnPick += OnPickDocStation;
        View.OnTakeFromSpawner += OnTakeFromSpawner;
        View.SetPickCondition(CanPick);
    }

    public void SetParams(float lifetime, float range)
    {
        LifetimeMax = lifetime;
        Range = range;
    }

    public void Destroy(bool showFx = true)
    {
        LifetimeToken?.Cancel();

        IsActive = false;
        if(IsBuffActive)
        {
            Unbuff();
        }

        OnRuin(this);

        if (View)
        {
            View.OnExitFromSpider -= TryActivate;
            View.OnDrop -= OnDropDocStation;
            View.OnPick -= OnPickDocStation;
            View.OnTakeFromSpawner -= OnTakeFromSpawner;

            if(showFx)
            {
                View.ShowRuinFx();
            }

            GameObject.Destroy(View.gameObject);
        }
    }

    public void PushOut(Vector3 position, float force)
    {
        // Zero force is skipped, which also leaves the station in the spawner instead of releasing
        // it.
        if(force != 0)
        {
            View.PushToDirection((Vector3)((Vector2)position - Position), force);
        }
    }

    /// <summary>
    /// Every 50 ms this adds the elapsed level time to Lifetime, except while the station is
    /// carried, and then refreshes the link. Carried time therefore does not count. Once Lifetime
    /// exceeds LifetimeMax, the station is destroyed with FX.
    /// </summary>
    private async void LaunchLifetimer()
    {
        LifetimeToken = new CancellationTokenSource();
        do
        {
            var time = Time.timeSinceLevelLoad;

            await Task.Delay(TimerDelay, LifetimeToken.Token);
            Lifetime += IsPicked ? 0 : Time.timeSinceLevelLoad - time;

            TryUpdateLink();
        }
        while (Lifetime <= LifetimeMax);

        Destroy();
    }

    private void TryUpdateLink()
    {
        if(!IsActive)
        {
            return;
        }

        var direction = Player.HeroEntity.Position - Position;
        // Compares squared lengths to avoid a square root. With Range 7, the hero must have a
        // sqrMagnitude below 49.
        if (direction.sqrMagnitude < Range * Range)
        {
            View.ShowLink(direction);

            // The buff is raised only on entering range, and removed when the hero leaves it.
            if(!IsBuffActive)
            {
                OnBuff(true);
                IsBuffActive = true;
            }
        }
        else if(IsBuffActive)
        {
            Unbuff();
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

    private void Unbuff()
    {
        View.HideLink();

        OnBuff(false);
        IsBuffActive = false;
    }

    /// <summary>
    /// Ignored when PickLocked is set or the view is gone. A carried station is deactivated and its
    /// link hidden. IsActive stays false until the station is dropped outside the spider.
    /// </summary>
    private void OnPickDocStation()
    {
        if(PickLocked || !View)
        {
            return;
        }

        if (IsActive)
        {
            View.SetActive(false);
            View.HideLink();
        }

        IsActive = false;
        IsPicked = true;
    }

    /// <summary>
    /// A station dropped inside the spider stays inactive, and activates later through
    /// OnExitFromSpider.
    /// </summary>
    private void OnDropDocStation()
    {
        IsPicked = false;

        if (!View.IntoTheSpider)
        {
            Activate();
        }
    }

    private void OnTakeFromSpawner()
    {
        OnTake(this);

        LaunchLifetimer();
    }

    private bool CanPick()
    {
        return !PickLocked;
    }
}
