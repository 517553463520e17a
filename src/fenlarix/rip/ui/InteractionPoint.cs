/*
 * Places one interaction GUI on the HUD for an InteractableObject and keeps it in step with the
 * Interaction components on the same GameObject. OnAwake receives the owner and the proximity
 * trigger. OnInitialise resolves a GUI attach point, moves this object onto it, asks the HUD's
 * InteractionPanelController for a GUI, and hooks every Interaction's active and inactive events.
 * Those events enable or disable single entries in whichever GUI lists the interaction, either
 * this point's own GUI or a cluster element's. Player radius events show or hide all of these GUIs
 * together.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618
#pragma warning disable 108


namespace fenlarix.rip.ui
{
	[Serializable]
	[RequireComponent(typeof (InteractableObject))]
	public sealed class InteractionPoint : MonoBehaviour
	{
		[SerializeField] private InteractionGUIType _interactionGuiType;
		
		public InteractionGUIType InteractionGuiType => _interactionGuiType;
		
		
		[SerializeField] [HideInInspector] private InteractableObject _interactableObject;
		[SerializeField] private GameObject _targetObject;

		private GameObject			_guiAttachPointGameObject;
		private Transform			_guiAttachPointTransform;
		
		[SerializeField] private InteractionPoint[]		_clusterElementInteractionPoints;

		private InteractionProximityTrigger				_interactionProximityTrigger;

		private Interaction[]								_interactions;

		private bool										_isDestroyed;

		[SerializeField] private InteractionPointData		_interactionPointData;

		private IInteractionGUI								_interactionGui;
		public		 IInteractionGUI						Gui => _interactionGui;

		private bool										_isInitialised;
		private bool										_isSubscribed;

		public EntitySO				GuiAttachEntity => _interactionPointData.Entity;
		public GameObject			GuiAttachPoint => _interactionPointData.GuiAttachPoint;
		
		/// <summary>
		/// Cluster elements are kept only for the Cluster GUI type. For any other type the
		/// serialized array is dropped, so lookups search only this point's own GUI.
		/// </summary>
		public void OnAwake(InteractableObject interactableObject, InteractionProximityTrigger interactionProximityTrigger) {
			_interactionProximityTrigger = interactionProximityTrigger;
			_interactableObject = interactableObject;
			_interactionPointData.InteractableObject = _interactableObject;
			
			if (_interactionGuiType != InteractionGUIType.Cluster) {
				_clusterElementInteractionPoints = null;
			}
		}

		public void OnInitialise() {
			Initialise();
			Subscribe();
		}
		
		/// <summary>
		/// Does nothing more once a GUI exists. Without an attach point it returns before setting
		/// _isInitialised, so EnableAllInteractionGui retries later, for example once the entity
		/// has a live instance.
		/// </summary>
		private void Initialise() {
			if (_isInitialised)
				return;

			// With no explicit attach point, searches the attached entity's root, including
			// inactive children, for a GUIAttachPoint component, but only once that entity has a
			// live instance.
			if (!_interactionPointData.GuiAttachPoint
			    && _interactionPointData.Entity
			    && _interactionPointData.Entity.Instance) {
				GUIAttachPoint guiAttachPoint = _interactionPointData.Entity.Root.GetComponentInChildren<GUIAttachPoint>(true);

				if (guiAttachPoint)
					_interactionPointData.GuiAttachPoint = guiAttachPoint.gameObject;
				else
					Debug.LogError("No attach point for entity assigned to InteractionPointData: " +
					               _interactionPointData.Entity.name);
			}

			if (!_interactionPointData.GuiAttachPoint)
				return;
			
			if (_interactionPointData.GuiAttachPoint) {
				// Inside the attach point, a descendant tagged GUIAttachPoint takes precedence;
				// otherwise the attach point itself is the anchor.
				_guiAttachPointTransform =
					_interactionPointData.GuiAttachPoint.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.CompareTag("GUIAttachPoint"));
				
				if (_guiAttachPointTransform != null) {
					_guiAttachPointGameObject = _guiAttachPointTransform.gameObject;
				} else {
					_guiAttachPointTransform = _interactionPointData.GuiAttachPoint.transform;
					_guiAttachPointGameObject = _interactionPointData.GuiAttachPoint;
				}

				// Only anchors outside this object's own hierarchy are followed, here and every
				// frame in Update.
				if (!_guiAttachPointTransform.IsChildOf(transform))
					gameObject.transform.position = _guiAttachPointTransform.position;
			}

			_interactionPointData.InteractionGuiType = InteractionGuiType;
			

			// Initialisation counts as done only if a GUI was actually returned.
			_isInitialised = CreateGUIButton();
		}

		private void Subscribe() {
			if (_isSubscribed)
				return;

			_interactions = GetComponents<Interaction>();

			foreach (Interaction interaction in _interactions) {
				// Removing each handler before adding it keeps a single subscription per
				// interaction.
				interaction.OnInteractionBecameActive	-= OnInteractionBecameActive;
				interaction.OnInteractionBecameActive	+= OnInteractionBecameActive;
				interaction.OnInteractionBecameInactive	-= OnInteractionBecameInactive;
				interaction.OnInteractionBecameInactive	+= OnInteractionBecameInactive;
			}

			_isSubscribed = true;
		}

		private void Update() {
			if (_guiAttachPointTransform != null) {
				if (!_guiAttachPointTransform.IsChildOf(transform))
					transform.position = _guiAttachPointTransform.position;
			}
		}

		/// <summary>
		/// Creates the GUI at most once. When no InteractionProximityTrigger exists on this object
		/// or its children, the new GUI's GameObject is deactivated right away. Returns whether a
		/// GUI exists.
		/// </summary>
		public bool CreateGUIButton() {
			if (Gui == null) {
				if (_interactionProximityTrigger == null)
					_interactionProximityTrigger = GetComponentInChildren<InteractionProximityTrigger>();

				_interactionGui =	Singleton<HUD>.Instance.InteractionPanelController.AddInteractionGUI(InteractionGuiType,
					_guiAttachPointGameObject,
					_interactionPointData);

				if (_interactionProximityTrigger == null) {
					if (Gui is MonoBehaviour monoBehaviour && monoBehaviour) {
						monoBehaviour.gameObject.SetActive(false);
					}
				}
			}

			return _interactionGui != null;
		}
		
		/// <summary>
		/// After the entry is enabled, the trigger re-checks who is inside, so a player already in
		/// range gets an enter callback for the newly active interaction.
		/// </summary>
		public void OnInteractionBecameActive(IInteraction interaction) {
			EnableInteraction(interaction.Wrapper);

			if (_interactionProximityTrigger)
				_interactionProximityTrigger.OnInteractionBecameActive();
		}

		public void OnInteractionBecameInactive(IInteraction interaction) {
			DisableInteraction(interaction.Wrapper);
		}

		private void EnableInteractionGui(Interaction interaction) {
			IInteractionGUI gui = GetGuiFromInteraction(interaction);
			if (gui == null)
				return;

			gui.EnableInteractionGui();
		}

		private void DisableInteractionGui(Interaction interaction) {
			IInteractionGUI gui = GetGuiFromInteraction(interaction);
			if (gui == null)
				return;

			gui.DisableInteractionGui();
		}

		/// <summary>
		/// Looks first in this point's GUI, then in each cluster element's GUI, and matches on the
		/// IInteraction returned by Get(). Returns null when no GUI lists the interaction.
		/// </summary>
		private IInteractionGUI GetGuiFromInteraction(Interaction interaction) {
			if (_interactionGui != null && _interactionGui.Interactions.Contains(interaction.Get()))
				return _interactionGui;

			if (_clusterElementInteractionPoints == null)
				return null;

			for (int i = 0; i < _clusterElementInteractionPoints.Length; i++) {
				IInteractionGUI gui = _clusterElementInteractionPoints[i].Gui;

				if (gui != null && gui.Interactions.Contains(interaction.Get()))
					return gui;
			}

			return null;
		}

		/// <summary>
		/// Initialises lazily, so showing the GUI can also be the moment the attach point and the
		/// GUI are first created.
		/// </summary>
		public void EnableAllInteractionGui() {
			if (!_isInitialised)
				Initialise();

			if (_interactionGui != null)
				_interactionGui.EnableInteractionGui();

			if (_clusterElementInteractionPoints == null)
				return;

			for (int i = 0; i < _clusterElementInteractionPoints.Length; i++) {
				if (null != _clusterElementInteractionPoints[i]
				    && null != _clusterElementInteractionPoints[i].Gui) {
					_clusterElementInteractionPoints[i].Gui.EnableInteractionGui();
				}
			}
		}

		public void DisableAllInteractionGui() {
			if (_interactionGui != null)
				_interactionGui.DisableInteractionGui();

			if (_clusterElementInteractionPoints == null)
				return;

			for (int i = 0; i < _clusterElementInteractionPoints.Length; i++) {
				if (null != _clusterElementInteractionPoints[i]
				    && null != _clusterElementInteractionPoints[i].Gui) {
					_clusterElementInteractionPoints[i].Gui.DisableInteractionGui();
				}
			}
		}

		private void EnableInteraction(Interaction interaction) {
			IInteractionGUI gui = GetGuiFromInteraction(interaction);

			if (gui != null)
				gui.EnableInteraction(interaction.Get());
		}
		
		private void DisableInteraction(Interaction interaction) {
			IInteractionGUI gui = GetGuiFromInteraction(interaction);

			if (gui != null)
				gui.DisableInteraction(interaction.Get());
		}

		public void OnPlayerEntersRadius() {
			EnableAllInteractionGui();
		}

		public void OnPlayerExitsRadius() {
			DisableAllInteractionGui();
		}

		/// <summary>
		/// Disables only the started interaction's entry and leaves the rest of the GUI as it was.
		/// </summary>
		public void OnInteractionStarted(IInteraction interaction) {
			IInteractionGUI gui = GetGuiFromInteraction(interaction.Wrapper);

			if (gui != null)
				gui.DisableInteraction(interaction);
		}

		public void OnSelect() {}

		private void Reset() {
			AutoPopulateInteractionDataList();
		}
		private void AutoPopulateInteractionDataList() {}

		private void OnDestroy() {
			// The cast to MonoBehaviour makes the comparison use Unity's null check, so a GUI
			// whose object is already destroyed is skipped. Handlers are removed through each
			// listed interaction's Wrapper, and then the GUI object is destroyed along with this
			// point.
			if (_interactionGui as MonoBehaviour != null) {
				foreach (IInteraction interaction in _interactionGui.Interactions) {
					interaction.Wrapper.OnInteractionBecameActive	-= OnInteractionBecameActive;
					interaction.Wrapper.OnInteractionBecameInactive	-= OnInteractionBecameInactive;
				}


				GameObject gameObject = _interactionGui.GetGameObject();

				if (gameObject)
					Destroy(gameObject);
			}
		}
	}
}
