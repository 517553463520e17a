// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current event system and the selected GameObject.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_Selected;
        bool m_Selecting;

        static EventSystem() { EngineLoop.Resetting += () => s_Current = null; }

        /// <summary>The last enabled event system.</summary>
        public static EventSystem current { get => s_Current != null ? s_Current : null; set => s_Current = value; }

        public GameObject currentSelectedGameObject => m_Selected != null ? m_Selected : null;
        public bool alreadySelecting => m_Selecting;

        /// <summary>Sends Deselect to the old selection and Select to the new one.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            m_Selecting = true;
            try
            {
                if (selected == currentSelectedGameObject) return;
                ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
                m_Selected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_Selecting = false; }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// <summary>
        /// Unity keeps a list of all enabled event systems and falls back to another one when
        /// current is disabled; this stub keeps one reference and leaves current null when that
        /// system is disabled.
        /// </summary>
        protected override void OnEnable() { base.OnEnable(); s_Current = this; }
        protected override void OnDisable() { if (s_Current == this) s_Current = null; base.OnDisable(); }
    }
}
