/*
 * Holds one pooled subtitle row and writes given text into its Text.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class SubtitleLine : MonoBehaviour
{
    [SerializeField] private Text _text;

    private string _theString;

    public void SetText(string text)
    {
        _text.text = text;
    }
}
