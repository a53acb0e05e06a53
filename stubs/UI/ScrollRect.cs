// Stand-in for Unity's UI scrolling and layout (UnityEngine.UI ScrollRect and LayoutGroup,
// UnityEngine's RectOffset and RectTransformUtility). A drag moves the content on the enabled axes,
// kept inside the content's bounds (no inertia, no elastic overshoot); any move of the content is
// reported through onValueChanged after LateUpdate. A layout group is laid out after LateUpdate
// when marked dirty.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The UI is a screen-space overlay whose root sits at the screen's centre with scale 1, so a
        /// screen point is a world point and the camera is not needed.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PrevPosition, m_PrevContentSize, m_PrevViewSize;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        protected override void OnEnable()
        {
            base.OnEnable();
            RememberState();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && m_Content != null) m_Dragging = true;
        }

        /// <summary>Moves the content with the finger, on the enabled axes, within its bounds.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || eventData.button != PointerEventData.InputButton.Left) return;
            Transform space = m_Content.parent;
            Vector2 delta = eventData.delta;
            if (space != null)
                delta = space.InverseTransformPoint(eventData.position) - space.InverseTransformPoint(eventData.position - eventData.delta);
            if (!m_Horizontal) delta.x = 0;
            if (!m_Vertical) delta.y = 0;
            m_Content.anchoredPosition += delta;
            m_Content.anchoredPosition += ToContentSpace(OutOfBounds());
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            if (m_Content.anchoredPosition == m_PrevPosition && m_Content.rect.size == m_PrevContentSize
                && viewRect.rect.size == m_PrevViewSize) return;
            RememberState();
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        void RememberState()
        {
            if (m_Content == null) return;
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevContentSize = m_Content.rect.size;
            m_PrevViewSize = viewRect.rect.size;
        }

        // The content's rectangle in the view's space.
        Rect ContentBounds()
        {
            RectTransform view = viewRect;
            Rect r = m_Content.rect;
            Vector2 a = view.InverseTransformPoint(m_Content.TransformPoint(r.min));
            Vector2 b = view.InverseTransformPoint(m_Content.TransformPoint(r.max));
            return new Rect(new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y)), Abs(b - a));
        }

        static Vector2 Abs(Vector2 v) => new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));

        // How far the content must move (in view space) to cover the view again; content smaller
        // than the view stays where its pivot puts it inside the view.
        Vector2 OutOfBounds()
        {
            Rect view = viewRect.rect, c = ContentBounds();
            Vector2 offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float cMin = c.min[axis], cMax = c.max[axis], vMin = view.min[axis], vMax = view.max[axis];
                float excess = (vMax - vMin) - (cMax - cMin);
                if (excess > 0)
                {
                    cMin -= excess * m_Content.pivot[axis];
                    cMax += excess * (1 - m_Content.pivot[axis]);
                }
                if (cMin > vMin) offset[axis] = vMin - cMin;
                else if (cMax < vMax) offset[axis] = vMax - cMax;
            }
            return offset;
        }

        Vector2 ToContentSpace(Vector2 viewDelta)
        {
            Transform space = m_Content.parent;
            if (space == null) return viewDelta;
            RectTransform view = viewRect;
            return space.InverseTransformPoint(view.TransformPoint(viewDelta)) - space.InverseTransformPoint(view.TransformPoint(Vector3.zero));
        }

        /// <summary>0 when the content's left (bottom) edge is at the view's, 1 when its right (top) edge is.</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0;
            Rect view = viewRect.rect, c = ContentBounds();
            float room = c.size[axis] - view.size[axis];
            if (room <= 0) return view.min[axis] > c.min[axis] ? 1 : 0;
            return (view.min[axis] - c.min[axis]) / room;
        }

        void SetNormalized(int axis, float value)
        {
            if (m_Content == null) return;
            Rect view = viewRect.rect, c = ContentBounds();
            float wantedMin = view.min[axis] - value * (c.size[axis] - view.size[axis]);
            Vector2 move = Vector2.zero;
            move[axis] = wantedMin - c.min[axis];
            m_Content.anchoredPosition += ToContentSpace(move);
        }
    }

    /// <summary>Lays out its children: subclasses place them when the group is laid out.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [NonSerialized] List<RectTransform> m_RectChildren = new List<RectTransform>();
        [NonSerialized] internal bool m_Queued;

        public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
        protected RectTransform rectTransform => transform as RectTransform;
        /// <summary>The active children with a RectTransform, as of the last horizontal input pass.</summary>
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform child in transform)
                if (child is RectTransform rt && child.gameObject.activeInHierarchy) m_RectChildren.Add(rt);
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        internal void Rebuild()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        /// <summary>Has the group laid out after this frame's LateUpdate.</summary>
        protected void SetDirty()
        {
            if (IsActive()) CanvasUpdateRegistry.Register(this);
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return;
            currentValue = newValue;
            SetDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetDirty();
        }
        /// <summary>Unity calls this when children are added or removed; the engine core here doesn't.</summary>
        protected virtual void OnTransformChildrenChanged() => SetDirty();
    }
}
