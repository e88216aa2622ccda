/*
 * Handles a turret input using attack and parameter providers plus a variable-length list of float
 * arguments.
 */
using UnityEngine;

public interface ITurretInputAction
{
	void Handle(IAttackProvider attackProvider , IParamsProvider paramsProvider, params float[] param);
}
