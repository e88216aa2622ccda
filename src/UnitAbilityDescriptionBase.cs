/*
 * Base for unit abilities. The public Execute wraps the subclass's Execute with animation state,
 * an optional condition executor and pause or cancel checks, then calls OnEndExecute. With
 * AwaitingAnimationTime near zero, the animation flag spans the whole run; otherwise it is set
 * only around the delay and the action.
 */
using System;
using System.Threading.Tasks;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public abstract class UnitAbilityDescriptionBase<T> : Balance.BalanceObject {
    [OdinSerialize] protected float AwaitingAnimationTime;
    [OdinSerialize] protected IConditionExecutor<T> Executor;
    [OdinSerialize] protected ITarget<T>[] Target;

    protected abstract bool Execute(IUnitEntity owner, UnitDescription description, T customObject, AiContext context, string animationTrigger);

    public virtual async Task Execute(AiContext context, T customObject, string animationTrigger = "") {
        if (AwaitingAnimationTime <= 0.001f && !string.IsNullOrWhiteSpace(animationTrigger)) {
            context.Unit.SetState(animationTrigger, true);
        }

        if (Executor == null) {
            await ExecuteAbility();
        } else {
            // The executor gets the work as a delegate along with the unit, argument, token and
            // targets. While paused, the work keeps yielding and gives up on cancellation, an
            // empty unit name or death.
            await Executor.ExecuteCondition(async () => {
                while (context.IsPause) {
                    await Task.Yield();

                    if (context.Token.IsCancellationRequested || string.IsNullOrEmpty(context.Unit.Name) || context.Unit.IsDead) {
                        return;
                    }
                }

                await ExecuteAbility();
            }, context.Unit, customObject, context.Token, this.Target);
        }

        if (AwaitingAnimationTime <= 0.001f && !string.IsNullOrWhiteSpace(animationTrigger)) {
            context.Unit.SetState(animationTrigger, false);
        }

        OnEndExecute();

        async Task ExecuteAbility() {
            if (AwaitingAnimationTime >= 0.001f && !string.IsNullOrWhiteSpace(animationTrigger)) {
                context.Unit.SetState(animationTrigger, true);

                try {
                    // A cancelled or failed delay clears the animation flag and skips the action.
                    await Task.Delay(TimeSpan.FromSeconds(AwaitingAnimationTime), context.Token);
                } catch {
                    context.Unit.SetState(animationTrigger, false);
                    return;
                }
            }

            // The subclass's result is not checked here.
            Execute(context.Unit, context.Description, customObject, context, animationTrigger);

            if (AwaitingAnimationTime >= 0.001f && !string.IsNullOrWhiteSpace(animationTrigger)) {
                context.Unit.SetState(animationTrigger, false);
            }
        }
    }
    protected virtual void OnEndExecute() { }
}
