// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): drags and scrolls move the content inside the view, with inertia,
// clamping and normalized positions. Rects are compared in world units with scale and rotation ignored.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity, m_PointerStart, m_ContentStart, m_PrevPosition;
        private bool m_Dragging, m_UserMoved;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; m_UserMoved = m_Dragging; }

        public override bool IsActive() => base.IsActive() && m_Content != null;

        static void Edges(RectTransform rt, out Vector2 min, out Vector2 max)
        {
            Rect r = rt.rect;
            Vector2 p = rt.position;
            min = p + r.min;
            max = p + r.max;
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null || viewRect == null) return 0f;
            Edges(viewRect, out Vector2 vMin, out Vector2 vMax);
            Edges(m_Content, out Vector2 cMin, out Vector2 cMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            if (hidden <= 0f) return vMin[axis] > cMin[axis] ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / hidden;
        }

        /// <summary>Moves the content so that the given axis shows <paramref name="value"/> (0 = left/bottom, 1 = right/top).</summary>
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null || viewRect == null) return;
            Edges(viewRect, out Vector2 vMin, out Vector2 vMax);
            Edges(m_Content, out Vector2 cMin, out Vector2 cMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            float delta = (vMin[axis] - value * hidden) - cMin[axis];
            if (Mathf.Abs(delta) < 0.01f) return;
            Vector2 pos = m_Content.anchoredPosition;
            pos[axis] += delta;
            m_Content.anchoredPosition = pos;
            m_Velocity[axis] = 0f;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) m_Content.anchoredPosition = position;
        }

        /// <summary>How far the content, moved by <paramref name="delta"/>, must move back to cover the view (pivot-aligned when smaller).</summary>
        protected Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted || viewRect == null) return offset;
            Edges(viewRect, out Vector2 vMin, out Vector2 vMax);
            Edges(m_Content, out Vector2 cMin, out Vector2 cMax);
            for (int i = 0; i < 2; i++)
            {
                if (i == 0 ? !m_Horizontal : !m_Vertical) continue;
                float lo = cMin[i] + delta[i], hi = cMax[i] + delta[i];
                float excess = (vMax[i] - vMin[i]) - (hi - lo);
                if (excess > 0f) { lo -= excess * m_Content.pivot[i]; hi += excess * (1f - m_Content.pivot[i]); }
                if (lo > vMin[i]) offset[i] = vMin[i] - lo;
                else if (hi < vMax[i]) offset[i] = vMax[i] - hi;
            }
            return offset;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // Unity stores the press point in the view's local space, converted through the press
            // camera, while this stub keeps the raw screen position, so screen and local units are
            // taken as equal.
            m_PointerStart = eventData.position;
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = m_UserMoved = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 position = m_ContentStart + (eventData.position - m_PointerStart);
            // Unity also slows an Elastic drag past the edges with a rubber-band factor, while
            // here Elastic content follows the pointer freely and is pulled back only after
            // release.
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            m_UserMoved = true;
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        /// <summary>After a drag or scroll: inertia and the pull back into the view (content moved by code is left where
        /// it is put). Raises onValueChanged when the content moved.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            // Unity applies the pull-back and inertia whenever there is an offset or velocity,
            // whoever moved the content, while here m_UserMoved limits them to drags and scrolls.
            Vector2 offset = m_UserMoved ? CalculateOffset(Vector2.zero) : Vector2.zero;
            if (!m_Dragging && m_UserMoved && dt > 0f)
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int i = 0; i < 2; i++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[i] != 0f)
                    {
                        // Unity eases the content back with SmoothDamp over elasticity seconds,
                        // while here each frame moves it by the fraction dt / elasticity of the
                        // offset and snaps once the offset is under half a unit.
                        position[i] += Mathf.Abs(offset[i]) < 0.5f ? offset[i] : offset[i] * Mathf.Clamp01(dt / Mathf.Max(m_Elasticity, 0.0001f));
                        m_Velocity[i] = 0f;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[i] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[i]) < 1f) m_Velocity[i] = 0f;
                        position[i] += m_Velocity[i] * dt;
                    }
                    else m_Velocity[i] = 0f;
                }
                if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
                SetContentAnchoredPosition(position);
                m_UserMoved = m_Velocity != Vector2.zero || CalculateOffset(Vector2.zero) != Vector2.zero;
            }
            if (m_Dragging && m_Inertia && dt > 0f)
                m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / dt, dt * 10f);
            // Unity also raises onValueChanged when the view or content bounds change, while here
            // only a change of anchored position raises it.
            if (m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = m_Content.anchoredPosition;
            }
        }

        protected override void OnEnable() { base.OnEnable(); if (m_Content != null) m_PrevPosition = m_Content.anchoredPosition; }
        protected override void OnDisable() { m_Dragging = m_UserMoved = false; m_Velocity = Vector2.zero; base.OnDisable(); }
    }
}
