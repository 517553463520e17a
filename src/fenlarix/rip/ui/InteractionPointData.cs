/*
 * A serializable value type holding the inspector data for one interaction point: its attach
 * entity or object, icon orientation, focus camera and interaction data list. Being a struct, it
 * is copied on assignment, which is why InteractionPoint writes into its own field when it changes
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 618
#pragma warning disable 108

namespace fenlarix.rip.ui
{
	[Serializable]
	public struct InteractionPointData
	{
		[SerializeField] private string _name;

		/// <summary>
		/// Not serialized; InteractionPoint.OnAwake sets it at runtime.
		/// </summary>
		private InteractableObject _interactableObject;

		[SerializeField] private EntitySO attachEntity;

		[SerializeField] private GameObject _guiAttachPoint;

		[SerializeField] private InteractionIconOrientation orientation;

		[SerializeField]
		[ShowInInspector] private Camera _focusCamera;

		[SerializeField] private CameraSettingsSO _focusCameraSO;

		[SerializeField] private List<InteractionData> _interactionDataList;

		[SerializeField] private InteractionGUIType _interactionGUIType;
	

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public InteractableObject InteractableObject
		{
			get { return _interactableObject; }
			set { _interactableObject = value; }
		}

		public EntitySO Entity
		{
			get { return attachEntity; }
		}

		public GameObject GuiAttachPoint
		{
			get { return _guiAttachPoint; }
			set { _guiAttachPoint = value; }
		}

		/// <summary>
		/// True when no camera settings asset is assigned, or once FocusCamera resolves a camera
		/// from that asset.
		/// </summary>
		public bool CameraInitialised {
			get { return !_focusCameraSO || null != FocusCamera; }
		}

		public Camera FocusCamera
		{
			get
			{
				// Resolves the Camera from the settings asset's live instance and caches it in
				// this copy of the struct; stays null while that instance is absent.
				if (!_focusCamera && _focusCameraSO)
					_focusCamera = _focusCameraSO.Instance?.Camera;

				return _focusCamera;
			}
		}

		public List<InteractionData> InteractionDataList
		{
			get
			{
				// A default or unserialized struct yields a fresh empty list instead of null.
				if (null == _interactionDataList)
					_interactionDataList = new List<InteractionData>();

				return _interactionDataList;
			}
		}

		public InteractionIconOrientation Orientation => orientation;
		
		public InteractionGUIType InteractionGuiType
		{
			get { return _interactionGUIType; }
			set { _interactionGUIType = value; }
		}

		/// <summary>
		/// Maps the orientation to a rotation about Z: Left turns 180 degrees, Up 90 and Down -90.
		/// Default, Right, Door, Walk and unknown values get no rotation.
		/// </summary>
		public Quaternion GetOrientationVector() {
			switch (orientation) {
				case InteractionIconOrientation.Default:
				case InteractionIconOrientation.Right:
				case InteractionIconOrientation.Door:
				case InteractionIconOrientation.Walk:
					return Quaternion.identity;
				case InteractionIconOrientation.Left:
					return Quaternion.Euler (0f, 0f, 180f);
				case InteractionIconOrientation.Up:
					return Quaternion.Euler (0f, 0f, 90f);
				case InteractionIconOrientation.Down:
					return Quaternion.Euler (0f, 0f, -90f);
				default:
					return Quaternion.identity;
			}
		}
	}
}
