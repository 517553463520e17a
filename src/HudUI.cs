/*
 * Holds the inspector-assigned references the HUD needs and exposes each through a read-only
 * property, so callers can pair a prefab with its attach point: the canvas, attach points,
 * prefabs, dialogue text and button slots, cameo parts, shaders and notification controllers. A
 * separate set of GuiViewConfigDataSO assets is gathered into a dictionary keyed by EGuiViewState.
 * That dictionary is built the first time GuiViewDefaultConfigs is read. Validate checks a fixed
 * subset of the references in order. It logs the first one that is missing and reports the result
 * as a bool.
 */
using fenlarix.rip.ui;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// A component for storing runtime references to prefabs and attach points for HUD elements.
/// </summary>
public sealed class HudUI : MonoBehaviour
{
	#region Fields

	[SerializeField] private Canvas canvas;
	[SerializeField] private RectTransform movieScreenAttachPoint;
	[SerializeField] private RectTransform inventoryAttachPoint;
	[SerializeField] private RectTransform tutorialPanel;
	/// <summary>
	/// FormerlySerializedAs keeps values saved in scenes and prefabs under the old field name, so
	/// the rename does not drop the assigned attach point.
	/// </summary>
	[FormerlySerializedAs("examineJournalAttachPoint")]
	[SerializeField] private RectTransform _journalDialogueAttachPoint;
	[SerializeField] private RectTransform inventoryObjectDialogueAttachPoint;
	[SerializeField] private RectTransform collectableObjectDialogueAttachPoint;
	[SerializeField] private RectTransform subtitlesAttachPoint;
	[SerializeField] private RectTransform pauseMenuAttachPoint;
	[SerializeField] private RectTransform interactionPanel;
	[SerializeField] private RectTransform inGameHudPanel;
	[SerializeField] private RectTransform dialoguePanel;
	[SerializeField] private RectTransform dialogueLeadLinePanel;
	[SerializeField] private RectTransform potionsAttachPoint;
	[SerializeField] private RectTransform dialogueBoxAttachPoint;
	[SerializeField] private Text dialogueLeadLineText;
	[SerializeField] private Text dialogueChoiceOneText;
	[SerializeField] private Text dialogueChoiceTwoText;
	[SerializeField] private Text dialogueChoiceThreeText;
	[SerializeField] private Button dialogueChoiceOneButton;
	[SerializeField] private Button dialogueChoiceTwoButton;
	[SerializeField] private Button dialogueChoiceThreeButton;
	[SerializeField] private Image cameoImage;
	[SerializeField] private CameoAnim cameoAnim;
	[SerializeField] private Button cameoButton;
	[SerializeField] private GameObject inventoryPrefab;
	[SerializeField] private GameObject movieScreenPrefab;
	/// <summary>
	/// As above, this keeps prefab assignments saved under the old serialized name.
	/// </summary>
	[FormerlySerializedAs("examineJournalPrefab")]
	[SerializeField] private GameObject _viewJournalDialoguePrefab;
	[SerializeField] private GameObject inventoryObjectDialoguePrefab;
	[SerializeField] private GameObject collectableObjectDialoguePrefab;
	[SerializeField] private GameObject pauseMenuPrefab;
	[SerializeField] private GameObject subtitlesPanelPrefab;
	[SerializeField] private GameObject potionsPanelPrefab;
	[SerializeField] private GameObject dialogueBoxPrefab;
	[SerializeField] private GameObject debugUIPrefab;
	[SerializeField] private Shader blurShader;
	[SerializeField] private Shader brightnessShader;
	[SerializeField] private ObjectivesNotificationController objectivesNotificationController;
	[SerializeField] private MessageNotificationController messageNotificationController;

	/// <summary>
	/// These assets are the per-state defaults, and each is registered under one EGuiViewState in
	/// GuiViewDefaultConfigs; an unassigned slot is registered as a null value rather than skipped.
	/// </summary>
	[SerializeField] private GuiViewConfigDataSO inGameGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO dialogueGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO tutorialGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO pauseMenuGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO miniGameGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO cutSceneGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO investigationGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO clueGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO movieGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO inventoryGuiViewConfigData;
	/// <summary>
	/// This asset is registered under EGuiViewState.Journal, not under a state of its own.
	/// </summary>
	[SerializeField] private GuiViewConfigDataSO inventoryJournalGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO objectViewerGuiViewConfigData;
	[SerializeField] private GuiViewConfigDataSO standaloneConversationGuiViewConfigData;

