using UnityEngine;

//Требованию: реализовать класс, обращение к экземпляру которого будет выполняться по статическому вызову
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T InstanceCached;

    /// <summary>
    /// Lazily finds an existing T or creates one on a new GameObject; either way the object is kept
    /// across scene loads.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (InstanceCached == null)
            {
                InstanceCached = FindObjectOfType<T>();

                GameObject newInstance;

                if (InstanceCached == null)
                {
                    newInstance = new GameObject(typeof(T) + " (Singleton)");
                    InstanceCached = newInstance.AddComponent<T>();
                }
                else
                {
                    newInstance = InstanceCached.gameObject;
                }

                DontDestroyOnLoad(newInstance);
            }

            return InstanceCached;
        }
    }

    // Когда наследуемся от MonoBehaviour и хотим использовать свои методы 
    // из базового класса и дополнить его своими,
    // то следует делать таким образом
    public virtual void Awake()
    {
        // The bool cast uses Unity's null check, so a destroyed instance counts as missing and is
        // replaced.
        if (!(bool)InstanceCached)
        {
            InstanceCached = this as T;
            DontDestroyOnLoad(InstanceCached.gameObject);
        }
        else if (InstanceCached != this)
        {
            // A second copy destroys its own GameObject and skips AwakeInternal, so only the first
            // instance keeps running.
            Destroy(gameObject);
            return;
        }

        AwakeInternal();
    }

    protected virtual void AwakeInternal()
    {
    }
}
