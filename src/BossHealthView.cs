/*
 * Shows the boss body's pain points and exposes the living ones as damage targets; health itself
 * comes from the receiver callback given at Init.
 */
using System;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

public class BossHealthView : MonoBehaviour, IHealthView
{
    [SerializeField] private PartHealthUnitView[] PainPoints;
    private Func<IHealthReceiver> GetHealthEntity;

    /// <summary>
    /// A new array is built on each read, holding pain points that are both alive and active.
    /// </summary>
    public ITransform[] DamagablePoints =>
        PainPoints.Where(x => x.Health.IsAlive && x.isActiveAndEnabled).ToArray();

    public IHealthReceiver Receiver => GetHealthEntity?.Invoke();
    public HealthEntity HealthEntity => GetHealthEntity?.Invoke()?.Health;

    public void Init(Func<IHealthReceiver> getHealthEntity)
    {
        GetHealthEntity = getHealthEntity;
    }
    
    public void Revive(BossDescription.BossPhase phase)
    {
        // PainPointsQuantity must not exceed PainPoints.Length; e.g. with 5 points and a quantity
        // of 3, points 0–2 are shown and refreshed while 3–4 are hidden.
        for (int i = 0; i < phase.PainPointsQuantity; i++)
        {
            PainPoints[i].gameObject.SetActive(true);
        }
        for (int i = phase.PainPointsQuantity; i < PainPoints.Length; i++)
        {
            PainPoints[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < phase.PainPointsQuantity; i++)
        {
            PainPoints[i].Refresh();
        }
    }

    public void Immortal()
    {
        // Hiding every point leaves DamagablePoints empty, which suits the immortal final body.
        for (int i = 0; i < PainPoints.Length; i++)
        {
            PainPoints[i].gameObject.SetActive(false);
        }
    }
    
    public void Reset()
    {
        for (int i = 0; i < PainPoints.Length; i++)
        {
            PainPoints[i].Reset();
        }
    }
}