	[SerializeField] private Transform inventoryJournalHoverIconRoot;
	/// <summary>
	/// Lazily filled cache; it stays null until GuiViewDefaultConfigs is first read and is never
	/// rebuilt afterwards.
	/// </summary>
	private Dictionary<EGuiViewState, GuiViewConfigDataSO> configList;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Returns the same dictionary instance on every read, so edits made by a caller persist for
	/// all later callers; changing a config field after the first read does not update it.
	/// </summary>
	public Dictionary<EGuiViewState, GuiViewConfigDataSO> GuiViewDefaultConfigs
	{
		get
		{
			// Building on first access means the serialized fields are already populated by the
			// time the dictionary is created, whenever that first read happens.
			if (configList == null)
			{
				configList = new Dictionary<EGuiViewState, GuiViewConfigDataSO>();
				// Thirteen states are registered, one per config field; a state not listed here
				// has no key, so indexing the dictionary with it throws KeyNotFoundException.
				RegisterGuiViewConfig(EGuiViewState.InGame, inGameGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.DialogueChoice, dialogueGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.Tutorial, tutorialGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.PauseMenu, pauseMenuGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.MiniGame, miniGameGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.CutScene, cutSceneGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.Investigation, investigationGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.Clue, clueGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.Movie, movieGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.Inventory, inventoryGuiViewConfigData);
				// The inventory journal config is the value for the Journal state.
				RegisterGuiViewConfig(EGuiViewState.Journal, inventoryJournalGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.ObjectViewer, objectViewerGuiViewConfigData);
				RegisterGuiViewConfig(EGuiViewState.StandaloneConversation, standaloneConversationGuiViewConfigData);
			}
			return configList;
		}
	}
	/// <summary>
	/// Dictionary.Add throws ArgumentException on a duplicate key, so each state may be registered
	/// once; configList must already exist, which the getter ensures before calling this.
	/// </summary>
	private void RegisterGuiViewConfig(EGuiViewState state, GuiViewConfigDataSO config)
	{
		configList.Add(state, config);
	}

	/// <summary>
	/// These properties only return the fields, with no checks, so an unassigned slot comes back as
	/// null; Validate covers only some of them.
	/// </summary>
	public RectTransform MovieScreenAttachPoint => movieScreenAttachPoint;
	public RectTransform InventoryAttachPoint => inventoryAttachPoint;
	public RectTransform TutorialPanel => tutorialPanel;
	public RectTransform InteractionPanel => interactionPanel;
	public RectTransform InGameHudPanel => inGameHudPanel;
	public RectTransform DialoguePanel => dialoguePanel;
	public RectTransform DialogueLeadLinePanel => dialogueLeadLinePanel;
	public Text DialogueLeadLineText => dialogueLeadLineText;
	public Text DialogueChoiceOneText => dialogueChoiceOneText;
	public Text DialogueChoiceTwoText => dialogueChoiceTwoText;
	public Text DialogueChoiceThreeText => dialogueChoiceThreeText;
	public GameObject InventoryPrefab => inventoryPrefab;
	public GameObject MovieScreenPrefab => movieScreenPrefab;
	public GameObject SubtitlesPrefab => subtitlesPanelPrefab;
	public GameObject DebugUIPrefab => debugUIPrefab;
	public Image CameoImage => cameoImage;
	public Button DialogueChoiceOneButton => dialogueChoiceOneButton;
	public Button DialogueChoiceTwoButton => dialogueChoiceTwoButton;
	public Button DialogueChoiceThreeButton => dialogueChoiceThreeButton;
	public CameoAnim CameoAnim => cameoAnim;
	public Button CameoButton => cameoButton;
	public GameObject JournalDialoguePrefab => _viewJournalDialoguePrefab;
	public RectTransform JournalDialogueAttachPoint => _journalDialogueAttachPoint;
	public GameObject InventoryObjectDialoguePrefab => inventoryObjectDialoguePrefab;
	public RectTransform InventoryObjectDialogueAttachPoint => inventoryObjectDialogueAttachPoint;
	public GameObject CollectableObjectDialoguePrefab => collectableObjectDialoguePrefab;
	public RectTransform CollectableObjectDialogueAttachPoint => collectableObjectDialogueAttachPoint;
	public RectTransform SubtitlesAttachPoint => subtitlesAttachPoint;
	public RectTransform PauseMenuAttachPoint => pauseMenuAttachPoint;
	public GameObject PauseMenuPrefab => pauseMenuPrefab;
	public Shader BlurShader => blurShader;
	public Shader BrightnessShader => brightnessShader;
	public ObjectivesNotificationController ObjectivesNotificationController => objectivesNotificationController;
	public MessageNotificationController MessageNotificationController => messageNotificationController;
	public RectTransform PotionsAttachPoint => potionsAttachPoint;
	public GameObject PotionsPanelPrefab => potionsPanelPrefab;
	public RectTransform DialogueBoxAttachPoint => dialogueBoxAttachPoint;
	public GameObject DialogueBoxPrefab => dialogueBoxPrefab;
	public Canvas Canvas => canvas;
	public Transform InventoryJournalHoverIconRoot => inventoryJournalHoverIconRoot;

