/*
 * Runs the action once when the conditions hold and the token is not cancelled, then yields once
 * in either case.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public class CheckConditionExecutor<T> : ConditionExecutorBase<T>
{
	public override async Task ExecuteCondition(Func<Task> execute, IUnitEntity owner, T custom, CancellationToken cancellationToken, params ITarget<T>[] target)
	{
		if (CheckConditions(owner, custom, target) && !cancellationToken.IsCancellationRequested)
		{
			await execute();
		}
		await Task.Yield();
	}
}
