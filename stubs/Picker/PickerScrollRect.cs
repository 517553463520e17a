// Stand-in for the Picker UI asset's PickerScrollRect (with the game's scroll events): a ScrollRect whose items
// are the PickerItems under its content; scrolling to an item animates the content over a short time.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Picker
{
    [AddComponentMenu("UI/Picker/PickerScrollRect", 1030)]
    public class PickerScrollRect : ScrollRect
    {
        public delegate void ScrollToStartHandler();
        public delegate void ScrollUpdateHandler(float percentage);
        public delegate void ScrollToCompleteHandler(PickerScrollRect sender);

        /// <summary>Raised when an animated scroll starts, with its progress (0..1) every frame, and when it ends.</summary>
        public event ScrollToStartHandler onScrollToStart;
        public event ScrollUpdateHandler onScrollUpdate;
        public event ScrollToCompleteHandler onScrollToComplete;

        [SerializeField] private float scrollDuration = 0.3f;

        PickerItem m_Target;
        Vector2 m_From, m_To;
        float m_Elapsed = -1f;
        bool m_Callback;

        /// <summary>Part of the animation (0..1) during which the content moves; before it and after it, it holds.</summary>
        public float ScrollAnimStartPercentage { get; set; } = 0f;
        public float ScrollAnimEndPercentage { get; set; } = 1f;

        public PickerItem selectedItem { get; private set; }
        public int selectedIndex => items.IndexOf(selectedItem);
        public bool isScrolling => m_Elapsed >= 0f;

        /// <summary>The active PickerItems under the content, in hierarchy order.</summary>
        public List<PickerItem> items
            => new List<PickerItem>(content != null ? content.GetComponentsInChildren<PickerItem>() : new PickerItem[0]);

        public void ScrollTo(int index)
        {
            List<PickerItem> list = items;
            if (index >= 0 && index < list.Count) ScrollTo(list[index]);
        }

        /// <summary>Animated scroll; at the end the item is selected (its OnPickerItemSelected) and onScrollToComplete raised.</summary>
        public void ScrollTo(PickerItem item, bool callback = true)
        {
            if (item == null) return;
            m_Target = item;
            m_Callback = callback;
            m_From = content != null ? content.anchoredPosition : Vector2.zero;
            m_To = TargetPosition(item);
            m_Elapsed = 0f;
            onScrollToStart?.Invoke();
            onScrollUpdate?.Invoke(0f);
        }

        /// <summary>Jumps to the item at once, selects it (raising its event if asked) and raises onScrollToComplete.</summary>
        public void ScrollToImmediately(PickerItem item, bool callback = true)
        {
            if (item == null) return;
            m_Elapsed = -1f;
            if (content != null) SetContentAnchoredPosition(TargetPosition(item));
            Complete(item, callback);
        }

        Vector2 TargetPosition(PickerItem item)
        {
            if (content == null) return Vector2.zero;
            Vector3 p = content.InverseTransformPoint(item.transform.position);
            return new Vector2(-p.x, -p.y);
        }

        void Complete(PickerItem item, bool callback)
        {
            selectedItem = item;
            if (callback) item.RaiseSelected();
            onScrollToComplete?.Invoke(this);
        }

        void Update()
        {
            if (m_Elapsed < 0f) return;
            m_Elapsed += Time.unscaledDeltaTime;
            float percentage = scrollDuration > 0f ? Mathf.Clamp01(m_Elapsed / scrollDuration) : 1f;
            float move = ScrollAnimEndPercentage > ScrollAnimStartPercentage
                ? Mathf.InverseLerp(ScrollAnimStartPercentage, ScrollAnimEndPercentage, percentage)
                : (percentage >= ScrollAnimStartPercentage ? 1f : 0f);
            if (content != null) SetContentAnchoredPosition(Vector2.Lerp(m_From, m_To, move));
            onScrollUpdate?.Invoke(percentage);
            if (percentage < 1f) return;
            m_Elapsed = -1f;
            if (m_Target != null) Complete(m_Target, m_Callback);
        }
    }
}
