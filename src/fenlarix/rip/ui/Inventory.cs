/*
 * Builds the inventory screen's sub-panels at runtime: four prefabs are instantiated, and each is
 * parented into its own panel rect and reset to fill it. References to the objectives menu, codex
 * menu and collectables picker found inside them are kept for other code to read through the
 * properties. Initialise is guarded by a flag, so another script can call it early and the call
 * from Start then does nothing; until it runs, those three properties return null. The header
 * overlay methods forward a show flag to the overlay component.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// This class loads in all the interface the player can access by pressing start from
    /// the main in-game screen.
    /// </summary>
    public sealed class Inventory : MonoBehaviour
    {
        [SerializeField] private GameObject                     objectivesPrefab;
        [SerializeField] private RectTransform                  objectivesPanelRect;
        [SerializeField] private GameObject                     codexPrefab;        
        [SerializeField] private RectTransform                  codexPanelRect;
        [SerializeField] private GameObject                     menuTabsPrefab;        
        [SerializeField] private RectTransform                  menuTabsAttachPoint;
        [SerializeField] private GameObject                     collectablesPrefab;
        [SerializeField] private RectTransform                  collectablesPanelRect;
        [SerializeField] private CollectablesTab                collectablesTab;
        [SerializeField] private GameObject                     collectablesPickerPrefab;
        [SerializeField] private RectTransform                  collectablesPickerRect;

        private InventoryTabsManager                            inventoryTabsManager;
        [SerializeField] private ObjectivesDataLoader               objectivesDataLoader;
        [SerializeField] private HeaderDividerUndersideOverlay      headerDividerUndersideOverlay;
        
        private ObjectivesMenu                                  objectivesMenu;
        private CodexMenu                                       codexMenu;
        private CollectablesPickerController                    collectablesPickerController;
        /// <summary>
        /// Set only at the end of Initialise, so a second call, including the one from Start,
        /// returns without creating duplicate panels.
        /// </summary>
        private bool                                            isInitialised;

        public ObjectivesDataLoader ObjectivesDataLoader    { get { return objectivesDataLoader; } }
        public ObjectivesMenu ObjectivesMenu                { get { return objectivesMenu; } }
        public CodexMenu CodexMenu                          { get { return codexMenu; } }
        public CollectablesPickerController CollectablesPickerController { get { return collectablesPickerController; } }
        
        private void Awake()
        {
            inventoryTabsManager = GetComponent<InventoryTabsManager>();
        }

        private void Start()
        {
            if(!isInitialised)
            {
                Initialise();
            }
        }

        public void Initialise()
        {                    
            if(isInitialised)
            {
                return;
            }

            GameObject inventoryMenuGO = null;
            
            // Objectives prefab - create and attach to rect
            inventoryMenuGO = Instantiate(objectivesPrefab);
            // includeInactive is true so the menu is found even when it sits on a disabled child
            // of the prefab.
            objectivesMenu = inventoryMenuGO.GetComponentInChildren<ObjectivesMenu>(true);
            
            RectTransform inventoryMenuRect = inventoryMenuGO.GetComponent<RectTransform>();
            // SetParent keeps world position, rotation and scale by default, so the three resets
            // that follow are what place the panel. Zero anchored position and zero sizeDelta make
            // the rect span exactly its anchors, filling the panel when the prefab's anchors
            // stretch, and scale one undoes any compensation for the parent's scale.
            inventoryMenuRect.SetParent(objectivesPanelRect);
            inventoryMenuRect.anchoredPosition = Vector2.zero;
            inventoryMenuRect.sizeDelta = Vector3.zero;
            inventoryMenuRect.localScale = Vector3.one;

            // Codex prefab - create and attach to rect
            inventoryMenuGO = Instantiate(codexPrefab);
            codexMenu = inventoryMenuGO.GetComponentInChildren<CodexMenu>(true);

            inventoryMenuRect = inventoryMenuGO.GetComponent<RectTransform>();
            inventoryMenuRect.SetParent(codexPanelRect);
            inventoryMenuRect.anchoredPosition = Vector2.zero;
            inventoryMenuRect.sizeDelta = Vector3.zero;
            inventoryMenuRect.localScale = Vector3.one;
            
            
            // Now the pickups panel
            inventoryMenuGO = Instantiate(collectablesPrefab);
            inventoryMenuRect = inventoryMenuGO.GetComponent<RectTransform>();
            inventoryMenuRect.SetParent(collectablesPanelRect);
            inventoryMenuRect.anchoredPosition = Vector2.zero;
            inventoryMenuRect.sizeDelta = Vector2.zero;
            inventoryMenuRect.localScale = Vector3.one;
            
            // Now the pickups panel
            inventoryMenuGO = Instantiate(collectablesPickerPrefab);
            inventoryMenuRect = inventoryMenuGO.GetComponent<RectTransform>();
            inventoryMenuRect.SetParent(collectablesPickerRect);
            inventoryMenuRect.anchoredPosition = Vector2.zero;
            inventoryMenuRect.sizeDelta = Vector2.zero;
            inventoryMenuRect.localScale = Vector3.one;

            // The picker is the last instance created, so inventoryMenuGO still refers to it here
            // and is what collectablesTab receives.
            collectablesPickerController = inventoryMenuGO.GetComponentInChildren<CollectablesPickerController>(true);
            collectablesTab.Initialise(inventoryMenuGO);
            
            isInitialised = true;
        }
        
        public void ShowHeaderUndersideOverlay(bool bShow = true)
        {
            headerDividerUndersideOverlay.Show(bShow);
        }
        
        public void HideHeaderUndersideOverlay()
        {
            ShowHeaderUndersideOverlay(false);
        }
    }
}
