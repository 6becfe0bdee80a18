// A plain stand-in for the Unity engine (UnityEngine.UI, .EventSystems, .Events, CanvasGroup):
// only the members the game's files and prefabs use. The host dispatches the pointer events (Host.cs).
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public RaycastResult pointerCurrentRaycast;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>Clips what its children show and where they take raycasts to its rect.</summary>
    public class Mask : UIBehaviour { }

    /// <summary>Takes the pointer down itself, as Unity's Selectable does, and clicks on the up over it.</summary>
    public class Button : UIBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public void OnPointerDown(PointerEventData eventData) { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        /// <summary>
        /// Invokes onClick without the active and interactable checks that Unity's Button makes
        /// before it clicks.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    /// <summary>Lines up its active children from the left, vertically centered.</summary>
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing;

        /// <summary>
        /// Places the children again on every LateUpdate, using only spacing and each child's
        /// sizeDelta. Unity's group also applies padding, child alignment and child size control,
        /// and it runs through the layout rebuild system.
        /// </summary>
        protected virtual void LateUpdate()
        {
            float x = 0;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform rect)) continue;
                rect.anchorMin = rect.anchorMax = new Vector2(0, 0.5f);
                rect.anchoredPosition = new Vector2(x + rect.sizeDelta.x * rect.pivot.x, 0);
                x += rect.sizeDelta.x + spacing;
            }
        }
    }

    /// <summary>Drag moves the content on its enabled axes within the viewport's bounds; no inertia.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        private Vector2 pointerStartLocalCursor;
        private Vector2 contentStartPosition;

        private RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

        public float horizontalNormalizedPosition
        {
            get
            {
                Rect c = Host.WorldRect(content), v = Host.WorldRect(viewRect);
                if (c.width <= v.width) return v.xMin > c.xMin ? 1 : 0;
                return (v.xMin - c.xMin) / (c.width - v.width);
            }
            set
            {
                Rect c = Host.WorldRect(content), v = Host.WorldRect(viewRect);
                float contentMin = v.xMin - value * (c.width - v.width);
                content.anchoredPosition += new Vector2(contentMin - c.xMin, 0);
            }
        }

        /// <summary>
        /// Has an empty body. Unity's ScrollRect uses LateUpdate for inertia, elastic return and
        /// scrollbar updates.
        /// </summary>
        protected virtual void LateUpdate() { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out pointerStartLocalCursor);
            contentStartPosition = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out Vector2 localCursor);
            Vector2 position = contentStartPosition + (localCursor - pointerStartLocalCursor);
            Vector2 old = content.anchoredPosition;
            content.anchoredPosition = new Vector2(horizontal ? position.x : old.x, vertical ? position.y : old.y);
            Rect c = Host.WorldRect(content), v = Host.WorldRect(viewRect);
            // Clamps the content inside the view at once, as Unity's Clamped movement type does.
            // Unity's default Elastic type lets the content go past the edge and spring back.
            content.anchoredPosition += new Vector2(horizontal ? Offset(c.xMin, c.xMax, v.xMin, v.xMax, content.pivot.x) : 0,
                                                    vertical ? Offset(c.yMin, c.yMax, v.yMin, v.yMax, content.pivot.y) : 0);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>Keeps the content over the view; a content smaller than the view stays at its pivot's side.</summary>
        private static float Offset(float contentMin, float contentMax, float viewMin, float viewMax, float pivot)
        {
            if (contentMax - contentMin <= viewMax - viewMin) return Mathf.Lerp(viewMin - contentMin, viewMax - contentMax, pivot);
            if (contentMin > viewMin) return viewMin - contentMin;
            if (contentMax < viewMax) return viewMax - contentMax;
            return 0;
        }
    }
}
