// Stand-in for UnityEngine's Animator (UnityEngine.AnimationModule): only what src/ uses.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plays nothing; keeps its parameters (a trigger is a bool that SetTrigger sets and ResetTrigger
    // clears). State callbacks are raised by whoever plays the engine's part, through StateMachineBehaviour.
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();

        // A deterministic hash of the name (FNV-1a), the key of every parameter.
        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => bools[id] = true;

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id) => bools[id] = false;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => bools[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => bools.TryGetValue(id, out var value) && value;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value) => floats[id] = value;

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => floats.TryGetValue(id, out var value) ? value : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value) => ints[id] = value;

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public int GetInteger(int id) => ints.TryGetValue(id, out var value) ? value : 0;

        // No state machine runs, so there is no state to jump to and nothing to rebind.
        public void Play(string stateName)
        {
        }

        public void Rebind()
        {
        }
    }
}
