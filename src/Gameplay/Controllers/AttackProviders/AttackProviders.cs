// The namespace that the turret input actions import. IAttackProvider and IParamsProvider are
// global, because their other users import nothing; this namespace holds nothing else.
namespace Gameplay.Controllers.AttackProviders
{
}
