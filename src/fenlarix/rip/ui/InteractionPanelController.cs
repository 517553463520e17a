/*
 * Creates interaction GUIs under this panel's canvas, each anchored to a point in the world. The
 * public AddInteractionGUI maps a GUI type to a prefab: navigation points use a prefab chosen by
 * orientation, Multiple and Cluster share one prefab, and Single or unknown types get no GUI. The
 * private overload instantiates the prefab, attaches it to a world target through
 * UIFollowWorldSpaceTransform, stretches it over the panel and initialises it with the point data.
 */
using System;
using Gamelogic.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [ExecuteInEditMode]
    public sealed class InteractionPanelController : MonoBehaviour
    {
        [SerializeField]
        private Canvas _canvas;

        [SerializeField]
        private GameObject _interactionGUIPrefab;
        [SerializeField]
        private GameObject _navInteractionGUIPrefab;
        [SerializeField]
        private GameObject _navDoorInteractionGUIPrefab;
        [SerializeField]
        private GameObject _navStepsInteractionGUIPrefab;

        private Camera _mainCamera;
        private RectTransform _rectTransform;
        
        #region Unity calls

        private void Awake()
        {
            _mainCamera = Camera.main;
            _rectTransform = GetComponent<RectTransform>();
        }

        #endregion

        /// <summary>
        /// Returns null for Single and unknown types, and also when the point's camera is not
        /// ready. Callers must handle a missing GUI.
        /// </summary>
        public IInteractionGUI AddInteractionGUI(InteractionGUIType type, GameObject guiAttachPoint, InteractionPointData interactionPointData)
        {
            switch (type)
            {
                case InteractionGUIType.Navigation:
                    var prefab = SelectNavigationGUIPrefab(interactionPointData);
                    return AddInteractionGUI(prefab, guiAttachPoint, interactionPointData);

                case InteractionGUIType.Single:
                    return null;

                case InteractionGUIType.Multiple:
                    // Deal with same as cluster
                case InteractionGUIType.Cluster:
                    return AddInteractionGUI(_interactionGUIPrefab, guiAttachPoint, interactionPointData);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Door and Default share the door prefab and Walk uses the steps prefab. Any other
        /// orientation, such as Left, falls back to the generic navigation prefab.
        /// </summary>
        private GameObject SelectNavigationGUIPrefab(InteractionPointData interactionPointData)
        {
            GameObject selectedPrefab = null;

            switch (interactionPointData.Orientation)
            {
                case InteractionIconOrientation.Door:
                case InteractionIconOrientation.Default:
                    selectedPrefab = _navDoorInteractionGUIPrefab;
                    break;
                case InteractionIconOrientation.Walk:
                    selectedPrefab = _navStepsInteractionGUIPrefab;
                    break;
                default:
                    selectedPrefab = _navInteractionGUIPrefab;
                    break;
            }

            return selectedPrefab;
        }

        /// <summary>
        /// Returns null without instantiating when the point's camera is not initialised. The
        /// prefab must carry an IInteractionGUI component.
        /// </summary>
        private IInteractionGUI AddInteractionGUI(GameObject prefab, GameObject guiAttachPoint, InteractionPointData interactionPointData)
        {
            IInteractionGUI interactionGui = null;

            if (interactionPointData.CameraInitialised == false)
                return interactionGui;

        var interactionObject = Instantiate(prefab);
            Camera focusCamera = interactionPointData.FocusCamera;
            interactionGui = interactionObject.GetComponent<IInteractionGUI>();
            // Uses the point's name when it is set, otherwise the interactable's object name, then
            // appends "Gui"; for example, "Desk" becomes "DeskGui".
            interactionObject.name = interactionPointData.Name != string.Empty ? interactionPointData.Name : interactionPointData.InteractableObject.gameObject.name;
            interactionObject.name += "Gui";
            UIFollowWorldSpaceTransform followWorldSpaceTransform = interactionObject.GetComponent<UIFollowWorldSpaceTransform>();
    if (followWorldSpaceTransform)
        followWorldSpaceTransform.Initialise(_canvas, focusCamera, guiAttachPoint);

            // Parenting, unit scale and zero offsets make the rectangle's edges coincide with its
            // anchors inside the panel.
            var rectTransform = interactionObject.GetComponent<RectTransform>();
            rectTransform.SetParent(_rectTransform);
            rectTransform.SetScaleXYZ(1f, 1f, 1f);
            // Stretch to parent...
            rectTransform.offsetMin = new Vector2(0f, 0f);
            rectTransform.offsetMax = new Vector2(0f, 0f);

                // Runs last, so the GUI is already parented and positioned when it initialises its
                // icon.
                interactionGui.Initialise(interactionPointData);
            return interactionGui;
        }

        /// <summary>
        /// Destroys every GUI created under this panel immediately rather than at the end of the
        /// frame.
        /// </summary>
        private void RemoveGuiElements()
        {
            transform.DestroyChildrenImmediate();
        }
    }
}
