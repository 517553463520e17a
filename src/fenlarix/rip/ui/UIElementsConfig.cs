/*
 * Tracks which UI elements are hidden as a bit mask, one UIElementFlags bit per element, and tells
 * a single registered HUD listener when an element's bit changes. Show and hide requests name the
 * elements as OR'd flags along with the GameObject asking. The mask is updated and the asker is
 * added to or dropped from a per-element list. Unless the request is a start-up hide, each element
 * whose bit changed raises the callback with Hidden or Visible, and then a text report is logged.
 * The requester lists feed only the two report methods; whether an element is hidden depends on
 * the mask alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class UIElementsConfig : Singleton<UIElementsConfig>
    {
        [Flags]
        public enum UIElementFlags
        {
            /// <summary>
            /// Each value is a distinct power of two, so several can be combined in one uint mask.
            /// </summary>
            HUD = 1,
            Subtitles = 2,
            Dialogue = 4,
            InGameHUD = 8,
            MousePointer = 16,
            Interactions = 32,
            Inventory = 64,
            PauseMenu = 128,
            ObjectViewer = 256
        }

        /// <summary>
        /// RefreshHUDElements sends only Hidden and Visible; the other values are not produced
        /// here.
        /// </summary>
        public enum UIElementState
        {
            Hidden = 0,     // explicitly hidden
            Visible = 1,    // explicitly visible
            ForceHidden = 2,   // explicitly hidden, even if requested visible (for cut-scenes, etc.)
            ForceVisible = 3,   // always visible, even if asked to hide (system critical tooltips, etc.)
            Invalid = 4     // default state on start up, so that we can force at start-up the system elements to init in the correct state
        }

        public delegate void OnUIElementStateChanged(UIElementFlags flag, UIElementState state);

        private event OnUIElementStateChanged OnUIElementStateChangedCallback;

        /// <summary>
        /// A set bit means that element is hidden; 0 means every element is visible.
        /// </summary>
        private uint hiddenUIElements = 0;
        public uint CurrentlyHiddenUIElements { get { return hiddenUIElements; } }

        /// <summary>
        /// For each element, the GameObjects that asked to hide it and have not asked to show it
        /// since. AwakeSingleton creates one list per flag, so a lookup by a defined flag never
        /// misses.
        /// </summary>
        private Dictionary<UIElementFlags, List<GameObject>> requestingObjectDict = new Dictionary<UIElementFlags, List<GameObject>>();

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Persist = true;

            foreach (UIElementFlags flag in Enum.GetValues(typeof(UIElementFlags)))
            {
                requestingObjectDict[flag] = new List<GameObject>();
            }

            hiddenUIElements = 0; //Start-up state is all visible. Set all hidden flags to 0
        }

        public void RegisterCallback(OnUIElementStateChanged del)
        {
            // Accepts only a delegate whose target object is exactly a HUD, so a subclass is
            // refused. A static method's delegate has no target, so Target.GetType() would throw.
            if (del.Target.GetType() != typeof(HUD))
            {
                Debug.LogError("Only the hud should be registering for this event!");
                return;
            }

            OnUIElementStateChangedCallback += del;
        }

        public void UnregisterCallback(OnUIElementStateChanged del)
        {
            OnUIElementStateChangedCallback -= del;
        }

        // flags is one or more UIElementFlags OR'd together e.g. MOUSEPOINTER | INTERACTIONS
        public void ShowUIElement(uint flags, GameObject requestingObject, bool isStartup = false)
        {
            // Showing clears the bits and drops the requester from each named element's list.
            HideUIElement(false, flags, requestingObject);
        }

        // flags is one or more UIElementFlags OR'd together e.g. MOUSEPOINTER | INTERACTIONS
        public void HideUIElement(uint flags, GameObject requestingObject, bool isStartup = false)
        {
            HideUIElement(true, flags, requestingObject, isStartup);
        }

        private void HideUIElement(bool hide, uint flags, GameObject requestingObject, bool isStartup = false)
        {
            // Requesters are recorded before the mask changes. A null requester still changes the
            // mask but is not recorded.
            UpdateRequestingObjectDict(hide, flags, requestingObject);
            // The old mask is kept so RefreshHUDElements can tell which bits this call changed.
            // For example, with HUD (1) hidden, hiding Subtitles|Dialogue (6) gives 7 and reports
            // Subtitles and Dialogue as Hidden. Showing HUD|Subtitles (3) from 7 then gives 4 and
            // reports both as Visible.
            uint cachedUIElements = hiddenUIElements;
            if (hide)
            {
                // Bits that match no UIElementFlags value are kept in the mask too, but they are
                // never reported, since the refresh walks only defined flags.
                hiddenUIElements |= flags; // OR these flags, so that only these flags are canged by this call
            }
            else
            {
                hiddenUIElements &= ~flags; // AND the inverse of these flags, so that only these flags are canged by this call
            }

            // A start-up hide changes the mask but raises no callbacks and logs no report.
            if (isStartup)
            {
                return;
            }

            RefreshHUDElements(cachedUIElements);
        }

        public bool UIElementIsHidden(UIElementFlags elementFlag)
        {
            uint result = (hiddenUIElements & (uint)elementFlag);
            return (result != 0);
        }

        private bool UIElementStateChanged(UIElementFlags elementFlag, uint cachedhiddenUIElements)
        {
            uint elementCache = (cachedhiddenUIElements & (uint)elementFlag);
            uint elementCurrent = (hiddenUIElements & (uint)elementFlag);
            return (elementCache != elementCurrent);
        }

        private void UpdateRequestingObjectDict(bool hide, uint flags, GameObject requestingObject)
        {
            if (null == requestingObject)
            {
                return;
            }

            foreach (UIElementFlags flag in Enum.GetValues(typeof(UIElementFlags)))
            {
                // Skips flags not named in the request; a request with several bits touches
                // several lists.
                if (((uint)flag & flags) == 0)
                {
                    continue;
                }

                List<GameObject> requestingObjs = requestingObjectDict[flag];
                if (hide)
                {
                    requestingObjs.AddUnique(requestingObject);
                }
                else
                {
                    // Removing an object that was never added leaves the list unchanged.
                    requestingObjs.Remove(requestingObject);
                }
            }
        }

        private void RefreshHUDElements(uint cachedUIElements)
        {
            foreach (UIElementFlags flag in (UIElementFlags[])Enum.GetValues(typeof(UIElementFlags)))
            {
                bool hasChanged = UIElementStateChanged(flag, cachedUIElements);

                if (!hasChanged)
                {
                    continue;
                }

                bool isHidden = UIElementIsHidden(flag);
                UIElementState state = isHidden ? UIElementState.Hidden : UIElementState.Visible;
                OnUIElementStateChangedCallback(flag, state);
            }

            // Logged after every change that is not a start-up hide, even when no bit changed.
            Debug.Log(GetHiddenElementsReport());
        }

        public string GetHiddenElementsReport()
        {
            bool isAtLeastOneHidden = false;
            string hiddenElements = "UI Elements Configuration:\n";
            // GetNames and GetValues both return their results ordered by value, so flagNames[i]
            // names flags[i].
            string[] flagNames = Enum.GetNames(typeof(UIElementFlags));
            UIElementFlags[] flags = (UIElementFlags[])Enum.GetValues(typeof(UIElementFlags));
            for (int i = 0; i < flags.Length; i++)
            {
                UIElementFlags flag = flags[i];
                if (UIElementIsHidden(flag))
                {
                    isAtLeastOneHidden = true;
                    hiddenElements += flagNames[i] + " is hidden";
                    List<GameObject> requestingObjs = requestingObjectDict[flag];
                    if (requestingObjs.Count > 0)
                    {
                        hiddenElements += ", requested by ";
                        string requestorsList = string.Empty;
                        foreach (GameObject requestingObj in requestingObjs)
                        {
                            // The separator goes before every name except the first.
                            if (!string.IsNullOrEmpty(requestorsList))
                            {
                                requestorsList += ", ";
                            }

                            // Unity's == also treats destroyed objects as null, so a requester
                            // destroyed while still listed shows as <null object>.
                            if (null == requestingObj)
                            {
                                requestorsList += "<null object>";
                            }
                            else
                            {
                                requestorsList += requestingObj.name;
                            }
                        }
                        hiddenElements += requestorsList;
                    }
                    else
                    {
                        hiddenElements += ", but we have no record of which game objects requested the hide";
                    }
                    hiddenElements += ". \n";
                }
            }

            if (!isAtLeastOneHidden)
            {
                hiddenElements += "No UI elements are currently set to hidden. \n";
            }

            return hiddenElements;
        }

        public string CheckForNullRequestorsReport(ref bool nullRequestersDetected)
        {
            // The incoming value is ignored; it comes back true only if some list holds a null or
            // destroyed object.
            nullRequestersDetected = false;
            string report = string.Empty;
            string[] flagNames = Enum.GetNames(typeof(UIElementFlags));
            UIElementFlags[] flags = (UIElementFlags[])Enum.GetValues(typeof(UIElementFlags));
            for (int i = 0; i < flags.Length; i++)
            {
                UIElementFlags flag = flags[i];
                string currentReport = "Requester list for UI element '" + flagNames[i] + "' ";
                List<GameObject> requestingObjs = requestingObjectDict[flag];
                if (requestingObjs.Count > 0)
                {
                    bool containsNullObjs = false;
                    foreach (GameObject requestingObj in requestingObjs)
                    {
                        if (null == requestingObj)
                        {
                            containsNullObjs = true;
                            // One null is enough to mark this element, so the scan stops here.
                            break;
                        }
                    }
                    if (containsNullObjs)
                    {
                        nullRequestersDetected = true;
                        currentReport += "contains null objects!";
                    }
                    else
                    {
                        currentReport += "contains valid game objects.";
                    }
                }
                else
                {
                    currentReport += "is empty.";
                }
                // Adds one line per flag, including flags whose lists are empty.
                report += currentReport + "\n";
            }

            return report;
        }
    }
}
