/*
 * Shows one shared tooltip near the mouse for whichever object last asked for it. AssignTooltip
 * records the requesting object and its text, and only that same object can hide the tooltip
 * again, so a late hide request from an earlier object does not remove a newer tooltip. OnGUI
 * applies the active flag and moves the tooltip on each GUI event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class PotionTooltipUI : MonoBehaviour
    {
        public RectTransform tooltip;

        bool tooltipActive = false;

        Text tooltipText = null;

        GameObject activator;

        void Start()
        {
            if (tooltip)
            {
                tooltipText = tooltip.GetComponentInChildren<Text>();
            }
        }

        private void OnGUI()
        {
            if (tooltip)
            {
                tooltip.gameObject.SetActive(tooltipActive);
                if (tooltipActive)
                {
                    // Offsets the tooltip 100 units right of the mouse and 60 below it, since
                    // screen y grows upward.
                    tooltip.position = Input.mousePosition + (new Vector3(100, -60));
                }
            }
        }

        public void AssignTooltip(GameObject activatingObject, bool activate, string tipString)
        {
            if (tooltip)
            {
                if (activate)
                {
                    activator = activatingObject;
                    SetText(tipString);
                    tooltipActive = activate;
                }
                else
                {
                    if (activatingObject == activator)
                    {
                        tooltipActive = activate;
                    }
                }

            }
        }

        void SetText(string inText)
        {
            if (tooltipText)
            {
                tooltipText.text = inText;
            }
        }
    }
}
