/*
 * Base for condition executors. It combines target checks with an All or Any mask and can invert
 * the result with IsNot.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sirenix.Serialization;

public abstract class ConditionExecutorBase<T> : IConditionExecutor<T>
{
	protected enum ConditionMask
	{
		All,
		Any
	}

	[OdinSerialize]
	private ConditionMask ExecuteMask;
	[OdinSerialize]
	private bool IsNot;

	public abstract Task ExecuteCondition(Func<Task> execute, IUnitEntity owner, T custom, CancellationToken cancellationToken, params ITarget<T>[] target);

	protected bool CheckConditions(IUnitEntity owner, T custom, params ITarget<T>[] targets)
	{
		// Any needs one passing target and All needs every target. With no targets, Any gives
		// false and All gives true before IsNot is applied.
		bool flag = (ExecuteMask == ConditionMask.Any && targets.Any((ITarget<T> x) => x.CheckCompleted(owner, custom))) || (ExecuteMask == ConditionMask.All && targets.All((ITarget<T> x) => x.CheckCompleted(owner, custom)));
		if (!IsNot)
		{
			return flag;
		}
		return !flag;
	}
}
