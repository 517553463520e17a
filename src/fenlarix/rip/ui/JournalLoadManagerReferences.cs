/*
 * Holds the Inspector-assigned viewer prefabs, their shared attach point and the default in-game
 * and inventory JournalSOs for JournalLoadManager. That manager instantiates this object from
 * Resources, reads these properties to build its viewers and uses the two JournalSOs in its debug
 * loads.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class JournalLoadManagerReferences : MonoBehaviour
    {
        //-----------------------------------------------
        // MEMBER VARIABLES
        //-----------------------------------------------
        [SerializeField]
        private GameObject _inGameJournalViewerPrefab;

        [SerializeField]
        private GameObject _inventoryJournalViewerPrefab;

        [SerializeField]
        private Transform _journalViewerAttachPoint;

        [SerializeField]
        private JournalSO _inGameJournalSo;

        [SerializeField]
        private JournalSO _inventoryJournalSo;

        public JournalSO InGameJournalSO
        {
            get { return _inGameJournalSo; }
        }

        public JournalSO InventoryJournalSO
        {
            get { return _inventoryJournalSo; }
        }

        public GameObject InGameJournalViewerPrefab
        {
            get { return _inGameJournalViewerPrefab; }
        }

        public GameObject InventoryJournalViewerPrefab
        {
            get { return _inventoryJournalViewerPrefab; }
        }

        public Transform JournalViewerAttachPoint
        {
            get { return _journalViewerAttachPoint; }
        }

        /// <summary>
        /// Checks only the two viewer prefabs and the attach point, logging and returning false at
        /// the first one missing; the two JournalSOs are not checked. With both prefabs set and no
        /// attach point, only the attach point error is logged.
        /// </summary>
        public bool Validate()
        {
            if (null == _inGameJournalViewerPrefab)
            {
                Debug.LogError("Journal Manager Refs: In Game Journal Viewer Prefab is null - check setup!");
                return false;
            }

            if (null == _inventoryJournalViewerPrefab)
            {
                Debug.LogError("Journal Manager Refs: Inventory Journal Viewer Prefab is null - check setup!");
                return false;
            }

            if (null == _journalViewerAttachPoint)
            {
                Debug.LogError("Journal Manager Refs: Journal Viewer Attach Point is null - check setup!");
                return false;
            }

            return true;
        }
    }
}
