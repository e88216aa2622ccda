using System;
using UnityEngine;
using Zenject;

/// <summary>
/// Relic dash of the spider along the wall. After the prepare animation the spider travels the
/// relic distance, kept inside the wall, then the dash end animation plays.
/// </summary>
public class DashDownAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, IDependenceOnWorld, ITickable
{
    [Inject(Id = "Down")]
    private DashDownDescription DownDescription;

    private SpiderEntity Spider;
    private WorldEntity World;
    private Action<bool> ChangeCanActivateAbilityState;

    private bool IsTravelling;
    private float TargetY;

    protected virtual DashDownDescription Description => DownDescription;
    protected virtual bool IsUp => false;

    public string Id => Description.Id;
    public bool IsLocked { get; set; }

    /// <summary>
    /// Usable with a bought tier, the pilot attached and the spider moving freely along the wall.
    /// </summary>
    private bool IsCanUse => Description.Relic.CurrentAbility &&
                             !IsLocked &&
                             Spider != null &&
                             Spider.IsPlayerAttached &&
                             !Spider.IsDash &&
                             (Spider.CurrentStatus == SpiderEntity.SpiderStatus.Mobilized ||
                              Spider.CurrentStatus == SpiderEntity.SpiderStatus.CanDocking);

    public void Init(Action<bool> changeCanActivateAbilityState)
    {
        ChangeCanActivateAbilityState = changeCanActivateAbilityState;
    }

    /// <summary>
    /// Returns the cooldown, or 0 when the dash could not start.
    /// </summary>
    public float Activate()
    {
        if (!IsCanUse)
        {
            return 0;
        }

        Spider.Dash(IsUp, StartTravel);

        return Description.Relic.GetValue(Description.CooldownTag);
    }

    private void StartTravel()
    {
        var distance = Description.Relic.GetValue(Description.DistanceTag);
        var target = Spider.Position.y + (IsUp ? distance : -distance);

        // The dash never carries the spider past the top or bottom border of the wall.
        TargetY = Mathf.Clamp(target, World.Wall.MinHeightWall, World.Wall.MaxHeightWall);
        IsTravelling = true;
    }

    public void Tick()
    {
        ChangeCanActivateAbilityState?.Invoke(IsCanUse);

        if (!IsTravelling)
        {
            return;
        }

        var position = Spider.Position;
        position.y = Mathf.MoveTowards(position.y, TargetY, Description.Speed * Time.deltaTime);
        Spider.Position = position;

        if (position.y == TargetY)
        {
            IsTravelling = false;
            Spider.EndDash(!IsUp);
        }
    }

    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
    }

    public void SetWorld(WorldEntity world)
    {
        World = world;
    }
}
