/// <summary>
/// One health change: who caused it, who received it, the signed delta (negative for damage, as
/// HealthActions builds it) and where it happened. ToString prints "Null Unit" for a missing side.
/// </summary>
public class HealthChangeContext {
    public IHealthTransmitter Changer;
    public IHealthReceiver Victim;
    public float Delta;
    public UnityEngine.Vector2 Position;

    public HealthChangeContext(IHealthTransmitter changer, IHealthReceiver victim, float delta, UnityEngine.Vector2 position) {
        this.Changer = changer;
        this.Victim = victim;
        this.Delta = delta;
        this.Position = position;
    }

    public override string ToString() {
        string victim = this.Victim == null ? "Null Unit" : this.Victim.Name;
        string changer = this.Changer == null ? "Null Unit" : this.Changer.Name;
        return string.Format($"{victim} change health on {this.Delta} of {changer}.");
    }
}
