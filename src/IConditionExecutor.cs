/*
 * Contract for running an action subject to conditions checked against targets.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public interface IConditionExecutor<T>
{
	Task ExecuteCondition(Func<Task> execute, IUnitEntity owner, T custom, CancellationToken cancellationToken, params ITarget<T>[] target);
}
