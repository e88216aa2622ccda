using System.Threading.Tasks;
using UnityEngine;
using Zenject;

/// <summary>
/// Moves the hero out of view and slides the turret when the player mounts or leaves it. The order
/// of these steps differs by direction.
/// </summary>
public class ChangeTurretPlayerStateView : MonoBehaviour
{
    [SerializeField] private StateSpritesAnimation Animation;
    [SerializeField] private TurretControlPoint ControlPoint;

    [SerializeField] private int DirectionOnShow = 1;
    [SerializeField] private float ChangeStatePistolDuration;

    [Inject] private PlayerEntity Entity;

    private void Start()
    {
        ControlPoint.OnChangeState += OnChangeState;

        ControlPoint?.TurretEntity?.Move(DirectionOnShow * 2);
    }

    private void OnDestroy()
    {
        ControlPoint.OnChangeState -= OnChangeState;
    }

    private async void OnChangeState(bool isState)
    {
        if (isState)
        {
            Entity.HeroEntity.SetActive(false);
            // Mounting hides the hero first. The turret slides only after the animation's
            // completion callback.
            Animation.StartAnimation(false, async () => await MovePistol(-DirectionOnShow));
        }
        else
        {
            // Leaving awaits the slide back before the animation starts. The hero reappears only
            // in that animation's callback.
            await MovePistol(DirectionOnShow);
            Animation.StartAnimation(true, () => Entity.HeroEntity.SetActive(true));
        }
    }

    private async Task MovePistol(int toLocalPosition)
    {
        // Iterations are |to| / |to / duration|, which is about ChargeStatePistolDuration rounded
        // up. Each frame shifts the turret by the whole units its running total crosses, capped at
        // |to|. Example: to = 1, duration 0.5 gives data 2 and one frame with a shift of 1.
        for (float data = toLocalPosition / ChangeStatePistolDuration, step = 0; step < Mathf.Abs(toLocalPosition); step += Mathf.Abs(data))
        {
            float next = Mathf.Min(step + Mathf.Abs(data), Mathf.Abs(toLocalPosition));
            int sign = toLocalPosition < 0 ? -1 : 1;
            ControlPoint.TurretEntity.Move(sign * ((int)next - (int)step));
            await Task.Yield();
        }
    }
}
