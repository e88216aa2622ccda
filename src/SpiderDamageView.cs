/*
 * Shows spider damage visuals: each effect holds a health threshold in percent, and its objects
 * stay on while remaining health is below it. Start and death hide them all; Init subscribes once,
 * and OnDestroy unsubscribes.
 */
using UnityEngine;

public class SpiderDamageView : MonoBehaviour
{
    [SerializeField]
    private DamagableEffect[] DamageEffects;
    
    private HealthEntity HealthEntity;

    private void Start() 
    {
        // The handler ignores its argument, so null is fine; this hides every effect before any
        // damage.
        OnSpiderDeath(null);
    }

    private void OnDestroy() 
    {
        if(HealthEntity != null)
        {
            HealthEntity.OnChanged -= OnSpiderHealthChanged;
            HealthEntity.OnDeath -= OnSpiderDeath;
        }
    }

    public void Init(HealthEntity healthEntity) 
    {
        // Later calls are ignored, so handlers are never attached twice.
        if(HealthEntity != null)
            return;

        healthEntity.OnChanged += OnSpiderHealthChanged;
        healthEntity.OnDeath += OnSpiderDeath;
        HealthEntity = healthEntity;
    }

    private void OnSpiderDeath(HealthChangeContext Obj) 
    {
        for (int i = 0; i < DamageEffects.Length; i++)
        {
            for (int j = 0; j < DamageEffects[i].DamageWorkObjects.Length; j++)
            {
                DamageEffects[i].DamageWorkObjects[j].SetActive(false);
            }
        }
    }

    private void OnSpiderHealthChanged(HealthChangeContext Obj) 
    {
        for (int i = 0; i < DamageEffects.Length; i++)
        {
            for (int j = 0; j < DamageEffects[i].DamageWorkObjects.Length; j++)
            {
                // Remaining health as a percentage, e.g. 30 of 100 gives 30, so a threshold of 50
                // shows its objects and one of 20 hides them.
                DamageEffects[i].DamageWorkObjects[j].SetActive(DamageEffects[i].Health > HealthEntity.Current / HealthEntity.Max * 100f);
            }
        }
    }

    [System.Serializable]
    private class DamagableEffect 
    {
        public float Health;
        public GameObject[] DamageWorkObjects;
    }
}
