/*
 * Keeps the journal's scrollbar hidden from Awake on and forwards its value changes to
 * JournalDialogue.OnScrollValueChanged, which plays the scroll sound, only while the scrollbar's
 * own GameObject is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [RequireComponent(typeof(Scrollbar))]
    public sealed class JournalDialogueScrollbarFix : MonoBehaviour
    {
        //-----------------------------------------------
        // MEMBER VARIABLES
        //-----------------------------------------------

        [SerializeField]
        JournalDialogue _journalDialogue;

        Scrollbar _scrollbar;

        void Awake()
        {
            _scrollbar = GetComponentInChildren<Scrollbar>(true);
            _scrollbar.gameObject.SetActive(false);
        }

        void Start()
        {

        }

        public void OnScrollValueChanged(Scrollbar scrollbar)
        {
            // activeSelf reads the object's own flag and ignores its parents; changes reported
            // while Awake's deactivation still holds are dropped.
            if (!scrollbar.gameObject.activeSelf)
            {
                // don't want the sound playing on startup
                return;
            }

            _journalDialogue.OnScrollValueChanged();
        }

    }
}
