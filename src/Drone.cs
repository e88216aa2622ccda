/*
 * Moves a drone in local space toward a target at constant speed, snapping onto it when close, and
 * plays a rotate animation on request.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Drone : MonoBehaviour
{
    [SerializeField] private float ChangeWaypointDelay;
    [SerializeField] private float MovingSpeed;

    /// <summary>
    /// Compared against squared distance, so the snap radius is about 0.158 units.
    /// </summary>
    private const float MinMovingDistance = 0.025f;
    

    public float ChangeMovingTargetDelay => ChangeWaypointDelay;
    public Vector2 Position => transform.position;

    private Animator Animator;

    private void Awake()
    {
        Animator = GetComponent<Animator>();
    }

    public void Move(Vector2 movingTarget)
    {
        var delta = movingTarget - (Vector2)transform.localPosition;
        if (delta.sqrMagnitude > MinMovingDistance)
        {
            // Moves by speed times frame time along the unit direction, so the step size does not
            // depend on the remaining distance.
            transform.localPosition += MovingSpeed * Time.deltaTime * (Vector3)delta.normalized;
        }
        else
        {
            transform.localPosition = movingTarget;
        }
    }

    public void PlayRotate()
    {
        Animator.SetTrigger("OnRotate");
    }
}
