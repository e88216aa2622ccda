using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slider mirroring a HealthEntity. Init must run before OnDestroy, which unsubscribes from that
/// entity; Start runs it with the health of the view the bar sits under.
/// </summary>
public class HealthBarView : MonoBehaviour {
    [SerializeField] private Slider HealthSlider;

    private HealthEntity HealthEntity;

    private void Start() {
        Init(GetComponentInParent<IHealthView>().HealthEntity);
    }

    public void Init(HealthEntity healthEntity) {
        this.HealthEntity = healthEntity;
        HealthEntity.OnChanged += OnChangedHealth;
        HealthEntity.OnDeath += OnChangedHealth;
        HealthEntity.OnResurrection += OnChangedHealth;
        HealthSlider.maxValue = healthEntity.Max;
        HealthSlider.value = healthEntity.Current;
    }

    private void OnDestroy() {
        HealthEntity.OnChanged -= OnChangedHealth;
        HealthEntity.OnDeath -= OnChangedHealth;
        HealthEntity.OnResurrection -= OnChangedHealth;
    }

    private void OnChangedHealth(HealthChangeContext Obj) {
        // Ignores events whose victim health belongs to another entity.
        if (Obj.Victim.Health != HealthEntity) {
            return;
        }

        HealthSlider.maxValue = HealthEntity.Max;
        HealthSlider.value = HealthEntity.Current;
    }
}