	#endregion Properties

	#region Methods

	/// <summary>
	/// Used for checking if all references to prefabs/ui elements are properly set
	/// </summary>
	public bool Validate()
	{
		// Checks run in this order and stop at the first missing reference, so a call logs at most
		// one error; for example, with both InventoryPrefab and canvas unset, only the inventory
		// error is logged before false is returned. The comparisons use UnityEngine.Object's
		// overloaded equality, so destroyed objects also count as missing. The text slots,
		// buttons, cameo parts, shaders, notification controllers, config assets and the subtitle,
		// pause-menu, dialogue-box, collectable and inventory-object references are not checked.
		if (null == InventoryPrefab)
		{
			Debug.LogError("HudUI Inventory Prefab is null - check setup!");
			return false;
		}

		if (null == MovieScreenPrefab)
		{
			Debug.LogError("HudUI MovieScreen Prefab is null - check setup!");
			return false;
		}

		if (null == movieScreenAttachPoint)
		{
			Debug.LogError("HudUI: movieScreenAttachPoint is null - check setup!");
			return false;
		}

		if (null == inventoryAttachPoint)
		{
			Debug.LogError("HudUI: inventoryAttachPoint is null - check setup!");
			return false;
		}

		if (null == tutorialPanel)
		{
			Debug.LogError("HudUI: tutorialPanel is null - check setup!");
			return false;
		}

		// This check is for _journalDialogueAttachPoint, but the logged text calls it
		// examineJournalPanel, so search logs for that name.
		if (null == _journalDialogueAttachPoint)
		{
			Debug.LogError("HudUI: examineJournalPanel is nul - check setup!");
			return false;
		}

		if (null == interactionPanel)
		{
			Debug.LogError("HudUI: interactionPanel is null - check setup!");
			return false;
		}

		if (null == inGameHudPanel)
		{
			Debug.LogError("HudUI: inGameHudPanel is null - check setup!");
			return false;
		}

		if (null == dialoguePanel)
		{
			Debug.LogError("HudUI: dialoguePanel is null - check setup!");
			return false;
		}

		if (null == dialogueLeadLinePanel)
		{
			Debug.LogError("HudUI: dialogueLeadLinePanel is null - check setup!");
			return false;
		}

		if (null == potionsAttachPoint)
		{
			Debug.LogError("HudUI: potionsAttachPoint is null - check setup!");
			return false;
		}

		if (null == potionsPanelPrefab)
		{
			Debug.LogError("HudUI: potionsPanelPrefab is null - check setup!");
			return false;
		}

		if (null == canvas)
		{
			Debug.LogError("HudUI: canvas is null - check setup!");
			return false;
		}

		if (null == inventoryJournalHoverIconRoot)
		{
			Debug.LogError("HudUI: inventoryJournalHoverIconRoot is null - check setup!");
			return false;
		}

		// Reached only when all fourteen checked references are set.
		return true;
	}

	#endregion Methods
}
