// A plain stand-in for the Unity engine: the host's part that Unity's player does, for the start
// (example/) and the tests: the one scene, the frame loop at a fixed 1/30 s, MonoBehaviour messages,
// coroutines, the pointer events of the event system, and the listing of the visible screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>What the screen shows of one Graphic: its path under the Canvas and its visible screen rect.</summary>
    public sealed class ScreenItem
    {
        public GameObject gameObject;
        public string path;
        public Rect rect;
        public string info;
        public bool raycastable;
        internal bool opaque;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} [{1:0},{2:0} {3:0}x{4:0}]{5}", path, rect.x, rect.y, rect.width, rect.height, info);
    }

    public static class Host
    {
        private sealed class Pointer
        {
            public PointerEventData data;
            public GameObject press;
            public GameObject drag;
            public bool dragging;
            public bool eligibleForClick = true;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<int, Pointer> pointers = new Dictionary<int, Pointer>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The errors logged (Debug.LogError, exceptions in messages, coroutines and handlers) since Reset.</summary>
        public static IReadOnlyList<string> Errors => Debug.errors;

        /// <summary>Empties the scene, as before a new one loads.</summary>
        public static void Reset()
        {
            // Clearing the roots drops the objects without any OnDisable or OnDestroy message,
            // unlike a scene unload in Unity.
            roots.Clear();
            coroutines.Clear();
            pointers.Clear();
            Input.touches.Clear();
            Input.mousePosition = Vector3.zero;
            Time.time = 0;
            Debug.errors.Clear();
        }

        internal static IEnumerable<Transform> All()
        {
            foreach (Transform root in roots.ToArray())
            {
                foreach (Transform t in Subtree(root)) yield return t;
            }
        }

        private static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (Transform child in t.children.ToArray())
            {
                foreach (Transform d in Subtree(child)) yield return d;
            }
        }

        /// <summary>Awake, once, for the behaviours of this subtree that are active.</summary>
        internal static void Wake(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Transform node in Subtree(t))
            {
                if (!node.gameObject.activeInHierarchy) continue;
                foreach (Component component in node.gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && !behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        Send(behaviour, "Awake");
                    }
                }
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (Transform t in All())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component component in t.gameObject.components)
                {
                    // Every behaviour on an active object takes part because this stub has no
                    // enabled flag, unlike Unity, which skips messages such as Update on disabled
                    // behaviours.
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        /// <summary>Calls the message found by name at any access level, as Unity does.</summary>
        private static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method != null) Safely(() => method.Invoke(behaviour, null));
        }

        private static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        /// <summary>One frame: fixed-update coroutines, Start, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            // Only coroutines that wait on WaitForFixedUpdate resume here, once a frame, and no
            // FixedUpdate message is sent. Unity also calls FixedUpdate on behaviours, zero or
            // more times a frame, by its fixed timestep.
            Resume(c => c.wait is WaitForFixedUpdate);
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started || !behaviour.gameObject.activeInHierarchy) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.activeInHierarchy) Send(behaviour, "Update");
            }
            Resume(c => !(c.wait is YieldInstruction) || (c.wait is WaitForSeconds && Time.time >= c.resumeAt - 1e-4f));
            foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, "LateUpdate");
            Resume(c => c.wait is WaitForEndOfFrame);
            for (int i = 0; i < Input.touches.Count; i++)
            {
                Touch touch = Input.touches[i];
                touch.deltaPosition = Vector2.zero;
                Input.touches[i] = touch;
            }
        }

        private static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && !coroutine.owner.gameObject.destroyed && ready(coroutine)) coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done || c.owner.gameObject.destroyed);
        }

        /// <summary>OnApplicationQuit on every active behaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, "OnApplicationQuit");
        }

        /// <summary>A pointer goes down: pointerId -1 for the mouse, the finger's index for a touch.</summary>
        public static void PointerDown(int pointerId, Vector2 position)
        {
            Pointer pointer = pointers[pointerId] = new Pointer();
            pointer.data = new PointerEventData { pointerId = pointerId, position = position };
            if (pointerId >= 0) Input.touches.Add(new Touch { fingerId = pointerId, position = position });
            GameObject hit = Hit(pointer.data);
            IPointerDownHandler down = Handler<IPointerDownHandler>(hit);
            if (down != null) Safely(() => down.OnPointerDown(pointer.data));
            pointer.press = (down as Component)?.gameObject ?? (Handler<IPointerClickHandler>(hit) as Component)?.gameObject;
            pointer.drag = (Handler<IDragHandler>(hit) as Component)?.gameObject;
        }

        public static void PointerMove(int pointerId, Vector2 position)
        {
            Pointer pointer = pointers[pointerId];
            pointer.data.delta = position - pointer.data.position;
            pointer.data.position = position;
            int index = Input.touches.FindIndex(t => t.fingerId == pointerId);
            if (index >= 0)
            {
                Touch touch = Input.touches[index];
                touch.deltaPosition += position - touch.position;
                touch.position = position;
                Input.touches[index] = touch;
            }
            // A move only updates the raycast result and the mouse position, and no pointer enter
            // or exit events are sent, although Unity's event system sends them.
            Hit(pointer.data);
            // Any nonzero move starts a drag, unlike Unity's event system, which waits until the
            // pointer has moved past its drag threshold, 10 pixels by default.
            if (pointer.drag == null || pointer.data.delta == Vector2.zero) return;
            if (!pointer.dragging)
            {
                if (pointer.press != pointer.drag)
                {
                    IPointerUpHandler up = pointer.press?.GetComponent<IPointerUpHandler>();
                    if (up != null) Safely(() => up.OnPointerUp(pointer.data));
                    pointer.press = null;
                }
                pointer.eligibleForClick = false;
                pointer.dragging = true;
                IBeginDragHandler begin = pointer.drag.GetComponent<IBeginDragHandler>();
                if (begin != null) Safely(() => begin.OnBeginDrag(pointer.data));
            }
            Safely(() => pointer.drag.GetComponent<IDragHandler>().OnDrag(pointer.data));
        }

        public static void PointerUp(int pointerId)
        {
            Pointer pointer = pointers[pointerId];
            pointers.Remove(pointerId);
            GameObject hit = Hit(pointer.data);
            IPointerUpHandler up = pointer.press?.GetComponent<IPointerUpHandler>();
            if (up != null) Safely(() => up.OnPointerUp(pointer.data));
            IPointerClickHandler click = Handler<IPointerClickHandler>(hit);
            if (pointer.eligibleForClick && pointer.press != null && (click as Component)?.gameObject == pointer.press)
            {
                Safely(() => click.OnPointerClick(pointer.data));
            }
            IEndDragHandler end = pointer.dragging ? pointer.drag.GetComponent<IEndDragHandler>() : null;
            if (end != null) Safely(() => end.OnEndDrag(pointer.data));
            Input.touches.RemoveAll(t => t.fingerId == pointerId);
        }

        private static GameObject Hit(PointerEventData data)
        {
            Input.mousePosition = data.position;
            ScreenItem top = Graphics().FindLast(item => item.raycastable && item.rect.Contains(data.position));
            data.pointerCurrentRaycast = new RaycastResult { gameObject = top?.gameObject };
            return top?.gameObject;
        }

        /// <summary>The first component of that kind from the object up its parents.</summary>
        private static T Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go?.transform; t != null; t = t.parent)
            {
                T handler = t.GetComponent<T>();
                if (handler != null) return handler;
            }
            return null;
        }

        internal static Rect WorldRect(RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
        }

        /// <summary>The visible screen: the Graphics from the topmost opaque full-screen one up, in draw order.</summary>
        public static List<ScreenItem> ListScreen()
        {
            List<ScreenItem> items = Graphics();
            int first = Math.Max(items.FindLastIndex(item => item.opaque), 0);
            return items.GetRange(first, items.Count - first);
        }

        /// <summary>Every visible Graphic under the Canvas in draw order (later sibling on top), clipped by Masks.</summary>
        private static List<ScreenItem> Graphics()
        {
            List<ScreenItem> items = new List<ScreenItem>();
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas == null) return items;
            foreach (Transform child in canvas.transform.children.ToArray())
            {
                Collect(child, child.gameObject.name, new Rect(0, 0, Screen.width, Screen.height), 1, true, items);
            }
            return items;
        }

        private static void Collect(Transform t, string path, Rect clip, float alpha, bool blocks, List<ScreenItem> items)
        {
            if (!t.gameObject.activeSelf || !(t is RectTransform rectTransform)) return;
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null)
            {
                alpha *= group.alpha;
                blocks &= group.blocksRaycasts;
            }
            Rect world = WorldRect(rectTransform);
            Rect screen = new Rect(world.x + Screen.width / 2f, world.y + Screen.height / 2f, world.width, world.height);
            Rect visible = Rect.MinMaxRect(Math.Max(screen.xMin, clip.xMin), Math.Max(screen.yMin, clip.yMin), Math.Min(screen.xMax, clip.xMax), Math.Min(screen.yMax, clip.yMax));
            Graphic graphic = t.GetComponent<Graphic>();
            if (graphic != null && alpha > 0 && visible.width > 0 && visible.height > 0)
            {
                items.Add(new ScreenItem
                {
                    gameObject = t.gameObject,
                    path = path,
                    rect = visible,
                    info = Info(graphic),
                    raycastable = graphic.raycastTarget && blocks,
                    opaque = alpha >= 1 && graphic.color.a >= 1 && visible.width >= Screen.width && visible.height >= Screen.height
                });
            }
            if (t.GetComponent<Mask>() != null) clip = visible;
            foreach (Transform child in t.children.ToArray())
            {
                Collect(child, path + "/" + child.gameObject.name, clip, alpha, blocks, items);
            }
        }

        private static string Info(Graphic graphic)
        {
            switch (graphic)
            {
                case Text text:
                    return " text=" + text.text;
                case RawImage rawImage:
                    Texture texture = rawImage.texture;
                    return " texture=" + (texture == null ? "none" : string.Format("{0}({1}x{2})", texture.name, texture.width, texture.height));
                case Image image:
                    return image.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, " fill={0:0.##}", image.fillAmount) : "";
                default:
                    return "";
            }
        }
    }
}
