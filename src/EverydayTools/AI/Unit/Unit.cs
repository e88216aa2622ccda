// The namespace that the enemy AI files import; the AI types themselves are global, so it holds
// nothing.
namespace EverydayTools.AI.Unit
{
}
