// Stand-in for UnityEngine.Animator (engine substitute for running the scripts outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps the parameters set on it; no controller, no states.
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, int> integers = new();

        // The last trigger set (for the host and tests).
        public string LastTrigger { get; private set; }

        // FNV-1a over the name's characters: stable across runs.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = (hash ^ c) * 16777619;
            return unchecked((int)hash);
        }

        public void SetInteger(int id, int value) => integers[id] = value;

        public int GetInteger(int id) => integers.TryGetValue(id, out var value) ? value : 0;

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public void SetTrigger(string name) => LastTrigger = name;
    }
}
