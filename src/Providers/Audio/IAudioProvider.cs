using UnityEngine;

namespace Providers.Audio
{
    /// <summary>
    /// Plays a sound for an object.
    /// </summary>
    public interface IAudioProvider
    {
        void Handle(GameObject gameObject);
    }
}
