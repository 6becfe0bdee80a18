// A plain stand-in for the Unity engine (UnityEngine): objects, components and MonoBehaviour
// messages and coroutines, only what the game's files call. The host runs them (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Has no == operator of its own, so a destroyed object still compares unequal to null, unlike
    /// Unity, where a destroyed Object equals null.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            // Only a GameObject is destroyed, and it goes at once. A Component argument is ignored
            // and no OnDisable or OnDestroy is sent, unlike Unity, which removes components too
            // and destroys at the end of the frame.
            if (go == null) return;
            go.transform.Detach();
            go.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>Instantiates a prefab loaded by Resources: the stand-in only clones prefabs.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            // Unity clones any object, not only prefabs.
            if (source.prefabLines == null) throw new NotSupportedException("the stand-in instantiates prefabs only");
            GameObject clone = Prefab.Build(source.prefabLines, false);
            clone.name = source.name + "(Clone)";
            Host.roots.Add(clone.transform);
            Host.Wake(clone.transform);
            return original is Component ? clone.GetComponent(original.GetType()) : clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        internal bool isAsset;
        internal string[] prefabLines;
        private bool active = true;

        public Transform transform { get; }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, false)
        {
            Host.roots.Add(transform);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform)) AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect, bool isAsset)
        {
            this.name = name;
            this.isAsset = isAsset;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent here, as Unity would send.
            active = value;
            if (value) Host.Wake(transform);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = AddComponentSilently(type);
            Host.Wake(transform);
            return component;
        }

        internal Component AddComponentSilently(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            component.OnAdded();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>The first active object of that name, or of that path from a root.</summary>
        public static GameObject Find(string name)
        {
            foreach (Transform t in Host.All())
            {
                if (t.gameObject.activeInHierarchy && (t.gameObject.name == name || t.Path() == name)) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null) coroutine.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal bool done;

        internal void Step()
        {
            try
            {
                done = done || !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
            if (done) return;
            wait = routine.Current;
            if (wait is WaitForSeconds seconds) resumeAt = Time.time + seconds.seconds;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
