// Stand-in for the Unity engine's player loop (UnityEngine): the host and tests drive it. It keeps the scene's objects,
// sends the lifecycle messages by name through reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, OnApplicationPause, OnApplicationQuit, OnGUI when asked), resumes coroutines, destroys objects at the
// end of the frame and loads scenes. Time advances by FrameTime (scaled by Time.timeScale) per frame: deterministic.
// An exception thrown by a game callback is logged (LogType.Exception), kept in Exceptions, and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static event Action Resetting;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroys = new List<Object>();
        static string s_PendingScene;
        static int s_Pass;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float elapsed = 0f; ; elapsed += FrameTime)
            {
                if (condition()) return true;
                if (elapsed >= maxSeconds) return false;
                Frame();
            }
        }

        public static void Reset()
        {
            s_PendingScene = null;
            PlayerPrefs.s_NoSave = true;
            try
            {
                DestroyAll();
            }
            finally
            {
                PlayerPrefs.s_NoSave = false;
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            Resources.ClearCache();
            Exceptions.Clear();
            Resetting?.Invoke();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours(false)) Send(mb, Messages.Of(mb).OnApplicationPause, paused);
        }

        public static void SendOnGUI()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours(true)) Send(mb, Messages.Of(mb).OnGUI);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours(false)) Send(mb, Messages.Of(mb).OnApplicationQuit);
            DestroyAll();
        }

        static void DestroyAll()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Transform.m_Parent == null) DestroyNow(go);
        }

        /// <summary>
        /// Unlike Unity's frame, this one runs no FixedUpdate, physics or rendering step. It runs
        /// only Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys and a
        /// pending scene load, in that order.
        /// </summary>
        static void Frame()
        {
            // Destroys made outside a frame (a scene builder, a test) are carried out before it, as Unity does.
            ProcessDestroys();
            Time.BeginFrame();
            foreach (MonoBehaviour mb in ActiveBehaviours(true))
            {
                if (mb.m_Started || !mb.m_EnabledActive || mb.m_Destroyed) continue;
                mb.m_Started = true;
                Send(mb, Messages.Of(mb).Start);
            }
            foreach (MonoBehaviour mb in ActiveBehaviours(true))
                if (mb.m_Started && mb.m_EnabledActive && !mb.m_Destroyed) Send(mb, Messages.Of(mb).Update);
            RunCoroutines(false);
            foreach (MonoBehaviour mb in ActiveBehaviours(true))
                if (mb.m_Started && mb.m_EnabledActive && !mb.m_Destroyed) Send(mb, Messages.Of(mb).LateUpdate);
            ProcessDestroys();
            s_Pass++;
            RunCoroutines(true);
            ProcessDestroys();
            LoadPendingScene();
            Input.EndFrame();
        }

        static List<MonoBehaviour> ActiveBehaviours(bool enabledOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && (mb.m_EnabledActive || !enabledOnly)) list.Add(mb);
            }
            return list;
        }

        // ---- objects ----

        internal static List<GameObject> SceneObjects() => s_Objects;

        internal static void Register(GameObject go) => s_Objects.Add(go);

        internal static int RootIndex(Transform t)
        {
            int index = 0;
            foreach (GameObject go in s_Objects)
            {
                if (go.m_Transform == t) return index;
                if (go.m_Transform.m_Parent == null) index++;
            }
            return -1;
        }

        internal static void SetRootIndex(Transform t, int index)
        {
            GameObject moved = t.gameObject;
            if (!s_Objects.Remove(moved)) return;
            int root = 0;
            for (int i = 0; i < s_Objects.Count; i++)
            {
                if (s_Objects[i].m_Transform.m_Parent != null) continue;
                if (root++ == index) { s_Objects.Insert(i, moved); return; }
            }
            s_Objects.Add(moved);
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour mb && mb.gameObject.activeInHierarchy) ActivateBehaviour(mb);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive) => HierarchyChanged(go, wasActive);

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) ActivateBehaviour(mb);
            else if (mb.m_EnabledActive)
            {
                mb.m_EnabledActive = false;
                Send(mb, Messages.Of(mb).OnDisable);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_Destroyed) ActivateBehaviour(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, Messages.Of(mb).Awake);
            }
            if (mb.m_Enabled && !mb.m_EnabledActive && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_EnabledActive = true;
                Send(mb, Messages.Of(mb).OnEnable);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopCoroutines(mb);
                if (!mb.m_EnabledActive) continue;
                mb.m_EnabledActive = false;
                Send(mb, Messages.Of(mb).OnDisable);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!s_PendingDestroys.Contains(obj)) s_PendingDestroys.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                Object[] batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        /// <summary>
        /// Objects that are neither a GameObject nor a Component, such as a ScriptableObject, are
        /// only marked destroyed here; they get no OnDisable or OnDestroy, which Unity sends to a
        /// destroyed ScriptableObject.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject owner = obj as GameObject ?? (obj as Component)?.gameObject;
            if (owner != null && owner.m_IsTemplate)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                SendDestroy(go);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.m_EnabledActive)
                    {
                        mb.m_EnabledActive = false;
                        Send(mb, Messages.Of(mb).OnDisable);
                    }
                    if (mb.m_Awoken) Send(mb, Messages.Of(mb).OnDestroy);
                }
                c.gameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, Messages.Of(mb).OnDestroy);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendDestroy(child.gameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        // ---- scenes ----

        internal static void RequestScene(string name) => s_PendingScene = name;

        static void LoadPendingScene()
        {
            if (s_PendingScene == null) return;
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            // The name becomes the active scene even when no builder is registered for it, which
            // leaves an empty scene. Unity instead refuses to load a scene missing from the build
            // settings and logs an error.
            SceneManager.SetActive(name);
            if (SceneBuilders.TryGetValue(name, out Action build))
            {
                try { build(); }
                catch (Exception e) { Report(e); }
            }
            try { SceneManager.RaiseLoaded(); }
            catch (Exception e) { Report(e); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            var c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null) c.m_Done = true;
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); c.m_Done = true; return; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = yielded;
                c.m_WaitFrame = Time.s_FrameCount;
                c.m_WaitPass = s_Pass;
                if (yielded is WaitForSeconds wait) c.m_ResumeTime = Time.time + wait.m_Seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
                if ((c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready;
                // Any other yielded value resumes in the next frame. A WaitForFixedUpdate or an
                // AsyncOperation, which Unity holds until the fixed step or the operation ends,
                // waits only one frame here.
                if (c.m_Wait is WaitForEndOfFrame) ready = c.m_WaitPass < s_Pass;
                else if (c.m_Wait is WaitForSeconds) ready = c.m_WaitFrame < Time.s_FrameCount && Time.time >= c.m_ResumeTime;
                else if (c.m_Wait is Coroutine other) ready = other.m_Done;
                else ready = c.m_WaitFrame < Time.s_FrameCount;
                if (ready) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- messages ----

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Send(MonoBehaviour mb, MethodInfo method, params object[] args)
        {
            if (method == null) return;
            try
            {
                object result = method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
                // Any message that returns an IEnumerator, Awake or Update included, runs as a
                // coroutine here; Unity allows this only for some messages, such as Start.
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        sealed class Messages
        {
            static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

            /// <summary>
            /// Only these messages are ever looked up. Others that Unity sends, such as
            /// FixedUpdate, OnApplicationFocus or collision and trigger callbacks, never run here.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnGUI;

            public static Messages Of(MonoBehaviour mb)
            {
                Type type = mb.GetType();
                if (s_Cache.TryGetValue(type, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                    OnGUI = Find(type, "OnGUI")
                };
                s_Cache[type] = m;
                return m;
            }

            static MethodInfo Find(Type type, string name, params Type[] parameters)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, flags, null, parameters, null);
                    if (m != null) return m;
                }
                return null;
            }
        }
    }
}
