/*
 * Tracks a single selected item, making its child Text bold italic and setting the previously
 * selected item's text back to italic.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class SwitchFontStyle : MonoBehaviour
{
    GameObject selected;

    public void OnSelected( GameObject item )
    {
        // Selecting the same item again returns early; passing null italicizes the old item and
        // clears the selection.
        if ( selected == item )
            return;

        if (selected != null )
        {
            Text textComp = selected.GetComponentInChildren<Text>();
            if ( textComp != null )
                textComp.fontStyle = FontStyle.Italic;
        }

        if (item != null )
        {
            Text textComp = item.GetComponentInChildren<Text>();
            if ( textComp != null )
                textComp.fontStyle = FontStyle.BoldAndItalic;
        }

        selected = item;
    }
}
