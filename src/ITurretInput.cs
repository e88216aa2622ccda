/*
 * Declares a turret input that Zenject can tick, with a lock flag, aim vectors, switching by
 * integer turret index, and shoot start and finish events.
 */
using System;
using UnityEngine;
using Zenject;

public interface ITurretInput : ITickable
{
    bool IsLocked { get; }
    event Action<Vector2> OnAimInput;
    event Action<int> OnSwitchTurret;
    event Action OnShootStart;
    event Action OnShootFinish;
}
