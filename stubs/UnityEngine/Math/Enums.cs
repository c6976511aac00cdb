// Stand-in for the Unity engine's enums KeyCode, SystemLanguage and NetworkReachability (UnityEngine).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        BackQuote = 96,
        F3 = 284,
    }

    public enum SystemLanguage
    {
        English = 10,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }
}
