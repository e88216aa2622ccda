/*
 * Spawns a hit effect when the parent's health receiver takes damage from an attack provider.
 * Awake requires an IHealthReceiver or IHealthView on the parent and logs an error and removes
 * this component otherwise. Start resolves the receiver, either directly or through the view, and
 * subscribes to its health events; OnDestroy unsubscribes.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class HealthChangedAnimationView : MonoBehaviour {
    [SerializeField] private string TriggerKey;
    [SerializeField] private bool IsSpriteLeft;
    [SerializeField] private bool IsUseNormal;
    [SerializeField] private Transform Target;

    private IHealthReceiver Receiver;

    private void Awake() {
        if (transform.parent) {
            if (!transform.parent.TryGetComponent(out IHealthReceiver _) && !transform.parent.TryGetComponent(out IHealthView _)) {
                Debug.LogErrorFormat("Компонент {0} должен содержать компоненты {1} или {2} в родительском объекте {3}", nameof(HealthChangedAnimationView), nameof(IHealthReceiver), nameof(IHealthView), transform.parent.name);
                Destroy(this);
            }
        } else {
            Debug.LogErrorFormat("Компонент {0} должен содержать компоненты {1} или {2} в родительском объекте", nameof(HealthChangedAnimationView), nameof(IHealthReceiver), nameof(IHealthView));
            Destroy(this);
        }
    }

    private void Start() {
        // The parent's own receiver is tried first; the view's receiver is the fallback.
        if (!transform.parent.TryGetComponent(out Receiver)) {
            Receiver = transform.parent.GetComponent<IHealthView>().Receiver;
        }

        Receiver.Health.OnChanged += this.HealthOnChanged;
        Receiver.Health.OnDeath += this.HealthOnDeath;
    }

    private void OnDestroy() {
        if (Receiver != null && Receiver.Health != null) {
            Receiver.Health.OnChanged -= this.HealthOnChanged;
            Receiver.Health.OnDeath -= this.HealthOnDeath;
        }
    }

    private void HealthOnChanged(HealthChangeContext Obj) {
        // Heals and zero changes spawn nothing; only negative deltas count as hits.
        if (Obj.Delta >= 0) {
            return;
        }

        // Damage without an attack provider as changer, such as HealthActions.Kill, spawns no
        // effect.
        IAttackProvider attackProvider = Obj.Changer as IAttackProvider;

        if (attackProvider != null) {
            Transform effect = Instantiate(Target, Obj.Position, Quaternion.identity);

            if (IsUseNormal) {
                // Uses the attack direction when IsSpriteLeft is set and its opposite otherwise.
                effect.right = (IsSpriteLeft ? attackProvider.AttackDirection : -attackProvider.AttackDirection);
            }

            effect.GetComponent<Animator>().SetTrigger(TriggerKey);
        }
    }

    private void HealthOnDeath(HealthChangeContext Obj) {
        // When the receiver is still alive after a death event, the handlers leave the victim's
        // health and are added again on the receiver's.
        if (Receiver.Health.IsAlive) {
            Obj.Victim.Health.OnChanged -= this.HealthOnChanged;
            Obj.Victim.Health.OnDeath -= this.HealthOnDeath;

            Receiver.Health.OnChanged += this.HealthOnChanged;
            Receiver.Health.OnDeath += this.HealthOnDeath;
        }
    }
}
