/*
 * Unity component for a bomb's visuals and physics. Until it is first pushed, it snaps to the
 * spawner transform each frame and keeps a kinematic body. PushToDirection activates it, which
 * turns on physics and hides the first-drop objects. Through its Trigger it tracks whether it
 * overlaps a SpiderMask layer and raises OnExitFromSpider when it leaves one. It turns HooverItem
 * pick and drop into OnPick and OnDrop after adjusting velocity and gravity. RenderTickable
 * flashes the sprite, and RenderExplosion spawns the effect and plays the sound.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Physics.Triggers;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(HooverItem))]
public class BombView : MonoBehaviour, Physics.ICollisionTriggerEnter, Physics.ICollisionTriggerExit
{
    [SerializeField] private FxExplosion Fx;
    [SerializeField] private Rigidbody2D Ridigbody;
    [SerializeField] private Trigger Trigger;
    [SerializeField] private LayerMask SpiderMask;
    [SerializeField] private GameObject DisableObjectsOnFirstRopping;
    [SerializeField] private HooverItem HooverItem;
    [SerializeField] SpriteRenderer Renderer;
    
    private Color StartColor;
    
    public bool IntoTheSpider { get; private set; }

    private Transform BombSpawner;
    private BombDescription Description;

    private CancellationTokenSource TickableCancelationToken;
    
    private bool IsActivated;
    
    public event Action OnExitFromSpider = () => {};
    public event Action OnPick = () => {};
    public event Action OnDrop = () => {};

    public void Init(Transform bombSpawner, BombDescription description)
    {
        BombSpawner = bombSpawner;
        Description = description;
        // The bomb spawns at the spawn point, so it starts as inside the spider and no exit event
        // is needed to set that.
        IntoTheSpider = true;
        Ridigbody.isKinematic = true;
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);
        // The renderer colour is saved here so StopRenderTickable can restore it.
        StartColor = Renderer.color;
        HooverItem.OnPicked += OnPicked;
        HooverItem.OnDropped += OnDropped;
    }

    public void SetPickCondition(Func<bool> condition)
    {
        HooverItem.SetPickCondition(condition);
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);

        if (HooverItem)
        {
            HooverItem.OnPicked -= OnPicked;
            HooverItem.OnDropped -= OnDropped;
        }
    }

    private void Update()
    {
        // Only Activate, reached through PushToDirection, releases the bomb from the spawner.
        if(!IsActivated)
            transform.position = BombSpawner.position;
    }

    private void Activate()
    {
        IsActivated = true;
        Ridigbody.isKinematic = false;
        
        if(DisableObjectsOnFirstRopping) 
            DisableObjectsOnFirstRopping.SetActive(false);
    }

    public async void RenderTickable()
    {
        StopRenderTickable();
        TickableCancelationToken = new CancellationTokenSource();
        
        var startColor = Renderer.color;
        
        // Even steps show the colour the flashing started with and odd steps show red, switching
        // every 0.3 s. The loop ends when the renderer is destroyed or the object is disabled;
        // cancellation ends it by throwing out of the delay.
        for (int i = 0; Renderer && isActiveAndEnabled; i++)
        {
            Renderer.color = i % 2 == 0? startColor : Color.red;
            await Task.Delay(TimeSpan.FromSeconds(0.3f), TickableCancelationToken.Token);
        }
    }

    public void StopRenderTickable()
    {
        if(TickableCancelationToken != null)
            TickableCancelationToken.Cancel();
        
        // Restores the colour captured in Init, not the one present when flashing began.
        Renderer.color = StartColor;
    }

    public void RenderExplosion(float radius)
    {
        var fx = Instantiate(Fx);
        fx.transform.position = transform.position;
        fx.BlowUp(radius);
        
        AdvancedAudioManager.Play(Description.ExplosionSound, new AudioContext(transform.position, useSpatial: true));
    }
    
    public void PushToDirection(Vector3 direction, float power)
    {
        if(!IsActivated) Activate();
        Ridigbody.AddForce(direction.normalized * power, ForceMode2D.Impulse);
    }

    private void OnPicked()
    {
        // Clears motion and gravity so the held bomb doesn't drift or fall; OnDropped sets gravity
        // back to 1.
        Ridigbody.velocity = new Vector2() ;
        Ridigbody.angularVelocity = 0;
        Ridigbody.gravityScale = 0;
        OnPick();
    }
    
    private void OnDropped()
    {
        Ridigbody.gravityScale = 1;
        OnDrop();
    }

    void Physics.ICollisionTriggerEnter.OnHandleTriggerEnter(Physics.CollisionTriggerBase trigger, Collider2D collision)
    {
        // Re-entering only sets the flag and raises no event.
        if (SpiderMask.Contains(collision.gameObject.layer))
            IntoTheSpider = true;
    }

    void Physics.ICollisionTriggerExit.OnHandleTriggerExit(Physics.CollisionTriggerBase trigger, Collider2D collision)
    {
        if (SpiderMask.Contains(collision.gameObject.layer))
        {
            IntoTheSpider = false;
            OnExitFromSpider.Invoke();
        }
    }
}
