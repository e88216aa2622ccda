/*
 * Base hook for skipping a window; Skip does nothing here and can be overridden.
 */
using UnityEngine;

public class SkippableWindow :MonoBehaviour
{
    public virtual void Skip()
    {
    }
}
