// Stand-in for UnityEngine.Audio's AudioMixer (UnityEngine.AudioModule): only what src/ uses.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    // Keeps the exposed parameters set on it, by name.
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        // False for a parameter never set (the editor's exposed defaults are not known here).
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
