/*
 * Contracts for UI browser panels and buttons. A content view receives data and clears it. A
 * button raises events for its pointer, enable and press phases and holds label text for its
 * selected, unselected and disabled states. An animation handler reacts to the same phases and is
 * given the button each time. Every delegate takes the button that raised it, so one handler can
 * serve many buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public interface IBrowserContent
    {
        void SetContent(IBrowserContentData contentData);
        void ClearContent();
    }

    public delegate void OnPointerEnterStarted(IButton button);
    public delegate void OnPointerExitStarted(IButton button);
    public delegate void OnButtonEnabled(IButton button);
    public delegate void OnButtonDisabled(IButton button);
    public delegate void OnButtonPressStarted(IButton button);
    public delegate void OnButtonPressComplete(IButton button);

    /// <summary>
    /// Pointer and press phases pair a started event with a Complete method, for example
    /// onButtonPressStarted with OnButtonPressComplete.
    /// </summary>
    public interface IButton
    {
        event OnPointerEnterStarted onPointerEnterStarted;
        event OnPointerExitStarted onPointerExitStarted;
        event OnButtonEnabled onButtonEnabled;
        event OnButtonDisabled onButtonDisabled;
        event OnButtonPressStarted onButtonPressStarted;
        event OnButtonPressComplete onButtonPressComplete;
        UnityEngine.UI.Button Button { get; }
        string SelectedTextString { get; set; }
        string UnselectedTextString { get; set; }
        string DisabledTextString { get; set; }
        void OnPointerEnterComplete();
        void OnPointerExitComplete();
        void OnSelected();
        void OnDeselected();
        void OnButtonPressStarted();
        void OnButtonPressComplete();
    }

    public interface IButtonData
    {
        IButton Button { get; }
    }

    public interface IButtonAnimation
    {
        IButton Button { get; }
        void OnPointerEnter(IButton button);
        void OnPointerLeave(IButton button);
        void OnPointerClick(IButton button);
        void OnEnable(IButton button);
        void OnDisable(IButton button);
    }
}
