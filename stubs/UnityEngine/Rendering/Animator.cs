// Stand-in for the Unity engine's Animator and RuntimeAnimatorController (UnityEngine): keeps the parameters the
// game sets; no animation clips are played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public void SetTrigger(string name) => m_Triggers.Add(name);
    }
}
