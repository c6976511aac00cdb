// Stand-in for the Unity engine's GameObject (UnityEngine): a named object with a Transform and components, active
// flags, tag and layer; AddComponent runs Awake/OnEnable when the object is active in the hierarchy, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;
        internal bool m_DontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_IsTemplate = template;
            m_Transform = (Transform)Activator.CreateInstance(typeof(Transform), true);
            Attach(m_Transform);
            if (!template) Engine.Register(this);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is accepted as the layer in this stub, while Unity takes only layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => !m_IsTemplate && !m_Destroyed && ActiveChain;

        internal bool ActiveChain => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.ActiveChain);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, before);
        }

        void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        internal Component CreateComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_Transform)) return m_Transform;
                var replacement = (Transform)Activator.CreateInstance(type, true);
                replacement.m_GameObject = this;
                replacement.CopyTransform(m_Transform);
                replacement.m_Parent = m_Transform.m_Parent;
                if (replacement.m_Parent != null)
                {
                    List<Transform> siblings = replacement.m_Parent.m_Children;
                    siblings[siblings.IndexOf(m_Transform)] = replacement;
                }
                replacement.m_Children.AddRange(m_Transform.m_Children);
                foreach (Transform child in replacement.m_Children) child.m_Parent = replacement;
                m_Components[m_Components.IndexOf(m_Transform)] = replacement;
                m_Transform.m_Destroyed = true;
                m_Transform = replacement;
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            Component component = CreateComponent(componentType);
            Engine.ComponentAdded(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result, true);
            return result.ToArray();
        }

        // The object searched is always included, active or not; inactive children only when includeInactive.
        // Prefab templates are never active in the hierarchy; they are searched as if they were in the scene.
        static void Collect<T>(GameObject go, bool includeInactive, List<T> result, bool self = false)
        {
            if (!self && !includeInactive && !(go.m_IsTemplate ? go.ActiveChain : go.activeInHierarchy)) return;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T t) result.Add(t);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, result);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                int i = parts.Length - 1;
                for (; i >= 0 && parts[i].Length > 0; i--)
                {
                    if (t == null || t.name != parts[i]) break;
                    t = t.m_Parent;
                }
                if (i >= 0 && parts[i].Length > 0) continue;
                if (fromRoot && t != null) continue;
                return go;
            }
            return null;
        }
    }
}
