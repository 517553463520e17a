/*
 * Shows subtitle text as pooled child lines, wrapping words by measuring them in a separate UI
 * Text, and hides its container unless three flags all hold. A non-background source claims the
 * display, and background or sourceless text is shown only while nothing holds that claim.
 * SetSource and RemoveSource change the claim, and SetText and SetSource clear every line first.
 * The line pool is gathered in Awake, so SetText relies on Awake having run.
 */
using fenlarix.rip;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class SubtitleController : MonoBehaviour
{
    private ISubtitleSource foregroundSource;

    private GameObject _subtitleLinePrefab; // Unused?

    [SerializeField] private GameObject _subtitlesContainerGO;
    [SerializeField] private RectTransform _rootRect;
    [SerializeField] private float _minWidth;
    [SerializeField] private string _theString;
    [SerializeField] private Text _text;

    /// <summary>
    /// Filled from index 0 in hierarchy order, inactive children included; no lines are created
    /// beyond these.
    /// </summary>
    private List<SubtitleLine> subtitleLines;


    private bool _active;
    private bool _enabledInView;
    private bool _enabledInSettings;

    private void Awake()
    {
        subtitleLines = new List<SubtitleLine>(GetComponentsInChildren<SubtitleLine>(true));
    }
    
    public void OnSubtitlesActive()
    {
        OnSubtitlesActive(true);
    }

    public void OnSubtitlesInactive()
    {
        OnSubtitlesActive(false);
    }

     private void OnSubtitlesActive(bool bActive)
     {
         _active = bActive;
         RefreshVisibility();
     }

    public void OnSubtitlesEnabled()
    {
        OnSubtitlesEnabledInSettings(true);
    }

    public void OnSubtitlesDisabled()
    {
        OnSubtitlesEnabledInSettings(false);
    }

    private void OnSubtitlesEnabledInSettings(bool bEnabled)
    {
        _enabledInSettings = bEnabled;
        RefreshVisibility();
    }

    public void OnSubtitlesEnabledInView()
    {
        OnSubtitlesEnabledInView(true);
    }

    public void OnSubtitlesDisabledInView()
    {
        OnSubtitlesEnabledInView(false);
    }

    private void OnSubtitlesEnabledInView(bool bEnabled)
    {
        _enabledInView = bEnabled;
        RefreshVisibility();
    }

    /// <summary>
    /// The container is shown only when all three flags are true; they start false, but the
    /// container keeps its scene state until a public toggle runs.
    /// </summary>
    private void RefreshVisibility()
    {
        Show(_active && _enabledInView && _enabledInSettings);
    }

    public RectTransform RootRect => _rootRect;

    private void Show(bool bShow)
    {
        _subtitlesContainerGO.SetActive(bShow);
    }

    public void SetText(string text, ISubtitleSource source)
    {
        // A null source or a background conversation never takes the claim, and its text is
        // dropped while a foreground source is held.
        if (source != null && !source.IsBackgroundConversation)
        {
            foregroundSource = source;
        }
        else
        {
            if (foregroundSource != null) return;
        }

        ClearLines();

        // text must not be null. Splitting on single spaces means double spaces give empty words,
        // and an empty text still yields one empty line, which gets activated.
        List<string> words = new List<string>(text.Split(' '));
        var index = 0;
        while (GetNextLine(words, out var theString))
        {
            // When there are more wrapped lines than pooled lines, the lines already filled stay
            // shown and the remaining words are dropped.
            if (index + 1 > subtitleLines.Count)
            {
                Debug.Log("WARNING: Ran out of subtitle lines!");
                return;
            }

            var subtitleLine = subtitleLines[index];
            subtitleLine.SetText(theString);
            subtitleLine.gameObject.SetActive(true);
            index++;
        }
    }

    public void SetSource(ISubtitleSource source)
    {
        if (foregroundSource != source)
        {
            foregroundSource = source;
        }
        ClearLines();
    }

    public void RemoveSource(ISubtitleSource source)
    {
        if (foregroundSource == source)
        {
            foregroundSource = null;
        }
    }

    private void ClearLines()
    {
        for (var i = 0; i < subtitleLines.Count; i++)
        {
            var subtitleLine = subtitleLines[i];
            subtitleLine.SetText(string.Empty);
            subtitleLine.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Splits a string into lines.
    /// Takes the words that make up the supplied string and adds them one by one to a temp string. Once the predicted length of the temp string is > the
    ///     supplied min length it is removed from the list and added to theString_OUT. It is then returned, along with true. If we run out of words
    ///     then the string -string.Empty- and false is returned.
    /// </summary>
    private bool GetNextLine(List<string> words, out string theString_OUT)
    {
        theString_OUT = string.Empty;
        if (words.Count == 0)
        {
            return false;
        }

        // The first word is always taken, even if it is wider than _minWidth; words is consumed
        // from the front, which is what ends SetText's loop.
        var wordsForThisLine = new List<string>(words.GetRange(0, 1));
        words.RemoveAt(0);
        // The measuring Text is given the candidate line and the canvas is rebuilt so its
        // preferred width reflects the new string.
        _text.text = GetStringFromWords(wordsForThisLine.ToArray());
        Canvas.ForceUpdateCanvases();

        var width = LayoutUtility.GetPreferredWidth(_text.rectTransform);

        // Stops once the width reaches _minWidth, so a line may pass it by one word. Example with
        // _minWidth 100: "the quick" at 95 continues, and "the quick brown" at 150 ends the line.
        while (words.Count > 0 && width < _minWidth)
        {
            wordsForThisLine.Add(words[0]);
            words.RemoveAt(0);
            _text.text = GetStringFromWords(wordsForThisLine.ToArray());
            Canvas.ForceUpdateCanvases();
            width = LayoutUtility.GetPreferredWidth(_text.rectTransform);
        }

        theString_OUT = _text.text;
        _text.text = string.Empty;
        return true;
    }

    private string GetStringFromWords(string[] words)
    {
        var theString = string.Empty;
        foreach (var word in words)
        {
            theString = theString + word + ' ';
        }

        // Trim drops the trailing separator plus edge spaces and newlines: ["a", "b"] builds "a b
        // " and returns "a b".
        theString = theString.Trim(' ', '\n');
        return theString;
    }
}
