/*
 * Data record binding a key, and whether it acts on release, to a turret input action.
 */
using UnityEngine;

public class TurretInput
{
    public TurretInputTag Tag;
    public KeyCode Input;
    public bool OnRelease;
    public ITurretInputAction Action;
}
