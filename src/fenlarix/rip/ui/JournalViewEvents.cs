/*
 * Page event delegates report which PageSection of the journal page was involved.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    #region Delegate Definitions

    public delegate void PageCollisionEvent(PageSection pageSection);

    public delegate void PageMouseEvent(PageSection pageSection);

    #endregion Delegate Definitions

    #region Enums

    /// <summary>
    /// None is 1 rather than 0, so a combination such as TopLeft | BottomRight = 66 never equals
    /// None, and default(PageSection) is 0, which matches no member.
    /// </summary>
    [System.Flags]
    public enum PageSection
    {
        None        = 1 << 0,  // = 1
        TopLeft     = 1 << 1,  // = 2
        TopRight    = 1 << 2,  // = 4
        MiddleLeft  = 1 << 3,  // = 8
        MiddleRight = 1 << 4,  // = 16
        BottomLeft  = 1 << 5,  // = 32
        BottomRight = 1 << 6,  // = 64
        Invalid     = 1 << 7   // = 128
    }

    #endregion // enums
}
