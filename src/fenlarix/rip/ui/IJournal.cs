/*
 * Contracts for the journal view and its helpers. A view controller attaches a journal and exposes
 * the anchor transforms. Examinable objects show, hide and raise completion events. A creator
 * builds them from a prefab at an attach point, and a menu keeps a list of buttons.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public interface IJournalViewController
    {
        void AddJournal(Journal journal);
        void RemoveJournal();
        Journal Journal { get; }
        IJournalViewController JournalViewControllerWrapper { get; }
        UnityEngine.Transform JournalAttachPoint { get; }
        UnityEngine.Transform InteractionsAttachPoint { get; }
    }

    public interface IDialogueButtonController
    {
        void Hide();
        void Show();
    }

    public delegate void OnShowComplete();
    public delegate void OnHideComplete();

    /// <summary>
    /// Both completion delegates take no parameters, so a listener learns that a show or hide
    /// finished but not which object raised it.
    /// </summary>
    public interface IExaminableObject
    {
        event OnShowComplete OnShowCompleteCallback;
        event OnHideComplete OnHideCompleteCallback;
        void Show();
        void Hide();
        void Initialise();
    }

    public interface IExaminableObjectCreator
    {
        IExaminableObject CreateObject(GameObject prefab, UnityEngine.Transform attachPoint);
    }

    public interface IExamineObjectViewer
    {
        void Initialise();
        void Show();
        void Hide();
    }

    public interface IMenu
    {
        List<IButton> Buttons { get; }
        void AddButton(IButton button);
        void RemoveButton(IButton button);
    }
}
