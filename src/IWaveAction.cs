/*
 * Handles a wave action for a foe entity asynchronously; the cancellation token lets the caller
 * stop it.
 */
using System.Threading;
using System.Threading.Tasks;

public interface IWaveAction
{
	Task Handle(FoeEntity foeEntity, CancellationToken token);
}
