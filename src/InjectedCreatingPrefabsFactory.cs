/*
 * All Instantiate overloads pass a copying delegate to Create, which injects the result from the
 * DI container; Inject alone injects an existing object. For GameObject or Component prefabs,
 * Create also toggles the active state around the copy, while other assets are copied and injected
 * directly.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Instantiates prefabs and injects the copies from the container of the scene, before their Awake.
/// </summary>
public class InjectedCreatingPrefabsFactory
{
    private readonly DiContainer Container;

    public InjectedCreatingPrefabsFactory(DiContainer container)
    {
        Container = container;
    }

    public T Instantiate<T>(T prefab) where T : Object
    {
        return Create(prefab, () => Object.Instantiate(prefab));
    }

    public T Instantiate<T>(T prefab, Transform parent) where T : Object
    {
        return Create(prefab, () => Object.Instantiate(prefab, parent));
    }

    public T Instantiate<T>(T prefab, Vector3 position) where T : Object
    {
        // Spawns the copy unrotated and without a parent.
        return Instantiate(prefab, position, Quaternion.identity);
    }

    public T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
    {
        return Create(prefab, () => Object.Instantiate(prefab, position, rotation, parent));
    }

    public void Inject<T>(T instance)
    {
        Container.Inject(instance);
    }

    /// <summary>
    /// The prefab is deactivated while it is copied, so the copy wakes only after it is injected.
    /// </summary>
    private T Create<T>(T prefab, System.Func<T> instantiate) where T : Object
    {
        // Any other Object, such as a ScriptableObject, has no GameObject to deactivate.
        var source = prefab as GameObject ?? (prefab as Component)?.gameObject;
        if (source == null)
        {
            var asset = instantiate();
            Container.Inject(asset);
            return asset;
        }

        var wasActive = source.activeSelf;
        source.SetActive(false);
        T copy;
        try
        {
            copy = instantiate();
        }
        finally
        {
            // Runs even if instantiation throws, so the prefab never stays deactivated.
            source.SetActive(wasActive);
        }

        var gameObject = copy as GameObject ?? (copy as Component).gameObject;
        // Passing true also reaches behaviours on inactive children.
        foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            Container.Inject(behaviour);
        // A prefab that was inactive yields an inactive copy.
        gameObject.SetActive(wasActive);
        return copy;
    }
}
