/*
 * Presents the examine-object dialogue. On first use it instantiates a 3D viewer prefab and finds
 * the footer. After that, Show and Hide toggle the background, move the HUD subtitles into and out
 * of the footer, show or hide the viewer and raise the opened and closed events. When the viewer
 * reports a changed item, its title and description keys are looked up through the localisation
 * system and written to the text fields. InventoryObjectData pairs a transform with title and
 * description keys prefixed by a common localisation path.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class InventoryObjectDialogue : MonoBehaviour, IDialogueGUI
    {
        [SerializeField] private GameObject             _rootGO;        
        [SerializeField] private GameObject             _inventoryObjectViewer3dPrefab;
        private InventoryObjectViewer                   _inventoryObjectViewer;
        
        [SerializeField] private Text                   _titleText;
        [SerializeField] private Text                   _descriptionText;

        private FooterController                        _footer;
        private RectTransform                           _rootRect;

        [SerializeField] private GameObject             _backgroundImage;                        
        /// <summary>
        /// Set through ShowDialogue(bool); HideDialogue checks it so the closed event fires once
        /// per opening.
        /// </summary>
        private bool                                    isVisible;
        private bool                                    isInitialised;    
        public InventoryObjectViewer InventoryObjectViewer { get { return _inventoryObjectViewer; } }
        public void ShowDoll()
        {
        }

        public void ShowCane()
        {
        }

        private void Awake()
        {
            _backgroundImage.SetActive(false);                        
            if(_inventoryObjectViewer != null)
            {
                _inventoryObjectViewer.DestroyAllInventoryObjects();                    
            }
        }
        private void Start()
        {
        }
        private void Update()
        {
        }

        void OnDestroy()
        {
            if(_inventoryObjectViewer != null)
            {
                Destroy(_inventoryObjectViewer);
                _inventoryObjectViewer = null;
            }
        }
        #region IDialogueGUI implementation

        public event DialogueClosed OnDialogueClosed;

        public event DialogueOpened OnDialogueOpened;

        public bool Visible
        {
            get { return isVisible; }            
        }

        public void ShowDialogue()
        {
            // Lazy setup lets the dialogue be shown without an explicit Initialise call, and the
            // footer found there supplies the rect the subtitles attach to.
            if(!isInitialised)
            {
                Initialise();
            }

            Singleton<HUD>.Instance.AttachSubtitlesToRect(_footer.RootRect);

            ShowDialogue(true);
            
            _inventoryObjectViewer.Show();

            if(OnDialogueOpened != null)
            {
                OnDialogueOpened();
            }            
        }

        public void HideDialogue()
        {
            if(!isInitialised)
            {
                Initialise();
            }

            // Returning when already hidden keeps DetachSubtitles and OnDialogueClosed from
            // running for a dialogue that is not open.
            if(!isVisible)
            {
                return;
            }

            ShowDialogue(false);            
            
            Singleton<HUD>.Instance.DetachSubtitles();                            
             
            _inventoryObjectViewer.Hide();
            
            if(OnDialogueClosed != null)
            {
                OnDialogueClosed();
            }
        }

        private void ShowDialogue(bool bShow)
        {
            isVisible = bShow;
            _backgroundImage.SetActive(bShow);
        }

        public bool Initialise()
        {            
            if(isInitialised)
            {
                return true;
            }

            // Once parented under this object, the viewer is placed at the world origin with no
            // rotation.
            GameObject go = Instantiate(_inventoryObjectViewer3dPrefab);
            
            go.transform.SetParent(transform);
            
            Transform t = go.transform;
            t.position = Vector3.zero;            
            t.rotation = Quaternion.identity;
            
            _inventoryObjectViewer = go.GetComponent<InventoryObjectViewer>();
            // A missing viewer returns false before isInitialised is set, so the next Show or Hide
            // tries setup again.
            if(_inventoryObjectViewer == null)
            {
                Debug.Log("No InventoryObjectViewer found - check setup!!");                
                return false;
            }
            
            DontDestroyOnLoad(go);
            
            _inventoryObjectViewer.Initialise();
            // OnItemChanged is subscribed here, so title and description updates arrive only after
            // initialisation.
            _inventoryObjectViewer.OnItemChangedCallback += OnItemChanged;
            _inventoryObjectViewer.Hide();

            isInitialised = true;

            _footer = GetComponentInChildren<FooterController>();
            if(_footer == null)
            {
                Debug.LogError("No FooterController component found - check setup!");
                return false;                
            }
            
            _rootRect = _footer.gameObject.GetComponentInChildren<RectTransform>();
            
            _footer.Initialise();

            return true;
        }
        
        public void OnItemChanged(InventoryObjectSO item, string title, string description)
        { 
            // title and description are localisation keys, not display text; Get returns the
            // translated string for the current language.
            _titleText.text = I2.Loc.ScriptLocalization.Get(title);
            _descriptionText.text = I2.Loc.ScriptLocalization.Get(description);
        }
        #endregion

        public void OnCloseDialogueButtonPressed()
        {
            Singleton<HUD>.Instance.OnExamineObjectDialogueCloseButtonPressed();
        }
        
        public void LoadInventoryObject(InventoryObjectSO so)
        {
            // Both loaders use the viewer created in Initialise, so Show, Hide or Initialise must
            // have run first.
            _inventoryObjectViewer.AddInventoryItem(so);
        }

        public void SetInventoryObject(InventoryObjectSO so)
        {
            _inventoryObjectViewer.SetInventoryObject(so);
        }       
    }

    public sealed class InventoryObjectData
    {
        /// <summary>
        /// Prefix joined to each key, e.g. a title of "X" becomes "InGame/Inventory/X".
        /// </summary>
        private static readonly string          INVENTORY_LOCALISATION_PATH = "InGame/Inventory/";
        
        private string                          _title;
        private string                          _description;
        private Transform                       _transform;
        
        public InventoryObjectData(string title, string description, Transform transform)
        {
            
            _title = INVENTORY_LOCALISATION_PATH + title;
            _description = INVENTORY_LOCALISATION_PATH + description;
            _transform = transform;
        }

        public string Title
        {
            get { return _title; }
        }
        public string Description
        {
            get { return _description; }
        }
        public Transform Transform
        {
            get { return _transform; }
        }

        
    }
}
