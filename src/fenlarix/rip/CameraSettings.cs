using UnityEngine;
using System.Collections.Generic;
#if Use_UnityStandardAssets
using UnityStandardAssets.ImageEffects;
#endif
namespace fenlarix.rip
{
    [DisallowMultipleComponent]
    public sealed class CameraSettings : MonoBehaviour, IInstance<CameraSettings, CameraData>
    {
        CameraDataCache cache;
        private Pimpl pimpl;
        private Camera Camera
        {
            get
            {
                if ( data == null ) {
                    return null;
                }

                return data.Camera;
            }
        }
        public CameraData Data
        {
            get { return data; }
            set {
                data = value;
                Init();
            }
        }
        [SerializeField]
        private CameraData data = new CameraData();
        public CameraDataCache Cache
        {
            get { return cache; }
            set { cache = value; }
        }

        [Tooltip( "Should this camera be a panning camera? If so, what sort?" )]
        [SerializeField]
        private EPanCameraTracking panCameraTracking;
        public EPanCameraTracking PanCameraTracking
        {
            get { return panCameraTracking; }
        }

        // handles for access to components which may or may not have been added to the settings gameobject
        public UnityStandardAssets.ImageEffects.BlurOptimized BlurOptimized
        {
            get
            {
                if ( ! ( bool )pimpl.blur ) {
                    pimpl.blur = GetComponentInChildren<UnityStandardAssets.ImageEffects.BlurOptimized>( true );
                }
                if ( !( bool )pimpl.blur ) {
                    pimpl.blur = gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
                }

                return pimpl.blur;
            }
        }
        public BrightnessComponent BrightnessComponent
        {
            get
            {
                if ( ! ( bool )pimpl.brightnessComponent ) {
                    pimpl.brightnessComponent = GetComponentInChildren<BrightnessComponent>( true );
                }

                if ( !( bool )pimpl.brightnessComponent ) {
                    pimpl.brightnessComponent = gameObject.AddComponent<BrightnessComponent>();
                }

                return pimpl.brightnessComponent;
            }
        }
        public UnityEngine.PostProcessing.Utilities.FocusPuller FocusPuller
        {
            get
            {
                if ( ! ( bool )pimpl.focusPuller ) {
                    pimpl.focusPuller = GetComponentInChildren<UnityEngine.PostProcessing.Utilities.FocusPuller>( true );
                }

                return pimpl.focusPuller;
            }
        }

        [Tooltip( "Set to use Background Images. Unset to use scene Whitebox." )]
        [SerializeField]
        private bool enableBackdrop = true;
        public bool UseBackdrop
        {
            get { return enableBackdrop; }
        }
        [Tooltip( "Replacement image to be used by the shaders. Leave blank to use default" )]
        [SerializeField]
        private Texture backgroundImage;
        public Texture BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                backgroundImage = Cache.backdrop = value;
            }
        }
        [Tooltip( "Replacement shadow Image to be used by the shaders. Leave blank to use default" )]
        [SerializeField]
        private Texture backgroundShadowImage;
        public Texture BackgroundShadowImage
        {
            get { return backgroundShadowImage; }
            set
            {
                backgroundShadowImage = Cache.shadowBackdrop = value;
            }
        }
        [SerializeField]
        [HideInInspector]
        private Vector2 backgroundImageOriginalSize = Vector2.one;
        public float BackgroundImageAspectRatio
        {
            get { return backgroundImageOriginalSize.x / backgroundImageOriginalSize.y; }
        }

        [Tooltip( "Calc Zoom based on camera positioning. Unselect to manually set zoom level." )]
        [SerializeField]
        private bool applyCameraBasedZoom = true;
        public bool ApplyCameraBasedZoom
        {
            get { return applyCameraBasedZoom; }
        }
        [SerializeField]
        [HideInInspector]
        private float backdropXOffset = 0f;
        [SerializeField]
        [HideInInspector]
        private float backdropYOffset = 0f;
        public Vector2 ManualZoomXYOffset
        {
            get { return new Vector2( backdropXOffset, backdropYOffset ); }
        }
        [SerializeField]
        [HideInInspector]
        private float backdropZoomFactor = 1f;
        public float ManualZoomFactor
        {
            get { return backdropZoomFactor; }
        }
        [SerializeField]
        [HideInInspector]
        private bool flipBackdropInX;
        [SerializeField]
        [HideInInspector]
        private bool flipBackdropInY;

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

        void Awake()
        {
            Init();
        }

        // Use this for initialization
        public void Init()
        {
            data.FixupWithExistingInstance( this );
        }


        public void ToggleObjects( bool cameraIsDeactivating )
        {
            foreach ( Transform objectToToggle in objectsToEnable ) {
                objectToToggle.gameObject.SetActive( true && ! cameraIsDeactivating );
            }
            foreach ( Transform objectToToggle in objectsToDisable ) {
                objectToToggle.gameObject.SetActive( false || cameraIsDeactivating );
            }

            EnableDisableObjects.ToggleObjects( ESOsToEnable, ESOsToDisable, !cameraIsDeactivating );
        }

        void OnValidate()
        {
            if ( null == backgroundImage && UseBackdrop ) {
                applyCameraBasedZoom = true;
            }

            if ( this.Camera == null ) {
                return;
            }

            if ( null == CameraDirector.director ) {
                return;
            }

            Camera activeCameraOnCameraDirector = CameraDirector.director.activeCamera;
            bool isActiveCamera = Camera == activeCameraOnCameraDirector;
            if ( isActiveCamera ) {
                CameraDirector.director.SetActiveCamera( Camera, CameraDirector.director.FocusObject );
            }
        }

        private struct Pimpl
        {
            public UnityStandardAssets.ImageEffects.BlurOptimized blur;
            public BrightnessComponent brightnessComponent;
            public UnityEngine.PostProcessing.Utilities.FocusPuller focusPuller;
        }
    }
}
