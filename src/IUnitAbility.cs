/*
 * Declares a unit ability that runs asynchronously against an AI context and completes through the
 * returned Task.
 */
using System.Threading.Tasks;

public interface IUnitAbility
{
	Task Execute(AiContext context);
}
