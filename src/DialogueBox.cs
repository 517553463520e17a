/*
 * A reusable three-button dialogue panel that shows a statement and works as either a yes/no
 * choice on the left and right buttons or a single OK on the middle button. Initialise caches each
 * button's child Text once, guarded by isInitialised, and runs from Awake or lazily from whichever
 * setup method is called first. Each setup method clears all three callback events before adding
 * its own, so only the latest setup's callbacks fire. OnButtonPressed maps the pressed Button to
 * its event, and Show and Hide toggle the whole GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// Dialogue text
/// Ovveridable callback for a Button press

public class DialogueBox : MonoBehaviour
{
    public delegate void ButtonClickEvent();

    [SerializeField]
    private Button leftButton;
    [SerializeField]
    private Button middleButton;
    [SerializeField]
    private Button rightButton;
    
    [SerializeField]
    private Text statementText; // Statement text.

    private Text leftButtonText;
    private Text middleButtonText;
    private Text rightButtonText;

    /// <summary>
    /// Guards Initialise so the Text lookups run once, whether Awake or a setup method called
    /// before Awake triggers them.
    /// </summary>
    private bool isInitialised = false;

    // The callback can be anything matching ButtonClickEvent.
    private event ButtonClickEvent leftButtonClickEvent;
    private event ButtonClickEvent middleButtonClickEvent;
    private event ButtonClickEvent rightButtonClickEvent;
   
    // Dialogue Box GameObject has been constructed.  Initialise stuff to zero before Start is called
    void Awake()
    {
        if (!isInitialised)
        {
            Initialise();
        }
    }

    // After Awake.  Same frame.
    void Start()
    {
        
    }

    // Initialise Data to default values
    private void Initialise()
    {
        if (isInitialised)
        {
            return;
        }

        // The true argument lets GetComponentInChildren find a Text on an inactive child, so the
        // lookup works while the box is hidden.
        leftButtonText      = leftButton.   GetComponentInChildren<Text>(true);
        rightButtonText     = rightButton.  GetComponentInChildren<Text>(true);
        middleButtonText    = middleButton. GetComponentInChildren<Text>(true);

        isInitialised = true;
    }

    public void InitialiseYesNoDialogue(string statement, ButtonClickEvent yesButtonCallback, ButtonClickEvent noButtonCallback)
    {
        if (!isInitialised)
        {
            Initialise();
        }

        // The callbacks below are added with +=, so clearing first stops a callback from an
        // earlier dialogue firing alongside the new one.
        ResetCallbacks();

        leftButtonText.text     = I2.Loc.ScriptLocalization.Dialogue.YES;
        rightButtonText.text    = I2.Loc.ScriptLocalization.Dialogue.NO;

        leftButtonClickEvent    +=  yesButtonCallback;
        rightButtonClickEvent   +=  noButtonCallback;

        // Only the Button components are toggled, not their GameObjects, so the unused button
        // stays where it is but does not respond to clicks.
        leftButton.enabled      = true;
        middleButton.enabled    = false;
        rightButton.enabled     = true;

        statementText.text      = statement;
    }

    public void InitialiseOkDialogue(string statement, ButtonClickEvent okButtonCallback)
    {
        if (!isInitialised)
        {
            Initialise();
        }

        ResetCallbacks();


        middleButtonText.text   = I2.Loc.ScriptLocalization.Dialogue.OK;

        middleButtonClickEvent  += okButtonCallback;

        leftButton.enabled      = false;
        middleButton.enabled    = true;
        rightButton.enabled     = false;

        statementText.text      = statement;
    }


    private void ResetCallbacks()
    {
        leftButtonClickEvent = middleButtonClickEvent = rightButtonClickEvent = null;
    }

    /// <summary>
    /// Compares the passed Button with the three fields and raises the matching event; a button
    /// matching none does nothing, and ?.Invoke skips an event with no callback.
    /// </summary>
    public void OnButtonPressed(Button button)
    {
        Debug.Log("Hi from Button " + button.name);
        if (button.Equals(leftButton))
        {
            leftButtonClickEvent?.Invoke();
        }
        else if (button.Equals(rightButton))
        {
            rightButtonClickEvent?.Invoke();
        }
        else if (button.Equals(middleButton))
        {
            middleButtonClickEvent?.Invoke();
        }
    }

    /// <summary>
    /// Show() with no argument shows the box; false deactivates the whole GameObject.
    /// </summary>
    public void Show(bool bShow = true)
    {
        gameObject.SetActive(bShow);
    }

    public void Hide()
    {
        Show(false);
    }
}
