/*
 * Contracts for interaction icons and the dialogue panel. An icon handles pointer enter and exit,
 * is initialised with its interaction GUI and point data, and is shown or hidden for each
 * interaction. The dialogue GUI raises open and close events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace fenlarix.rip.ui
{
    public interface IInteractionIcon : IPointerEnterHandler, IPointerExitHandler
    {
        void Select();
        void Show(IInteraction interaction);
        void Hide(IInteraction interaction);
        void Initialise(IInteractionGUI interactionGui, InteractionPointData interactionPointData);
        List<InteractionData> InteractionDataList { get; }
    }
    
    public interface IDialogueGUI
    {
        event DialogueClosed OnDialogueClosed;
        event DialogueOpened OnDialogueOpened;
        bool Visible { get; }
        void ShowDialogue();
        void HideDialogue();
    }
    
    public delegate void DialogueOpened();
    public delegate void DialogueClosed();

    /// <summary>
    /// Door and Walk carry no explicit values and continue the numbering at 5 and 6.
    /// </summary>
    public enum InteractionIconOrientation
    {
        Default = 0,
        Right = 1,
        Left = 2,
        Up = 3,
        Down = 4,
        Door,
        Walk
    };
}
