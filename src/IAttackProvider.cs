using UnityEngine;

/// <summary>
/// Where a shot starts and which way it goes; also orients the hit effects of what it damages.
/// </summary>
public interface IAttackProvider
{
    Vector2 AttackDirection { get; }
    Vector2 AttackPoint { get; }
}
