using System;

/// <summary>
/// Gets a lookup that finds another ability of the player by its exact runtime type.
/// </summary>
public interface IDependenceOnAnotherAbility
{
    void SetFuncSet(Func<Type, IPlayerAbility> func);
}
