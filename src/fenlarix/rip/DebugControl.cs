/*
 * Base for debug sections. Each frame, Update has the subclass rebuild debugText, and while
 * enabled the section's DebugText method is registered with a DebugUI that gathers all sections
 * later in the frame.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public abstract class DebugControl : MonoBehaviour
    {
        /// <summary>
        /// If unassigned, the nearest DebugUI on this object or a parent is used.
        /// </summary>
        [SerializeField] private DebugUI debugUI;

        protected abstract void UpdateDebugInfo();

        protected string debugText = string.Empty;

        public string DebugText(ref string txt)
        {
            txt += debugText;
            return txt;
        }

        private void RegisterDebugUI()
        {
            if (!debugUI)
            {
                debugUI = GetComponentInParent<DebugUI>();
            }

            if (debugUI)
            {
                debugUI.AddDebugInfo = DebugText;
            }
        }

        private void UnRegisterDebugUI()
        {
            if (debugUI)
            {
                // Delegate removal matches target and method, so a fresh delegate made from
                // DebugText removes the one that was added.
                debugUI.RemoveDebugInfo = DebugText;
            }
        }

        private void OnEnable()
        {
            RegisterDebugUI();
        }

        private void OnDisable()
        {
            UnRegisterDebugUI();
        }

        private void Update()
        {
            UpdateDebugInfo();
        }
    }
}
