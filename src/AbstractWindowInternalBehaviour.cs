using UnityEngine;

/// <summary>
/// Base for behaviours inside a window; the window reference is serialized but hidden in the
/// inspector, and found up the hierarchy on first use when nothing filled it.
/// </summary>
public abstract class AbstractWindowInternalBehaviour : MonoBehaviour
{
    [SerializeField, HideInInspector] private Window windowReference;

    protected Window window => windowReference ? windowReference : windowReference = GetComponentInParent<Window>(true);
}
