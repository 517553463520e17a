/*
 * Persistent singleton that builds the journal viewers and loads journals into them. Initialise
 * creates a JournalInteractions child, instantiates the JournalLoadManagerReferences prefab from
 * Resources, and builds the in-game and inventory view controllers from it. LoadInGameJournal and
 * LoadInventoryJournal go through LoadAndSetupJournal, which reuses or creates one Journal per
 * JournalSO via _journal_LUT, builds interaction objects for its pages, hands it to the viewer and
 * raises OnJournalLoaded. Clear destroys everything built and runs Initialise again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class JournalLoadManager : Singleton<JournalLoadManager>
    {
        /// <summary>
        /// None is the default; JournalDialogue routes every value other than InGame through the
        /// inventory view controller.
        /// </summary>
        public enum EJournalType
        {
            None,
            InGame,
            Inventory,
        }

        //-----------------------------------------------
        // MEMBER VARIABLES
        //-----------------------------------------------


        [SerializeField]
        private Transform _journalAttachPoint;

        [SerializeField]
        private Transform _journalInteractionsAttachPoint;

        /// <summary>
        /// Any Inspector value in these two fields is overwritten by Initialise through
        /// CreateViewController's out parameter.
        /// </summary>
        [SerializeField]
        private JournalViewController _inGameJournalViewController;

        [SerializeField]
        private JournalViewController _inventoryJournalViewController;

        /// <summary>
        /// One Journal per JournalSO, kept across loads; entries leave only through DestroyJournal,
        /// which Clear calls for every key.
        /// </summary>
        private Dictionary<JournalSO, Journal> _journal_LUT = new Dictionary<JournalSO, Journal>();

        GameObject journalInteractionsManager;

        InteractionManager _interactionManager;

        /// <summary>
        /// InteractionSOs that already have GameObjects; AddInteractions skips these, so each is
        /// built once until Clear empties the list.
        /// </summary>
        private List<InteractionSO> instancedInteractions = new List<InteractionSO>();

        private InteractableObject interactableObject;

        private JournalLoadManagerReferences _journalLoadManagerReferences;

        private bool _isInitialised;

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();

            Persist = true;

            Initialise();
        }

        protected override void OnDestroy()
        {
            if (ApplicationIsQuitting)
            {
                return;
            }

            base.OnDestroy();
        }

        public event JournalLoadEvent OnJournalLoaded;
        public event JournalLoadEvent OnJournalUnloaded;

        /// <summary>
        /// Each failure logs and returns with _isInitialised still false, so a later call starts
        /// again. The interaction manager is made first, before anything that can fail, and is kept
        /// if it already exists.
        /// </summary>
        void Initialise()
        {
            if (_isInitialised)
            {
                return;
            }

            InitialiseJournalInteractionManager(false);

            if (!CreateJournalManagerReferences(out _journalLoadManagerReferences))
            {
                Debug.LogError("Unable to initialise journal manager prefab - check setup!");
                return;
            }

            // Both viewers are parented to the same attach point taken from the instantiated
            // references object.
            if (!CreateViewController(_journalLoadManagerReferences.InGameJournalViewerPrefab, _journalLoadManagerReferences.JournalViewerAttachPoint, out _inGameJournalViewController))
            {
                Debug.LogError("Unable to create in game journal view controller!");
                return;
            }

            if (!CreateViewController(_journalLoadManagerReferences.InventoryJournalViewerPrefab, _journalLoadManagerReferences.JournalViewerAttachPoint, out _inventoryJournalViewController))
            {
                Debug.LogError("Unable to create in game journal view controller!");
                return;
            }

            InGameJournalViewController.Hide(true);
            InventoryJournalViewController.Hide(true);

            _isInitialised = true;
        }

        public void DebugLoadInGameJournal()
        {
            LoadInGameJournal(_journalLoadManagerReferences.InGameJournalSO);
        }

        public void DebugLoadInventoryJournal()
        {
            LoadInventoryJournal(_journalLoadManagerReferences.InventoryJournalSO);
        }

        bool CreateViewController(GameObject prefab, Transform attachPoint, out JournalViewController journalViewController)
        {
            // Set to null first so the early return leaves the out value null; the component
            // search below includes inactive children.
            journalViewController = null;

            GameObject instance = InstantiatePrefabAndAttach(prefab, attachPoint);
            if (instance == null)
            {
                Debug.LogError("Prefab does not contain JournalViewController component - check setup!");
                return false;
            }

            journalViewController = instance.GetComponentInChildren<JournalViewController>(true);
            return true;
        }

        bool CreateJournalManagerReferences(out JournalLoadManagerReferences journalLoadManagerReferencesOut)
        {
            journalLoadManagerReferencesOut = null;

            // The prefab is loaded from a Resources folder at this path and then copied; the copy,
            // not the loaded asset, is what the manager holds and later destroys in Clear.
            string path = "Prefabs/UI/JournalManagerPrefab";
            JournalLoadManagerReferences journalLoadManager = Resources.Load<JournalLoadManagerReferences>(path);
            if (journalLoadManager == null)
            {
                Debug.LogError($"Unable to find resource with {nameof(JournalLoadManagerReferences)} component at path: \"{path}\"");
                return false;
            }

            GameObject item = Instantiate(journalLoadManager.gameObject);
            journalLoadManagerReferencesOut = item.GetComponent<JournalLoadManagerReferences>();
            if (null == journalLoadManagerReferencesOut)
            {
                return false;
            }

            // Without this the copy would be destroyed on the next scene load.
            DontDestroyOnLoad(journalLoadManagerReferencesOut.gameObject);

            return true;
        }

        public void RemoveInventoryJournal()
        {
            // Only detaches the journal from its viewer; the Journal stays cached in _journal_LUT
            // for the next load.
            InventoryJournalViewController.JournalViewControllerWrapper.RemoveJournal();
        }

        public void RemoveInGameJournal()
        {
            InGameJournalViewController.JournalViewControllerWrapper.RemoveJournal();
        }

        public void LoadInventoryJournal(JournalSO journalSO)
        {
            if (null == journalSO)
            {
                Debug.LogError("Journal Data is null - check setup!");
                return;
            }

            Journal inventoryJournal = LoadAndSetupJournal(journalSO, InventoryJournalViewController);
            if (null == inventoryJournal)
            {
                Debug.LogError("Unable to load and setup inventory journal");
                return;
            }
        }

        public void LoadInGameJournal(JournalSO journalSO)
        {
            if (null == journalSO)
            {
                Debug.LogError("Journal Data is null - check setup!");
                return;
            }

            Journal inGameJournal = LoadAndSetupJournal(journalSO, InGameJournalViewController);
            if (null == inGameJournal)
            {
                Debug.LogError("Unable to load and setup in game journal");
                return;
            }
        }

        private Journal LoadAndSetupJournal(JournalSO journalSO, JournalViewController journalViewController)
        {
            // Whatever the viewer holds is removed before anything else, even if the load then
            // fails.
            journalViewController.JournalViewControllerWrapper.RemoveJournal();

            Journal journal = null;

            // Example: the first load of a JournalSO misses here, builds the Journal and caches
            // it; a second load of the same JournalSO finds it, skips creation, adds it to the
            // viewer again and raises OnJournalLoaded again.
            if (_journal_LUT != null && _journal_LUT.ContainsKey(journalSO))
            {
                journal = _journal_LUT[journalSO];
            }

            if (null == journal)
            {
                // if we get here then the journal has just been loaded for the first time
                Transform journalAttachPoint = journalViewController.JournalViewControllerWrapper.JournalAttachPoint;
                Transform interactionsAttachPoint = journalViewController.JournalViewControllerWrapper.InteractionsAttachPoint;

                // Both attach points are checked before anything is instantiated, so a missing one
                // creates no objects.
                if (null == journalAttachPoint || null == interactionsAttachPoint)
                {
                    Debug.LogError("Null attach point - check setup!");
                    return null;
                }

                journal = CreateJournal(journalSO, journalAttachPoint, interactionsAttachPoint);
                if (journal == null)
                {
                    return null;
                }

                journal.JournalData = journalSO;

                _journal_LUT.Add(journalSO, journal);
            }

            // Runs on every load, cached or new; interactions already built are skipped inside
            // AddInteractions.
            AddJournalInteractions(journal);

            journalViewController.JournalViewControllerWrapper.AddJournal(journal);

            // JournalDialogue listens to this event to attach its handlers to the journal.
            OnJournalLoaded?.Invoke(journal);

            return journal;
        }

        /// <summary>
        /// Instantiates the journal prefab under journalAttachPoint and the optional interactions
        /// prefab under interactionsAttachPoint. When the journal prefab has no Journal component,
        /// the error is logged and null is returned at the end, which LoadAndSetupJournal treats as
        /// failure.
        /// </summary>
        public Journal CreateJournal(JournalSO journalSO, Transform journalAttachPoint, Transform interactionsAttachPoint)
        {
            // you must clear the journals dictionary to refresh a journal

            GameObject journalInstance = InstantiatePrefabAndAttach(journalSO.JournalPrefab, journalAttachPoint);
            if (journalInstance == null)
            {
                Debug.LogError("Unable to instantiate " + journalSO.Name + " prefab - check setup!");
                return null;
            }

            // give the instance a name otherwise it will be named '{PrefabName}_Instance'
            journalInstance.name = journalSO.Name;

            Journal journal = journalInstance.GetComponentInChildren<Journal>(true);
            if (journal == null)
            {
                Debug.LogError(string.Empty + journalSO.Name + " prefab does not contain a Journal component - check setup!");
            }

            // A JournalSO without an interactions prefab is allowed and only logs a warning.
            if (null != journalSO?.InteractionsPrefab)
            {
                GameObject interactablesInstance = InstantiatePrefabAndAttach(journalSO.InteractionsPrefab, interactionsAttachPoint);
                if (interactablesInstance == null)
                {
                    Debug.LogErrorFormat("Unable to instantiate '{0}' interactions - check setup!", journalSO.Name);
                    return null;
                }
            }
            else
            {
                Debug.LogWarningFormat("No interactions found for journal '{0}'. Make sure this is intended.", journalSO.Name);
            }

            return journal;
        }

        public GameObject InstantiatePrefabAndAttach(GameObject prefab, Transform attachPoint)
        {
            // With a parent given, Instantiate treats the position and rotation as world-space, so
            // the instance starts at the world origin; only the local scale is reset afterwards.
            GameObject root = UnityEngine.Object.Instantiate(
                                                        prefab,
                                                        Vector3.zero,
                                                        Quaternion.identity,
                                                        attachPoint
                                                        );
            if (root == null)
            {
                return null;
            }

            // A prefab named JournalA gives JournalA_Instance; CreateJournal renames journal
            // instances afterwards.
            root.name = prefab.name + "_Instance";

            Transform rootTransform = root.transform;
            rootTransform.localScale = Vector3.one;

            return root;
        }

        /// <summary>
        /// Removing the entry makes the next load of the same JournalSO create a new Journal;
        /// JournalSOs not in the cache are ignored.
        /// </summary>
        public void DestroyJournal(JournalSO journalSO)
        {
            if (_journal_LUT == null || !_journal_LUT.ContainsKey(journalSO))
            {
                return;
            }

            Journal journal = _journal_LUT[journalSO];
            Destroy(journal);

            _journal_LUT.Remove(journalSO);
        }

        void Awake()
        {

        }

        void Start()
        {

        }

        public void Clear()
        {
            Destroy(_journalLoadManagerReferences.gameObject);
            _journalLoadManagerReferences = null;

            RemoveInventoryJournal();
            RemoveInGameJournal();

            // The keys are copied first because DestroyJournal removes entries, and changing a
            // Dictionary while enumerating it throws.
            List<JournalSO> journalSOs = new List<JournalSO>(_journal_LUT.Keys);
            foreach (JournalSO journalSO in journalSOs)
            {
                DestroyJournal(journalSO);
            }

            if (journalInteractionsManager != null)
            {
                Destroy(journalInteractionsManager);
                journalInteractionsManager = null;
            }

            // Emptying the list lets AddInteractions build every interaction again under the new
            // JournalInteractions object.
            instancedInteractions.Clear();

            // Resetting the flag lets Initialise rebuild the references object, the viewers and
            // the interaction manager.
            _isInitialised = false;
            Initialise();
        }

        /// <summary>
        /// With deleteIfExists false, its only use here, an existing manager object is kept; a
        /// destroyed one also counts as missing because the check uses Unity's object truth test.
        /// </summary>
        void InitialiseJournalInteractionManager(bool deleteIfExists)
        {
            if (deleteIfExists && journalInteractionsManager != null)
            {
                Destroy(journalInteractionsManager);
                journalInteractionsManager = null;
            }

            if (!journalInteractionsManager)
            {
                journalInteractionsManager = new GameObject("JournalInteractions");
                journalInteractionsManager.transform.SetParent(transform);

                _interactionManager = journalInteractionsManager.AddComponent<InteractionManager>();

                interactableObject = journalInteractionsManager.AddComponent<InteractableObject>();
            }
        }

        public JournalViewController InGameJournalViewController
        {
            get { return _inGameJournalViewController; }
        }

        public JournalViewController InventoryJournalViewController
        {
            get { return _inventoryJournalViewController; }
        }

        /// <summary>
        /// Collects the InteractionSO of each page, requests a page refresh, then builds any
        /// interactions not yet instanced.
        /// </summary>
        public void AddJournalInteractions(Journal journal)
        {
            List<InteractionSO> journalInteractions = new List<InteractionSO>();

            foreach (JournalPageSO journalPageSO in journal.RawPageDataList)
            {
                journalInteractions.AddUnique(journalPageSO.InteractionSO);
            }

            journal.RequestPageRefresh();

            AddInteractions(journalInteractions);
        }

        public void AddInteractions(ICollection<InteractionSO> interactionSOs)
        {
            // Returns silently when the JournalInteractions object or its InteractionManager has
            // not been created.
            if (null == interactionSOs || null == journalInteractionsManager || null == _interactionManager)
            {
                return;
            }

            List<InteractionSO> newInteractions = new List<InteractionSO>();

            foreach (InteractionSO interaction in interactionSOs)
            {
                if (!instancedInteractions.Contains(interaction))
                {
                    // Each interaction gets a GameObject named after its InteractionSO under the
                    // interaction manager, carrying a DumbTriggerable that the
                    // TriggerableInteraction is set to trigger; the wrapper is registered with
                    // both the InteractableObject and the InteractionManager.
                    GameObject interactionInstance = new GameObject();
                    interactionInstance.name = interaction.name;
                    interactionInstance.transform.SetParent(_interactionManager.transform);

                    DumbTriggerable dumbObjectToTrigger = interactionInstance.AddComponent<DumbTriggerable>();
                    TriggerableInteraction interactionComponent = interactionInstance.AddComponent<TriggerableInteraction>();

                    interactionComponent.SetObjectToTrigger(dumbObjectToTrigger);

                    Interaction interactionWrapper = ((IInteraction)interactionComponent).Wrapper;
                    interactionWrapper.InteractionSo = interaction;

                    interactableObject.Add(interactionWrapper);

                    _interactionManager.Add(interactionWrapper);

                    newInteractions.AddUnique(interaction);
                }
            }

            // Example: input [A, B] with B already instanced builds only A, loads save data for
            // [A] alone and leaves instancedInteractions as [B, A].
            instancedInteractions.AddRange(newInteractions);

            InteractionManager.LoadInteractionSaveData(newInteractions);

            // After any call that passes the guard, every InteractionManager found, not only this
            // one, rebuilds its reference lists; FindObjectsOfType returns active objects only.
            InteractionManager[] interactionManagers = GameObject.FindObjectsOfType<InteractionManager>();
            foreach (var manager in interactionManagers)
            {
                manager.InitialiseInteractionReferenceLists();
            }
        }
    }
}
