/*
 * Game logic for one bomb, wrapping its BombView and reacting to its events. The bomb starts a
 * countdown when it leaves the spider's trigger while not held and the spider is not dashing, or
 * when it is dropped outside the spider. After TimeToExplosion seconds it destroys terrain within
 * Radius through the world's current branch and adds the freed resources to the level. It then
 * pushes nearby rigidbodies away, raises OnBombExplosion and destroys its view. Picking the bomb
 * up cancels a pending countdown unless the explosion step has already started.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class BombEntity : ICarriedItem
{
    private CancellationTokenSource BoomCancelationToken;
    
    private BombDescription Description;
    private BombView View;
    private WorldEntity WorldEntity;
    private SpiderEntity Spider;
    
    public float Radius;
    public int Damage;
    private bool IsPicked;

    public bool PickLocked { get; private set; }

    public Vector2 Position => View.transform.position;
    public GameObject GameObject => View.gameObject;
    public int Weight => Description.DraggingWeight;

    public event Action<BombEntity> OnBombExplosion = (a) => {};
    public event Action<BombEntity> OnBombPicked = (a) => {};

    public bool IntoTheSpider => View.IntoTheSpider;

    public BombEntity(BombDescription description, BombView view, WorldEntity world, SpiderEntity spider) 
    {
        Description = description;
        View = view;
        View.OnExitFromSpider += TryBoom;
        View.OnDrop += OnDrop;
        View.OnPick += OnPick;
        WorldEntity = world;
        Spider = spider;
        View.SetPickCondition(CanPick);
    }
    
    private void TryBoom()
    {
        if(IsPicked || Spider.IsDash) return;
        
        Boom();
    }

    public void DestroyBomb()
    {
        if (View)
        {
            View.OnExitFromSpider -= TryBoom;
            View.OnDrop -= OnDrop;
            View.OnPick -= OnPick;
            GameObject.Destroy(View.gameObject);
        }
    }

    public void PushOut(Vector3 position, float force)
    {
        // A zero force returns before PushToDirection, so the view is not activated and keeps
        // following the spawner.
        if(force == 0) return;
        
        View.PushToDirection((Vector2)position - Position, force);
    }

    private async void Boom()
    {
        // Cancels any earlier countdown, so dropping the bomb again restarts the timer instead of
        // running two explosions.
        BoomCancelationToken?.Cancel();
        BoomCancelationToken = new CancellationTokenSource();

        View.RenderTickable();
        // Cancelling the token makes Task.Delay throw, which ends this method before any explosion
        // step runs.
        await Task.Delay(TimeSpan.FromSeconds(Description.TimeToExplosion), BoomCancelationToken.Token);

        // Blocks picking from here on through CanPick, so the bomb can't be grabbed mid-explosion.
        PickLocked = true;
        var hits = Physics2D.CircleCastAll(View.transform.position, Radius, Vector2.zero);
        View.RenderExplosion(Radius);

        // The radius is truncated to int for terrain, so a Radius of 2.9 destroys blocks within 2.
        var resources = WorldEntity.CurrentBranch.DestroyPerRadius(out var changedPoints, View.transform.position, (int)Radius, isStopIfUnbreakableBlock: true, damage: Damage);

        for (int i = 0; i < changedPoints.Count; i++)
        {
            Debug.DrawRay(View.transform.position, changedPoints[i], Color.green);
        }

        if (resources.Count > 0) WorldEntity.LevelResources.AddRange(resources);

        foreach (RaycastHit2D hit in hits) PhysicBoom(hit, View.transform.position);

        OnBombExplosion.Invoke(this);
        DestroyBomb();
    }

    private void PhysicBoom(RaycastHit2D hit, Vector3 bombPosition)
    {
        var dir = hit.transform.position - bombPosition;
        dir.z = 0;
        var rigidbody = hit.rigidbody;
        rigidbody?.AddForce(dir.normalized * Description.PhysicExplosionPower, ForceMode2D.Impulse);
    }

    private void OnPick()
    {
        // Once the explosion has started, or after the view is gone, picking has no effect.
        if (PickLocked || !View) return;
        
        if(BoomCancelationToken != null)
        {
            BoomCancelationToken.Cancel();
            View.StopRenderTickable();
        }
        
        IsPicked = true;
        OnBombPicked.Invoke(this);
    }

    private void OnDrop()
    {
        IsPicked = false;
        
        // A drop inside the spider starts no countdown; the bomb waits until its view reports
        // leaving the spider, and TryBoom handles it then.
        if(!View.IntoTheSpider)
            Boom();
    }

    private bool CanPick()
    {
        return !PickLocked;
    }
}
