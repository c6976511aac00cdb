// Stand-in for the Unity engine's UIBehaviour (UnityEngine.EventSystems): the base of UI components, with the
// lifecycle messages as protected virtual methods.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }
}
