/*
 * Runs each listed turret action in list order with the same attack provider, params provider and
 * arguments; an empty list does nothing.
 */
using System.Collections.Generic;
using Gameplay.Controllers.AttackProviders;

namespace Turrets.InputActions
{
    public class And : ITurretInputAction
    {
        public List<ITurretInputAction> Actions;
        public void Handle(IAttackProvider attackProvider , IParamsProvider paramsProvider, params float[] param)
        {
            for (int i = 0; i < Actions.Count; i++)
                Actions[i].Handle(attackProvider, paramsProvider, param);
        }
    }
}
