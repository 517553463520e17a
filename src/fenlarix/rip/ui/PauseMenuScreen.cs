/*
 * Drives the content of the in-game pause menu. It wires the pause menu's resume, quit and
 * settings callbacks, spawns the settings screen under its attach point and swaps visibility
 * between the two screens. Opening and closing are requested through the HUD, and the content
 * appears when OnPauseScreenBlurVisible is called. Quitting goes through a yes/no dialogue and
 * loads the front-end scene once confirmed.
 */
using UnityEngine;

using DG.Tweening;

namespace fenlarix.rip.ui
{
public sealed class PauseMenuScreen : MonoBehaviour
{
    private MenuButtonController _debugLevelButtonController;

    [SerializeField] private SceneDataSO _frontEndSceneData;

 	[SerializeField] private PauseMenu			_pauseMenu;
 	[SerializeField] private RectTransform		_pauseMenuAttachPoint;
 	[SerializeField] private GameObject 		_pauseMenuContentContainer;
 	
 	[SerializeField] private GameObject			SettingsScreenPrefab;
	[SerializeField] private RectTransform		SettingsScreenAttachPoint;
	private InGameSettingsScreen				_settingsScreen;
	
	public InGameSettingsScreen SettingsScreen => this._settingsScreen;

	private void Awake()
	{
		
	}

	/// <summary>
	/// Must run before the settings button is used. If the prefab cannot be attached, or has no
	/// InGameSettingsScreen among its children, the method returns early and SettingsScreen stays
	/// null. Passing true to GetComponentInChildren lets an inactive settings screen still be
	/// found.
	/// </summary>
	public void Initialise()
	{
		if (this._pauseMenu != null)
		{
			this._pauseMenu.Initialise();
			this._pauseMenu.OnResumeGameCallback += OnContinueGameButtonPressed;
			this._pauseMenu.OnQuitGameCallback += OnQuitGameButtonPressed;
			this._pauseMenu.OnSettingsCallback += OnSettingsButtonPressed;
		}

		// clone prefab
		// parent to attach
		GameObject goSettingsScreen;
		bool bAttached = HUD.InstantiateAndAttachHudElement(this.SettingsScreenPrefab, this.SettingsScreenAttachPoint, out goSettingsScreen);
		
		if (!bAttached)
		{
			return;
		}
		
		// grab the reference
		this._settingsScreen = goSettingsScreen.GetComponentInChildren<InGameSettingsScreen>(true);

		if (null == this._settingsScreen)
		{
			return;
		}
		
		// Init settings screen
		this._settingsScreen.Initialise();
		this._settingsScreen.OnCloseButtonPressedCallback += OnSettingsScreenClosed;
	}
	
	private void Start()
	{
		if (this._debugLevelButtonController == null)
		{
			return;
		}

		this._debugLevelButtonController.gameObject.SetActive(true);
	}
    
    private void Update()
    {
    	
    }

    public void OnNewGameButtonPressed()
    {
        Debug.Log("NEW GAME BUTTON PRESSED!");
    }

    public void OnContinueGameButtonPressed()
    {
        Debug.Log("CONTINUE BUTTON PRESSED!");
        this.RequestClosePauseMenuScreen();
    }

    /// <summary>
    /// Only opens the confirmation dialogue; the quit itself happens in OnQuitGameConfirm, or is
    /// abandoned in OnQuitGameCancel.
    /// </summary>
    public void OnQuitGameButtonPressed()
    {
	    Debug.Log("QUIT BUTTON PRESSED!");
	    
	    HUD.Instance.DialogueBox.InitialiseYesNoDialogue
		(
			"Really quit game?",
			this.OnQuitGameConfirm,
			this.OnQuitGameCancel
		);
		
	    HUD.Instance.DialogueBox.Show(true);
    }
    
    /// <summary>
    /// Hides the dialogue and tells the HUD about the quit before the front-end scene load is
    /// requested.
    /// </summary>
    public void OnQuitGameConfirm()
    {
	    AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, this.gameObject);
	    
	    // close dialogue
	    HUD.Instance.DialogueBox.Hide();
	    
	    HUD.Instance.OnGameQuit();
	    
	    Chapter.LoadScene(this._frontEndSceneData);
    }
    
    public void OnQuitGameCancel()
    {
	    AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, this.gameObject);
	    
	    // close dialogue
		HUD.Instance.DialogueBox.Hide();
    }

    public void OnChapterSelectButtonPressed()
    {
        Debug.Log("CHAPTER SELECT BUTTON PRESSED!");
    }

    /// <summary>
    /// Hides this screen's content and shows the settings screen; requires Initialise to have found
    /// the settings screen.
    /// </summary>
    public void OnSettingsButtonPressed()
    {
        Debug.Log("SETTINGS BUTTON PRESSED!");
        
        this.Hide();
        this._settingsScreen.Show();
    }

    public void OnExtrasButtonPressed()
    {
        Debug.Log("EXTRAS BUTTON PRESSED!");
    }

	public void OnClosePauseMenuButtonPressed()
	{
		AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, this.gameObject);

		this.RequestClosePauseMenuScreen();
	}
	
	private void RequestClosePauseMenuScreen()
	{
        HUD.Instance.RequestHidePauseMenu(gameObject, false);
	}

	/// <summary>
	/// Acts as a toggle: when the game is paused it asks the HUD to hide the menu, otherwise it
	/// asks the HUD to show it only if GameState allows pausing.
	/// </summary>
	public void OnPauseMenuButtonPressed()
	{
		if (GameState.Paused)
		{
			HUD.Instance.RequestHidePauseMenu(gameObject, false);
		}
		else
		{
			if (GameState.CanPause)
			{
				HUD.Instance.RequestShowPauseMenu(gameObject);
			}
		}
	}
	
	public void OnPauseScreenBlurVisible()
	{
		this.Show(true);
	}

	private void PauseGame()
	{
		this.PauseGame(true);
	}

	private void UnpauseGame()
	{
		this.PauseGame(false);
	}

	private void PauseGame(bool bPauseGame)
	{
		
	}

	public void Show()
	{
		this.Show(true);
	}
	
	public void Hide()
	{
		this.Show(false);
	}
	
	/// <summary>
	/// Only the content container is toggled, so this component stays active and can receive the
	/// next show request.
	/// </summary>
	private void Show(bool bShow)
	{
		this._pauseMenuContentContainer.SetActive(bShow);
		PauseGame(bShow);
	}
	
	private void OnSettingsScreenClosed()
	{
		this.Show();
	}
}
}
