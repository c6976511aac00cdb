// Stand-in for the Unity engine's EventSystem (UnityEngine.EventSystems): `current` is the enabled event system;
// Click/Drag act as the player, sending pointer events to the handlers on a target (or its nearest parent with
// such a handler) the way Unity's input module does. Input is ignored while event systems exist but none is enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();
        static readonly List<EventSystem> s_All = new List<EventSystem>();

        static EventSystem() { Engine.Resetting += () => { s_Enabled.Clear(); s_All.Clear(); }; }

        public static EventSystem current => s_Enabled.Count > 0 ? s_Enabled[0] : null;

        protected override void Awake() { s_All.Add(this); }
        protected override void OnEnable() { s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); }
        protected override void OnDestroy() { s_All.Remove(this); }

        static bool InputBlocked => current == null && s_All.Exists(system => system != null);

        // A world object is hit through its collider: with the collider off, the ray passes it by.
        static bool ColliderOff(GameObject target) => target.GetComponent<Collider>() is Collider collider && !collider.enabled;

        // Press and release on target (a tap): down, up, then click when the release lands where the press did.
        // Returns false when nothing could receive it (inactive target, input off).
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy || InputBlocked || ColliderOff(target)) return false;
            Input.Touch();
            var data = new PointerEventData(current) { position = Input.mousePosition };
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data))
                ?? GetEventHandler<IPointerClickHandler>(target);
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(target);
            if (clickHandler != null && clickHandler == pressed)
                Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
            return pressed != null;
        }

        // Press at `from`, drag in `steps` equal moves to `to` (the mouse position follows), release there.
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            if (target == null || !target.activeInHierarchy || InputBlocked || ColliderOff(target)) return false;
            Input.Touch();
            Input.SetMousePosition(from);
            var data = new PointerEventData(current) { position = from };
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data))
                ?? GetEventHandler<IPointerClickHandler>(target);
            GameObject dragged = GetEventHandler<IDragHandler>(target);
            if (dragged != null && pressed != dragged)
            {
                // Dragging something else than what was pressed releases the press without a click.
                Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                pressed = null;
            }
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = Vector2.LerpUnclamped(from, to, (float)i / steps);
                data.delta = next - data.position;
                data.position = next;
                Input.SetMousePosition(next);
                Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            }
            data.delta = Vector2.zero;
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(target);
            if (clickHandler != null && clickHandler == pressed)
                Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
            return dragged != null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (Component component in go.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                if (component is Behaviour behaviour && !behaviour.enabled) continue;
                list.Add(handler);
            }
            return list;
        }

        static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static bool Execute<T>(GameObject go, Action<T> send) where T : class
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T handler in handlers) send(handler);
            return handlers.Count > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> send) where T : class
        {
            GameObject handlerObject = GetEventHandler<T>(go);
            Execute(handlerObject, send);
            return handlerObject;
        }
    }
}
