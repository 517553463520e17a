/*
 * Routes potion UI input to registered listeners and passes potion display changes on to the HUD's
 * PotionsUI. Registration fills one static list that lives for the whole session. Each Fire method
 * calls the matching callback on every listener, in list order. Every setter reaches the panel
 * through Singleton<HUD>.Instance. Only SetIngredientData first checks that the HUD and its
 * PotionsUI exist; the others assume both are set up and that PotionsUI.Initialise has already
 * run.
 */
using fenlarix.rip;
using fenlarix.rip.ui;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{ 

    // Static class to manage potion events
    public static class PotionEventManager
    {
        public static void RegisterListener(IPotionEventListener listener)
        {
            _listeners.AddUnique(listener);
        }

        public static void UnregisterListener(IPotionEventListener listener)
        {
            // Removing a listener that was never registered does nothing to the list.
            _listeners.Remove(listener);
        }

        public static void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public static void FireButtonPressEvent(PotionButtonId buttonId)
        {
            // A listener must not register or unregister while it is being notified: changing a
            // List during foreach makes the enumerator throw InvalidOperationException.
            foreach (var listener in _listeners)
            {
                listener.OnButtonPressed(buttonId);
            }
        }

        public static void FireOnButtonMouseOver(PotionButtonId buttonId)
        {
            foreach (var listener in _listeners)
            {
                listener.OnButtonMouseOver(buttonId);
            }
        }

        public static void FireOnButtonMouseOut(PotionButtonId buttonId)
        {
            foreach (var listener in _listeners)
            {
                listener.OnButtonMouseOut(buttonId);
            }
        }

        public static void SetIngredientData(int nIndex, UIPotionIngredientData uiPotionIngredientData)
        {
            // This null check is the only one among the setters, so calling this before the HUD
            // exists logs a warning instead of throwing.
            if(null == Singleton<HUD>.Instance ||
                null == Singleton<HUD>.Instance.PotionsUI)
            {
                Debug.LogWarning("Need to set HUD up before trying to set ingredient data!");
                return;
            }
            Singleton<HUD>.Instance.PotionsUI.SetIngredientData(nIndex, uiPotionIngredientData);
        }


        public static void SetActionButton(int nIndex, PotionButtonId buttonId)
        {
            // No guard here: the HUD and its PotionsUI must exist, or this throws.
            Singleton<HUD>.Instance.PotionsUI.SetActionButton(nIndex, buttonId);
        }

        public static void SetThrowIcon(int nIndex)
        {
            Singleton<HUD>.Instance.PotionsUI.SetThrowIcon(nIndex);
        }

        public static void SetDoneIcon(int nIndex)
        {
            Singleton<HUD>.Instance.PotionsUI.SetDoneIcon(nIndex);
        }

        public static void ShowActionButton(int nIndex, bool bShow = true)
        {
            Singleton<HUD>.Instance.PotionsUI.ShowActionButtonIcon(nIndex, bShow);
        }

        public static void HideActionButton(int nIndex)
        {
            // Hiding just shows the button with false, so both share the index check in
            // PotionsUI.ShowActionButtonIcon.
            ShowActionButton(nIndex, false);
        }

        public static void SetPotionColour(float r, float g, float b)
        {
            // The three-float Color constructor sets alpha to 1, and PotionsUI forces alpha to 1
            // again anyway.
            Color newColor = new Color(r, g, b);
            SetPotionColour(newColor);
        }

        public static void SetPotionColour(Color newColor)
        {
            Singleton<HUD>.Instance.PotionsUI.SetPotionColour(newColor);
        }

        public static void SetPotionFillLevel(float fLevel)
        {
            Singleton<HUD>.Instance.PotionsUI.SetPotionFillLevel(fLevel);
        }

        /// <summary>
        /// Static, so listeners stay registered across scenes until they unregister or
        /// RemoveAllListeners clears the list.
        /// </summary>
        private static List<IPotionEventListener> _listeners = new List<IPotionEventListener>();
    }
}
