/// <summary>
/// A relic kind: a resource that is collected once and unlocks something instead of filling the
/// wallet.
/// </summary>
public class DraggingRelicDescription : DraggingResourceDescription
{
}
