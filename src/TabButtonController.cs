/*
 * Extends a UI Button so that its child Text shows a highlight colour while hovered or selected
 * and a default colour otherwise, and posts a sound event whenever it is selected. Awake finds the
 * Text, including inactive children, and the colours come only from the two setters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class TabButtonController : Button
{
    /// <summary>
    /// Both colours stay transparent black until their setters are called.
    /// </summary>
    private Color _defaultColour;
    private Color _highlightColour;
    private Text _text;
    private bool _isSelected;

    private void Awake()
    {
        _text = GetComponentInChildren<Text>(true);
    }

    private void Start()
    {
    }

    public void SetDefaultColour(Color defaultColour)
    {
        _defaultColour = defaultColour;
    }

    public void SetHighlightColour(Color highlightColour)
    {
        _highlightColour = highlightColour;
    }

    public void Select(bool bSelect = true)
    {
        _isSelected = bSelect;
        if (bSelect)
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_MENU_SELECT, gameObject);
        }
        // Calling Select(false) restores the default colour even while the pointer is still over
        // the button.
        _text.color = bSelect ? _highlightColour : _defaultColour;
    }

    public void Deselect()
    {
        Select(false);
    }

    void Hover()
    {
        _text.color = _highlightColour;
    }

    void UnHover()
    {
        // A selected tab keeps its highlight colour after the pointer leaves.
        if (_isSelected)
        {
            return;
        }

        _text.color = _defaultColour;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        Hover();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        
        UnHover();
    }
}
