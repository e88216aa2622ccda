/*
 * Draws a stretched sprite between two ends, recomputed every physics step. The ends are a unit
 * and its dragged object, two transforms, or two fixed positions, chosen by whichever Init
 * overload ran last. The sprite sits at the first end, its right axis points at the second, and
 * its width equals their distance. An optional countdown destroys the object.
 */
using System;
using UnityEngine;

public class LinkView : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer View;

    public IUnitEntity Unit;
    public IDragging Dragging { get; private set; }
    bool Type = false;
    float DestroyTimer;
    bool DestroyTimerOn;
    Action OnBreak;
    bool Points;
    Transform FirstPoint;
    Transform SecondPoint;
    Vector3 FirstPosition;
    Vector3 SecondPosition;
    /// <summary>
    /// In unit mode, a rope break raised by the dragged object is forwarded to the given callback,
    /// and Remove drops that subscription.
    /// </summary>
    public void Init(IUnitEntity entity, IDragging dragging, Action onBreak)
    {
        Type = true;
        Unit = entity;
        Dragging = dragging;
        Dragging.OnRoppingBreak += OnRoppingBreak;
        OnBreak = onBreak;
    }
    public void Init(Transform firstPoint, Transform secondPoint)
    {
        Type = false;
        Points = true;
        FirstPoint = firstPoint;
        SecondPoint=secondPoint;
    }
    public void Init(Vector3 firstPosition, Vector3 secondPosition)
    {
        Type = false;
        Points = false;
        FirstPosition = firstPosition;
        SecondPosition = secondPosition;
    }

    public void SetDestroyTimer(float time)
    {
        DestroyTimer = time;
        DestroyTimerOn = true;
    }

    void OnRoppingBreak()
    {
        OnBreak?.Invoke();
    }

    public void Remove()
    {
        if (Dragging != null)
        {
            Dragging.OnRoppingBreak -= OnRoppingBreak;
        }
        OnBreak = null;
        Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        if (Type)
        {
            transform.position = Unit.Position;
            var vector = (Dragging.Position - Unit.Position);
            transform.right = vector.normalized;
            var size = vector.magnitude;
            // Only the width changes; for example, a unit at (0,0) and a dragged object at (3,4)
            // give a width of 5 with the height kept.
            View.size = new Vector2(size, View.size.y);
        }
        else if (Points)
        {
            // Once either transform is destroyed, the link destroys itself instead of pointing at
            // a stale end.
            if(SecondPoint == null || FirstPoint == null)
            {
                Destroy(gameObject);
                return;
            }
            transform.position = FirstPoint.position;
            var vector = (SecondPoint.position - FirstPoint.position);
            transform.right = vector.normalized;
            var size = vector.magnitude;
            View.size = new Vector2(size, View.size.y);
        }
        else
        {
            transform.position = FirstPosition;
            var vector = (SecondPosition - FirstPosition);
            transform.right = vector.normalized;
            var size = vector.magnitude;
            View.size = new Vector2(size, View.size.y);
        }

        if (DestroyTimerOn)
        {
            DestroyTimer -= Time.fixedDeltaTime;
            // A time of 0 still lasts one fixed step, because the subtraction happens before the
            // check.
            if (DestroyTimer < 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
