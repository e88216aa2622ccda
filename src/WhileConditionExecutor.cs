/*
 * Runs the action a fixed number of times first, then keeps running it while the conditions hold,
 * pausing between runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sirenix.Serialization;

public class WhileConditionExecutor<T> : ConditionExecutorBase<T>
{
	[OdinSerialize]
	private int BeforeWhileCount;
	[OdinSerialize]
	private int MillisecondsBetweenIteration = 100;

	public override async Task ExecuteCondition(Func<Task> execute, IUnitEntity owner, T custom, CancellationToken cancellationToken, params ITarget<T>[] target)
	{
		// E.g. BeforeWhileCount 2 runs the action twice without checking conditions, then the
		// condition loop begins.
		for (int i = 0; i < BeforeWhileCount; i++)
		{
			await execute();
			// Cancellation during this delay throws out of the method. The loop below catches it
			// and stops instead.
			await Task.Delay(MillisecondsBetweenIteration, cancellationToken);
		}
		while (CheckConditions(owner, custom, target) && !cancellationToken.IsCancellationRequested)
		{
			await execute();
			try
			{
				await Task.Delay(MillisecondsBetweenIteration, cancellationToken);
			}
			catch (TaskCanceledException)
			{
				break;
			}
		}
	}
}
