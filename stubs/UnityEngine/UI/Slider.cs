// Stand-in for UnityEngine.UI.Slider (Unity UI): a clamped value with onValueChanged; a left-to-right drag over its rect sets it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public virtual float value { get => Clamp(m_Value); set => Set(value); }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        float Clamp(float v)
        {
            v = Mathf.Clamp(v, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
            return wholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Clamp(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        /// <summary>Sets the value from the pointer's x across this rect (screen and world units taken as equal).</summary>
        void UpdateDrag(PointerEventData eventData)
        {
            // Unity maps the pointer through the event camera onto the handle's container and
            // honours the slider's direction, while this stub reads its own rect's x, left to
            // right only.
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            Rect r = rt.rect;
            float left = rt.position.x + r.xMin;
            if (r.width > 0f) normalizedValue = Mathf.Clamp01((eventData.position.x - left) / r.width);
        }

        bool CanDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!CanDrag(eventData)) return;
            base.OnPointerDown(eventData);
            // When the press lands on the handle, Unity keeps the grab offset and does not jump,
            // while this stub always moves the value to the pointer.
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (CanDrag(eventData)) UpdateDrag(eventData); }
        /// <summary>
        /// Unity turns off the drag threshold here, while this stub leaves it as it is.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }
}
