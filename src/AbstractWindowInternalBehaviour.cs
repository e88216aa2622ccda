using UnityEngine;

/// <summary>
/// Base for behaviours inside a window; the window reference is serialized but hidden in the
/// inspector.
/// </summary>
public abstract class AbstractWindowInternalBehaviour : MonoBehaviour
{
    [SerializeField, HideInInspector] protected Window window;
}
