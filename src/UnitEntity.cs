/*
 * Drives one unit's movement on top of its UnitView. It turns input directions into rigidbody
 * velocity, with optional start and stop acceleration curves, a speed modifier and slowing. It
 * runs knockback pushes as coroutines that block input until they end. It owns the unit's
 * HealthEntity, built from the description, and answers each health change with the view's hit
 * feedback and a death flag. Name, Contacts and the Position getter return empty values once the
 * view has been destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitEntity : IUnitEntity
{
    private UnitView View;

    private float SlowPercent;
    private bool IsDisabled;
    private bool IsHidden;
    /// <summary>
    /// Number of running push coroutines. Input stays disabled while this is above zero or the unit
    /// is hidden.
    /// </summary>
    private int ActivePushes;

    /// <summary>
    /// MovingTime and StoppingTime are positions on the start and stop curves, and entering one
    /// phase resets the other to zero.
    /// </summary>
    private float MovingTime;
    private float StoppingTime;
    private Vector2 LastDirection;

    public IList<Waypoint> UnitWaypoints => View.Waypoints;

    public string Name
    {
        get
        {
            // Comparing with false uses Unity's overloaded check, so a destroyed view also counts
            // as missing.
            if (View == false)
            {
                return string.Empty;
            }

            return View.name;
        }
    }

    public bool IsDead
    {
        get;
        private set;
    }

    public Vector2 Velocity => View.Velocity;

    public float MovingSpeedModifier { get; private set; }

    public UnitDescription Description { get; }

    public HealthEntity Health { get; }

    public IList<ContactPoint2D> Contacts
    {
        get
        {
            if (View == false)
            {
                IList<ContactPoint2D> returner = new List<ContactPoint2D>();
                return returner;
            }

            return View.Contacts;
        }
    }

    public Physics.CollisionTriggerBase Collision => View.TriggerBase;

    public MobSizeTag SizeTag
    {
        get
        {
            if (Description is EnemyDescription a)
                return a.Tag;
            return null;
        }
    }

    public Vector2 MovingDirection { get; private set; }

    public Vector2 Position
    {
        get
        {
            if (View == false)
            {
                return Vector2.zero;
            }

            return View.Position;
        }
        set
        {
            View.Position = value;
        }
    }

    /// <summary>
    /// The explicit IHealthReceiver members return null, separate from the public Name above.
    /// </summary>
    string IHealthReceiver.Name => null;

    TeamTag IHealthReceiver.Team => null;

    public UnitEntity(UnitDescription description, UnitView view)
    {
        View = view;
        View.SetEntity(this);
        Description = description;
        Health = new HealthEntity(description.Health, description.Health, 0, description.IsInstantKillable);

        // Hit runs on each OnChanged event from this unit's own health.
        Health.OnChanged += Hit;
    }

    public virtual void Move(Vector2 direction)
    {
        // While the unit is pushed or hidden, input is ignored, so it cannot overwrite the push
        // velocity.
        if (IsDisabled)
            return;

        var acceleration = 1f;

        if (Description.IsUsedAcceleration)
        {
            if (direction != Vector2.zero && Description.StartMovingAcceleration != null && Description.StartMovingAcceleration.keys.Length != 0)
            {
                // The curve is sampled before MovingTime advances, so the first frame uses its
                // value at time 0. MovingTime then stops at the last key, holding the final value.
                acceleration = Description.StartMovingAcceleration.Evaluate(MovingTime);
                var lastKeyFrame = Description.StartMovingAcceleration.keys.Last();
                StoppingTime = 0f;
                MovingTime = Mathf.Clamp(MovingTime + Time.deltaTime, 0f, lastKeyFrame.time);
                LastDirection = direction;
            }

            if (direction == Vector2.zero && Description.EndMovingAcceleration != null && Description.EndMovingAcceleration.keys.Length != 0)
            {
                MovingTime = 0f;
                var lastKeyFrame = Description.EndMovingAcceleration.keys.Last();
                StoppingTime = Mathf.Clamp(StoppingTime + Time.deltaTime, 0f, lastKeyFrame.time);
                // The stop curve is read backwards: with its last key at 0.5 s, after 0.2 s of
                // zero input it is evaluated at 0.3. Meanwhile the unit keeps gliding along
                // LastDirection.
                acceleration = Description.EndMovingAcceleration.Evaluate(lastKeyFrame.time - StoppingTime);
                direction = LastDirection;
            }
        }

        var velocity = direction.normalized;
        // SlowPercent is subtracted as an absolute speed. With MovingSpeed 4, modifier 0.5 and
        // acceleration 1, speed is 6; a slow of 2 leaves 4, and a slow of 10 clamps to 0.
        var speed = (Description.MovementSpeed + Description.MovementSpeed * MovingSpeedModifier) * acceleration;
        var movingSpeed = Mathf.Clamp(speed - SlowPercent, 0, speed);

        // A fully slowed unit reports a zero MovingDirection, so the animation handler shows it
        // standing still.
        MovingDirection = movingSpeed > 0 ? direction : Vector2.zero;

        View.Velocity = movingSpeed * velocity;
        View.RenderMove(velocity);
    }

    public void Tick()
    {
        View.UpdatePosition();
    }

    public void RotateDirection(Vector2 direction)
    {
        // The position is subtracted from the input, so it is treated as a point and not a
        // direction.
        Vector3 dir = direction - Position;
        float rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        // Snaps to a 90-degree grid by folding the remainder into [-45, 45] and subtracting it. A
        // target at 100 degrees leaves a remainder of 10, so the unit turns to 90.
        int NormalRotation = 90;
        float NewRotation = rotation;

        int nr2 = NormalRotation / 2;
        while (NewRotation > nr2)
        {
            NewRotation -= NormalRotation;
        }

        while (NewRotation < -nr2)
        {
            NewRotation += NormalRotation;
        }

        rotation -= NewRotation;

        View.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
    }

    public void ReflectY(float value)
    {
        Vector3 scale = View.transform.localScale;
        scale.y = value;
        View.transform.localScale = scale;
    }

    public void Stop()
    {
        View.Velocity = Vector2.zero;
        View.RenderMove(Vector2.zero);
    }

    public void Slow(float value)
    {
        SlowPercent = value;
    }

    public void SetMovingSpeedModifier(float value)
    {
        MovingSpeedModifier = value;
    }

    public void Push(Vector2 direction, float distance, float speed, AnimationCurve curve)
    {
        CoroutineHelper.LaunchCoroutine(PushCoroutine(direction, distance, speed, curve));
    }

    /// <summary>
    /// Progress runs from 0 to 1 in steps of speed times fixedDeltaTime divided by distance. A push
    /// of 2 units at speed 4 with a 0.02 s step takes 25 physics steps, and the curve scales the
    /// velocity over that progress.
    /// </summary>
    private System.Collections.IEnumerator PushCoroutine(Vector2 direction, float distance, float speed, AnimationCurve curve)
    {
        direction.Normalize();
        ActivePushes++;
        IsDisabled = true;

        var time = 0f;

        time = 0;

        while (time < 1)
        {
            View.Velocity = direction * curve.Evaluate(time) * speed;
            yield return new WaitForFixedUpdate();
            
            time += speed * Time.fixedDeltaTime / distance;
        }

        ActivePushes--;
        // The flag is recomputed rather than cleared, so an overlapping push or SetActive(false)
        // keeps the unit disabled.
        IsDisabled = IsHidden || ActivePushes > 0;
    }

    /// <summary>
    /// Hiding only sets the sprite alpha to 0; colliders and the rigidbody are left as they are.
    /// </summary>
    public void SetActive(bool isActive)
    {
        IsHidden = !isActive;
        IsDisabled = IsHidden || ActivePushes > 0;

        var spriteRenderers = View.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer sr in spriteRenderers)
        {
            Color c = sr.color;
            c.a = isActive ? 1 : 0;
            sr.color = c;
        }
    }

    public void SetState(string trigger)
    {
        View.SetStateAnimation(trigger);
    }

    public void SetState(string state, bool isState)
    {
        View.SetStateAnimation(state, isState);
    }

    public T GetComponent<T>() where T : MonoBehaviour
    {
        return View.GetComponentInChildren<T>();
    }

    public void PickUp(Transform item)
    {
        item.SetParent(View.transform);
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
    }

    public void Destroy()
    {
        View.Kill();
        IsDead = true;

        if (View)
        {
            UnityEngine.Object.Destroy(View.gameObject);
        }
    }

    /// <summary>
    /// IsDead is only ever set to true, here or in Destroy, and nothing in this class resets it.
    /// </summary>
    private void Hit(HealthChangeContext context)
    {
        View.Hit();

        if (Health.IsAlive == false)
        {
            IsDead = true;
        }
    }
}
