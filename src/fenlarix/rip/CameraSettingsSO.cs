/*
 * A ScriptableObject asset that stores the same backdrop, zoom, pan and object-toggle settings
 * that CameraSettings serializes, keyed by an EntityID. OnEnable makes sure the id has its Guid
 * each time the asset loads. Instance holds a CameraData object that other code assigns.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace fenlarix.rip
{
    /// This file is just to define the backing data for things like backdrop and shaders etc. 
    [CreateAssetMenu( fileName = "Camera Settings", menuName = "Scriptable Objects/Scene/Camera Settings", order = 1 )]
    public sealed class CameraSettingsSO : ScriptableObject, IEntityID
    {
        /// <summary>
        /// Serialized identity; its Guid is exposed through the IEntityID members below.
        /// </summary>
        [SerializeField]
        private EntityID id = new EntityID();
        public EntityID Id
        {
            get { return id; }
        }
        /// <summary>
        /// Pass-through to the id, valid after InitGuid has run in OnEnable.
        /// </summary>
        public Guid Guid
        {
            get { return id.Guid; }
        }

        /// <summary>
        /// Runtime-only link set by other code; it is not serialized with the asset.
        /// </summary>
        public CameraData Instance { get; set; }

        [Tooltip( "Should this camera be a panning camera? If so, what sort?" )]
        [SerializeField]
        private EPanCameraTracking panCameraTracking;

        [Tooltip( "Replacement image to be used by the shaders. Leave blank to use default" )]
        [SerializeField]
        private Texture backgroundImage;
        [Tooltip( "Replacement shadow Image to be used by the shaders. Leave blank to use default" )]
        [SerializeField]
        private Texture backgroundShadowImage;
        [SerializeField]
        [HideInInspector]
        private float backdropXOffset = 0f;
        [SerializeField]
        [HideInInspector]
        private float backdropYOffset = 0f;
        [SerializeField]
        [HideInInspector]
        private bool flipBackdropInX;
        [SerializeField]
        [HideInInspector]
        private bool flipBackdropInY;

        [Tooltip( "Set to use Background Images. Unset to use scene Whitebox." )]
        [SerializeField]
        private bool enableBackdrop = true;
        /// <summary>
        /// Pixel size of the source image; CameraSettings divides x by y to get the aspect ratio,
        /// so the default of one gives a ratio of 1.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private Vector2 backgroundImageOriginalSize = Vector2.one;
        [Tooltip( "Calc Zoom based on camera positioning. Unselect to manually set zoom level." )]
        [SerializeField]
        private bool applyCameraBasedZoom = true;
        /// <summary>
        /// Scales both stretch axes on the manual zoom path; 1 leaves them unscaled.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private float backdropZoomFactor = 1f;

        /// <summary>
        /// Camera activation switches these on, and deactivation switches them back off.
        /// </summary>
        [Tooltip( "Switch all these objects ON when the camera becomes active" )]
        [SerializeField]
        private List< Transform > objectsToEnable = new List< Transform >();
        [Tooltip( "Turn OFF all these objects when the camera becomes active" )]
        [SerializeField]
        private List< Transform > objectsToDisable = new List< Transform >();
        [Tooltip( "Find objects using their ESO and switch them ON when the camera becomes active" )]
        [SerializeField]
        private List< EntitySO > ESOsToEnable = new List< EntitySO >();
        [Tooltip( "Find objects using their ESO and turn them OFF when the camera becomes active" )]
        [SerializeField]
        private List< EntitySO > ESOsToDisable = new List< EntitySO >();

        /// <summary>
        /// Runs on asset load and creation, so the Guid is ready before anything reads Guid.
        /// </summary>
        void OnEnable()
        {
            id.InitGuid();
        }
    }
}
