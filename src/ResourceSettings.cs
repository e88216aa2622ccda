/*
 * Common is the first resource, while RandomRare never picks index 0; for example, four entries
 * give index 1 to 3, so at least two entries are needed.
 */
using UnityEngine;

public class ResourceSettings : Balance.BalanceObject
{
    public DraggingResourceDescription[] Resources;

    public DraggingResourceDescription Common => Resources[0];
    public DraggingResourceDescription Random => Resources[UnityEngine.Random.Range(0, Resources.Length)];
    public DraggingResourceDescription RandomRare => Resources[UnityEngine.Random.Range(1, Resources.Length)];
}
