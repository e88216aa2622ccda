/*
 * While a masked collider is inside the trigger, every parallax in the scene follows Target. On
 * entry, Target glides from the old followed target to the stored start x at camera height. On
 * exit, Target glides from its x at camera height to the camera, and then the parallaxes return to
 * their own targets. The cancellation source is static, so any instance's enter or exit cancels
 * movement started by another.
 */
using System.Collections;
using System.Threading;
using Gameplay.View.Cameras;
using Physics;
using Shared;
using UnityEngine;

public class ResetAllParallaxView : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
{
    [SerializeField] private CollisionTriggerBase Trigger;
    [SerializeField] private float SpeedMultiplier = 1f;
    [SerializeField] private Transform Target;
    [SerializeField] private LayerMask Mask;

    private ParallaxBehaviour[] Parallaxes;
    private Transform CameraTransform;
    /// <summary>
    /// Target's x at Start is the fixed x that the entry glide ends on.
    /// </summary>
    private float StartXPosition;

    /// <summary>
    /// Shared by all instances; each new glide cancels the previous one before replacing it.
    /// </summary>
    private static CancellationTokenSource Token;

    private void Start()
    {
        Parallaxes = FindObjectsOfType<ParallaxBehaviour>();
        
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);

        CameraTransform = Camera.main.transform;
        StartXPosition = Target.position.x;
    }

    private void OnDestroy()
    {
        // Parallaxes is null if Start never ran; otherwise each target is reset so nothing keeps
        // following the destroyed Target.
        Parallaxes?.ForEach(x =>
        {
            x.ResetTarget();
        });
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (Mask.Contains(collision.gameObject.layer))
        {
            Token?.Cancel();
            Token = new CancellationTokenSource();

            StartCoroutine(ClampCoroutine(SpeedMultiplier, Token.Token));
        }
    }

    private IEnumerator ClampCoroutine(float speedMultiplier, CancellationToken token)
    {
        // Keeps the current target of the last parallax not marked to ignore this trigger; at
        // least one such parallax must exist, or lastTarget stays null.
        Transform lastTarget = null;
        for (int i = 0; i < Parallaxes.Length; i++)
        {
            if (!Parallaxes[i].IgnoreChangeTrigger)
            {
                lastTarget = Parallaxes[i].CurrentTarget;
            }
        }
        
        // The old target is read first, then two frames pass before every parallax switches to
        // Target.
        yield return null;
        yield return null;

        Parallaxes.ForEach(x => x.SetTarget(Target));
        
        float t = 0f;
        // With speedMultiplier 2, t passes 1 after about 0.5 s. The start point is read every
        // frame, so a moving old target shifts the path. Cancellation just stops the glide where
        // it is.
        while (t <= 1f && !token.IsCancellationRequested)
        {
            Target.position = Vector3.Lerp(lastTarget.position, 
                new Vector3(StartXPosition, CameraTransform.position.y), t);
            yield return null;
            t += Time.deltaTime * speedMultiplier;
        }
    }

    private IEnumerator UnclampCoroutine(float speedMultiplier, CancellationToken token)
    {
        // The start x is fixed while both ends track the camera each frame. Even if cancelled, the
        // loop exits and the targets are still reset.
        var beginPosition = Target.position;
        
        float t = 0f;
        while (t < 1f && !token.IsCancellationRequested)
        {
            Target.position = Vector3.Lerp(new Vector3(beginPosition.x, 
                CameraTransform.position.y), CameraTransform.position, t);
            yield return null;
            t += Time.deltaTime * speedMultiplier;
        }
        
        Parallaxes.ForEach(x => x.ResetTarget());
    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (Mask.Contains(collision.gameObject.layer))
        {
            Token?.Cancel();
            Token = new CancellationTokenSource();

            StartCoroutine(UnclampCoroutine(SpeedMultiplier, Token.Token));
        }
    }
}
