namespace Physics
{
	/// <summary>
	///     A damageable thing in the world with a trigger collider.
	/// </summary>
	public interface ICollision : IHealthReceiver, ITransform
	{
		CollisionTriggerBase Collision { get; }
	}
}
