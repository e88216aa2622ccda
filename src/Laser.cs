/*
 * Fires an instant beam that damages up to a set number of receivers along a ray. It sizes its
 * sprite to the length the beam reaches, then blinks and disappears. LaserDescription sets the
 * modifiers and calls Cast at once. Cast raycasts, applies hits, resizes and aims the view, and
 * starts the timed removal. With instant kill enabled, receivers marked killable are killed
 * outright instead of damaged.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class Laser : MonoBehaviour
{
    public const int MaxPenetrationCount = 100;
    
    [SerializeField] private SpriteRenderer View;

    private LaserDescription Description;
    private CancellationTokenSource CancellationTokenSource;

    private float Damage;
    private float Width;
    private bool IsInstantKill;

    private Vector2 Position => transform.position;

    private void Awake()
    {
        CancellationTokenSource = new CancellationTokenSource();
    }

    private void OnDestroy()
    {
        CancellationTokenSource.Cancel();
    }

    public void SetModifiers(LaserDescription description, float damage, float width, bool instantKill)
    {
        Description = description;
        Damage = damage;
        Width = width;
        IsInstantKill = instantKill;
    }

    public void Cast(Vector2 direction, int penetration)
    {
        // Every masked collider within Distance is returned. Only successful hits count toward
        // penetration, so dead or receiver-less colliders are passed through.
        var hitColliders = Physics2D.RaycastAll(transform.position, direction.normalized, Description.Distance, Description.Layer);
        var hitPosition = Position;

        int hitCount = 0;
        
        for(int i = 0; i < hitColliders.Length; i++)
        {
            if (penetration > hitCount && TryHit(hitColliders[i].collider))
            {
                hitPosition = hitColliders[i].point;
                hitCount++;
            }
        }

        // The beam is cut at the last counted hit only when penetration is used up. Example:
        // penetration 2 and three live enemies give the distance to the second hit, while one
        // enemy leaves the full Distance. Penetration 0 with any collider gives length 0.
        float lenght = Description.Distance;
        if (hitColliders.Length > 0 && penetration <= hitCount)
        {
            lenght = (Position - hitPosition).magnitude;
        }
        
        UpdateLaserView(lenght, Width);

        transform.right = direction;
        DoDestroy();
    }

    private void UpdateLaserView(float lenght, float widht)
    {
        View.size = new Vector2(lenght, widht);
    }

    private async void DoDestroy()
    {
        // The beam shows for BlinkLifetime, hides for BlinkDelay, shows again for Lifetime and is
        // then destroyed. Cancellation is checked only at the end.
        await Task.Delay((int)(Description.BlinkLifetime * 1000));
        View.enabled = false;
        await Task.Delay((int)(Description.BlinkDelay * 1000));
        View.enabled = true;
        await Task.Delay((int)(Description.Lifetime * 1000));
        
        if (!CancellationTokenSource.IsCancellationRequested)
        {
            Destroy(gameObject);
        }
    }

    private bool TryHit(Collider2D collision)
    {
        if (!Description.Layer.Contains(collision.gameObject.layer))
        {
            return false;
        }

        if (collision.TryGetComponent(out UnitViewCollider unit))
        {
            var health = unit.Unit.Entity;
            if (health != null)
            {
                return Hit(health);
            }
        }

        return collision.TryGetComponent(out IContactHealthReceiverHandler handler) && handler.GetReceiver(transform.position) is { } receiver && Hit(receiver);
    }

    /// <summary>
    /// Returns true for any live target, killed or damaged; that result is what counts toward
    /// penetration.
    /// </summary>
    private bool Hit(IHealthReceiver health)
    {
        if (health.Health.IsAlive)
        {
            if (IsInstantKill && health.Health.IsInstantKillable)
            {
                HealthActions.Kill(null, health, transform.position);
            }
            else
            {
                HealthActions.Damage((TeamTag)null, health, Damage, transform.position);
            }
            
            return true;
        }

        return false;
    }
}
