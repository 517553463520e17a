/*
 * Declares the callback for potion UI buttons, which identifies the button by its PotionButtonId.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    #region Delegate Definitions

    public delegate void PotionsUIButtonCallback(PotionButtonId id);

    #endregion
}
