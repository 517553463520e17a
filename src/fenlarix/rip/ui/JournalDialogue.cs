/*
 * Drives the on-screen journal dialogue. It listens to JournalLoadManager for loaded and unloaded
 * journals, hooks each journal's show, hide, page-turn and interaction events, and turns them into
 * button states, footer inspection text and opened/closed notifications. Page buttons call into
 * the active journal, whose page-turn completion feeds back into UpdateButtons. Opening completes
 * in OnShowJournalAnimComplete; closing goes through OnClose, which waits for the footer to hide
 * before DoCloseDialogue hides the journal, whose hide completion raises OnDialogueClosed for
 * in-game journals. _activeJournal and _activeJournalType, set by SetActiveJournal, decide which
 * journal and view controller each step uses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	[RequireComponent(typeof(FooterController))]
	public sealed class JournalDialogue : MonoBehaviour, IDialogueGUI
	{
		//-----------------------------------------------
		// PUBLIC METHODS
		//-----------------------------------------------
        public void SetActiveJournal(JournalLoadManager.EJournalType eJournalType, Journal journal)
        {
            // Handlers are detached from the outgoing journal first so its events stop reaching
            // this dialogue; a null or destroyed journal is ignored there.
            OnJournalUnloaded(_activeJournal);
            _activeJournal = journal;
            _activeJournalType = eJournalType;

            if (_activeJournal != null)
            {
                // Removing before adding leaves exactly one subscription even when the manager's
                // OnJournalLoaded event already attached these handlers to the same journal,
                // because removing an absent handler has no effect.
                OnJournalUnloaded(_activeJournal);
                OnJournalLoaded(_activeJournal);
                _activeJournal.RequestPageRefresh();
            }
        }

        public Journal ActiveJournal
        {
            get { return _activeJournal; }
        }

        //-----------------------------------------------
        // PUBLIC EVENTS
        //-----------------------------------------------

        // Begin IDialogueGUI interface
        public event DialogueClosed OnDialogueClosed;
        public event DialogueOpened OnDialogueOpened;

        // hides the dialogue on startup
        void Awake()
        {
            Initialise();
            // Initialise runs before the root is hidden so manager events are subscribed from the
            // start; the root stays inactive until OnShowJournalAnimComplete activates it.
            _rootGO.SetActive(false);
        }

        void Start()
        {
            Initialise();
        }

        void OnDestroy()
        {
            OnJournalUnloaded(_activeJournal);
            
            if (Singleton<JournalLoadManager>.Instance)
            {
                Singleton<JournalLoadManager>.Instance.OnJournalLoaded -= OnJournalLoaded;
                Singleton<JournalLoadManager>.Instance.OnJournalUnloaded -= OnJournalUnloaded;
            }
        }

        public void OnJournalLoaded(Journal journal)
        {
            // Journal is a Unity component, so this test also rejects a journal that has been
            // destroyed.
            if (!journal)
            {
                return;
            }

            journal.OnShowCompleteCallback += OnShowJournalAnimComplete;
            journal.OnHideCompleteCallback += OnHideJournalAnimComplete;
            journal.OnPageTurnComplete += OnJournalPageTurnAnimComplete;
            journal.OnJournalInteractionSelected += OnJournalInteractionSelected;

            // UpdateButtons reads ActiveJournal, not the journal passed in, so loading a journal
            // that is not active only refreshes the active one's buttons.
            UpdateButtons();
        }

        public void OnJournalUnloaded(Journal journal)
        {
            if (!journal)
            {
                return;
            }

            journal.OnShowCompleteCallback -= OnShowJournalAnimComplete;
            journal.OnHideCompleteCallback -= OnHideJournalAnimComplete;
            journal.OnPageTurnComplete -= OnJournalPageTurnAnimComplete;
            journal.OnJournalInteractionSelected -= OnJournalInteractionSelected;
        }

        /// <summary>
        /// Returns false when no FooterController is found, leaving isInitialised unset so later
        /// calls try again; the manager subscriptions above that check have already been made by
        /// then.
        /// </summary>
        public bool Initialise()
        {
            if (isInitialised)
            {
                return true;
            }

            Singleton<JournalLoadManager>.Instance.OnJournalLoaded += OnJournalLoaded;
            Singleton<JournalLoadManager>.Instance.OnJournalUnloaded += OnJournalUnloaded;
            
            _footer = GetComponentInChildren<FooterController>(true);
            if (_footer == null)
            {
                Debug.Log("No _footer found - check setup!!");
                return false;
            }
            _footer.OnFooterShowAnimComplete += OnFooterShowAnimComplete;
            _footer.OnFooterHideAnimComplete += OnFooterHideAnimComplete;

            _inspectionText.gameObject.SetActive(true);

            // The serialized field is replaced by this lookup. If the first
            // IDialogueButtonController found is not a JournalButtonController, the field becomes
            // null and the button wiring below is skipped.
            _buttonController = GetComponentInChildren<IDialogueButtonController>(true) as JournalButtonController;
            if (_buttonController != null)
            {
                _buttonController.Initialise();

                _buttonController.NextButton.Button.onClick.AddListener(OnNextPageButtonPressed);
                _buttonController.PrevButton.Button.onClick.AddListener(OnPrevPageButtonPressed);

                // Buttons stay hidden until OnShowJournalAnimComplete shows them after the
                // journal's show animation.
                _buttonController.Hide();
            }
            
            isInitialised = true;
            
            return true;
        }
        public bool Visible
        {
            get { return isVisible; }
        }

        private void UpdateButtons()
        {
            Journal activeJournal = ActiveJournal;
            if (null == activeJournal)
            {
                return;
            }

            // Journals with fewer than three pages get no navigation at all. With more pages, each
            // button is dimmed and made unclickable when the journal reports no page in its
            // direction.
            if(activeJournal.NumPages < 3)
            {
                _navButtonRootGO.gameObject.SetActive(false);
                return;
            }

            _navButtonRootGO.gameObject.SetActive(true);

            if (activeJournal.PreviousPageExists)
            {
                _buttonController.PrevButton.SetEnabled();
            }
            else
            {
                _buttonController.PrevButton.SetDisabled();
            }

            if (activeJournal.NextPageExists)
            {
                _buttonController.NextButton.SetEnabled();
            }
            else
            {
                _buttonController.NextButton.SetDisabled();
            }
        }

        public void OnNextPageButtonPressed()
        {
            Journal activeJournal = ActiveJournal;
            if (null == activeJournal)
            {
                return;
            }
            if (!activeJournal.NextPageExists)
            {
                return;
            }

            // Hiding the footer before the turn removes the previous page's inspection text; the
            // footer's hide completion clears the text, and the page-turn completion updates the
            // buttons.
            HideFooter();

            activeJournal.ShowNextPage();
        }

        public void OnPrevPageButtonPressed()
        {
            Journal activeJournal = ActiveJournal;
            if (null == activeJournal)
            {
                return;
            }
            if (!activeJournal.PreviousPageExists)
            {
                return;
            }

            HideFooter();

            activeJournal.ShowPrevPage();
        }

        void ShowFooter()
        {
            _footer.Show();
        }
        
        void HideFooter()
        {
            _footer.Hide();
        }

        public void HideFooterImmediate()
        {
            _footer.HideImmediate();
        }

        void OnFooterShowAnimComplete()
        {

        }

        void OnFooterHideAnimComplete()
        {
            // Clearing only after the hide animation keeps the text visible while the footer
            // animates out.
            SetInspectionText(string.Empty);
        }

        void AttachSubtitles()
        {
            // Subtitles are moved onto the footer's rect while the dialogue is open and released
            // again in DoCloseDialogue.
            Singleton<HUD>.Instance.AttachSubtitlesToRect(_footer.RootRect);
        }

        void DetachSubtitles()
        {
            Singleton<HUD>.Instance.DetachSubtitles();
        }

        public void ShowDialogue()
        {
            if (!isInitialised)
            {
                Initialise();
            }

            // Only an in-game journal whose view controller's journal allows it gets a close
            // button; every other type, including None, has it disabled. The flag is applied when
            // OnShowJournalAnimComplete calls the button controller's Show.
            if (_activeJournalType == JournalLoadManager.EJournalType.InGame)
            {
                if (Singleton<JournalLoadManager>.Instance.InGameJournalViewController.Journal.CloseButtonEnabled)
                {
                    _buttonController.EnableCloseButton();
                }
                else
                {
                    _buttonController.DisableCloseButton();
                }
            }
            else
            {
                _buttonController.DisableCloseButton();
            }

            AttachSubtitles();

            ShowDialogue(true);
        }

        public void HideDialogueOnStartup()
        {
            // The flag is passed unchanged to the view controller's Hide.
            HideDialogue(false);
        }

        public void HideDialogue()
        {
            HideDialogue(true);
        }

        private void HideDialogue(bool bOnStartup)
        {
            if (!isInitialised)
            {
                Initialise();
            }

            // An already hidden dialogue only records the state, so the view controllers are not
            // told to hide a second time.
            if (!isVisible)
            {
                ShowDialogue(false);
                return;
            }

            if (_buttonController)
            {
                _buttonController.Hide();
            }

            // Any type other than InGame, including None, is hidden through the inventory view
            // controller.
            if (_activeJournalType == JournalLoadManager.EJournalType.InGame)
            {
                Singleton<JournalLoadManager>.Instance.InGameJournalViewController.Hide(bOnStartup);
            }
            else
            {
                Singleton<JournalLoadManager>.Instance.InventoryJournalViewController.Hide(bOnStartup);
            }

            ShowDialogue(false);
        }

        /// <summary>
        /// Touches no GameObjects; isVisible is what HideDialogue and Visible read.
        /// </summary>
        private void ShowDialogue(bool bShow)
        {
            isVisible = bShow;
        }

        public void OnCloseButtonPressed()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, gameObject);
            OnClose();
        }

        public void OnScrollValueChanged()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_TEXT_SCROLL, gameObject);
        }

        public void OnClose()
        {
            if (_footer.IsVisible)
            {
                // The handler removes itself when it runs, so the close happens once;
                // OnFooterHideAnimComplete also runs and clears the inspection text.
                _footer.OnFooterHideAnimComplete += OnFooterHideWhenClosingDialogueComplete;
                _footer.Hide();
            }
            else
            {
                DoCloseDialogue();
            }
        }

        private void OnFooterHideWhenClosingDialogueComplete()
        {
            _footer.OnFooterHideAnimComplete -= OnFooterHideWhenClosingDialogueComplete;
            DoCloseDialogue();
        }

        /// <summary>
        /// Order: subtitles released, root hidden, buttons hidden, then the journal's hide
        /// animation starts, and its completion arrives in OnHideJournalAnimComplete. With no
        /// active journal the close stops after the UI parts.
        /// </summary>
        private void DoCloseDialogue()
        {
            // disable subtitles
            DetachSubtitles();

            _rootGO.SetActive(false);
            ShowDialogue(false);

            if (null != _buttonController)
            {
                _buttonController.Hide();
            }

            Journal activeJournal = ActiveJournal;
            if (activeJournal == null)
            {
                return;
            }

            activeJournal.Hide();
        }

        public void OnHideJournalAnimComplete()
        {
            // The in-game journal's view controller is hidden with false before OnDialogueClosed
            // is raised.
            if (_activeJournalType == JournalLoadManager.EJournalType.InGame)
            {
                Singleton<JournalLoadManager>.Instance.InGameJournalViewController.Hide(false);

                OnDialogueClosed?.Invoke();

                return;
            }
            // OnDialogueClosed shouldn't ever get called for the inventory
        }

        public void OnShowJournalAnimComplete()
        {
            // ShowDialogue sets the close-button flag before Show below applies it, and
            // UpdateButtons runs before Show so the buttons appear with the right states.
            ShowDialogue();

            if (null != _buttonController)
            {
                UpdateButtons();

                _buttonController.Show();
            }

            _rootGO.SetActive(true);

            // Raised last, after the root is active, so listeners see the dialogue fully shown.
            OnDialogueOpened?.Invoke();
        }

        public void OnJournalPageTurnAnimComplete()
        {
            UpdateButtons();
        }

        public void OnJournalInteractionSelected(string interactionDescription)
        {
            // The text is set even when empty, so a null or empty description clears the
            // inspection text without showing the footer, while a description such as "Open
            // drawer" is shown in the footer.
            SetInspectionText(interactionDescription);
            
            if (string.IsNullOrEmpty(interactionDescription))
            {
                return;
            }

            ShowFooter();
        }

        private void SetInspectionText(string text)
        {
            if (text == null)
            {
                _inspectionText.text = string.Empty;
                return;
            }

            _inspectionText.text = text;
        }

        /// <summary>
        /// Each registration should be paired with UnregisterInteractionCallbacks on the same
        /// interaction, or its events keep calling this dialogue.
        /// </summary>
        public void RegisterInteractionCallbacks(IInteraction interaction)
        {
            interaction.OnInteractionStarted += OnInteractionStarted;
            interaction.OnInteractionEnded += OnInteractionEnded;
        }

        public void UnregisterInteractionCallbacks(IInteraction interation)
        {
            interation.OnInteractionStarted -= OnInteractionStarted;
            interation.OnInteractionEnded -= OnInteractionEnded;
        }

        private void OnInteractionStarted(IInteraction interaction)
        {
            // During an interaction the buttons are hidden and page colliders disabled;
            // _activeJournal must be set, as it is used here without a null check.
            _buttonRootGO.SetActive(false);
            _activeJournal.DisablePageColliders();
        }

        private void OnInteractionEnded(IInteraction interaction)
        {
            _buttonRootGO.SetActive(true);
            _activeJournal.EnablePageColliders();
        }

        public SceneSetupPriority Priority
        {
            get { return SceneSetupPriority.Default; }
        }

        //-----------------------------------------------
        // MEMBER VARIABLES
        //-----------------------------------------------
        [SerializeField]
        private GameObject _rootGO;

        /// <summary>
        /// Hidden by UpdateButtons when the active journal has fewer than three pages.
        /// </summary>
        [SerializeField]
        private GameObject _navButtonRootGO;

        [SerializeField]
        private JournalButtonController _buttonController;

        /// <summary>
        /// Hidden for the length of an interaction and shown again when it ends.
        /// </summary>
        [SerializeField]
        private GameObject _buttonRootGO;

        private Journal _activeJournal;
        /// <summary>
        /// Starts as None, which every branch handles like Inventory.
        /// </summary>
        private JournalLoadManager.EJournalType _activeJournalType;

        private FooterController _footer;
        private PageCollisionController _pageCollisionController;

        [SerializeField]
        private Text _inspectionText;

        private bool isVisible = false;
        private bool isInitialised = false;
    }
}
