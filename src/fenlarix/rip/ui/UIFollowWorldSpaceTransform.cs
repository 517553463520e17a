using UnityEngine;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Keeps a UI element over a world object by recomputing its anchored position every frame and
    /// on enable.
    /// </summary>
    [System.Serializable]
    public sealed class UIFollowWorldSpaceTransform : MonoBehaviour
    {
        [SerializeField, HideInInspector]  private Canvas      _canvas;
        [SerializeField, HideInInspector]  private RectTransform      _canvasRect;
        [SerializeField, HideInInspector]  private Camera     _camera;
        [SerializeField, HideInInspector]  private bool cameraFixed;

        [SerializeField, HideInInspector]  private Transform _worldSpaceTransform;
        [SerializeField] private RectTransform _UIElement;

        private bool _isInitialised = false;

        public void Initialise(Canvas canvas, Camera camera, GameObject targetGameObject)
        {
            // GetComponentInChildren also searches this object itself, so this can pick up the
            // root's own RectTransform before any child's; inactive ones count, as the journal's
            // hover icons are hidden before they are initialised.
            _UIElement = GetComponentInChildren<RectTransform>(true);

            _canvas = canvas;
            _camera = camera;
            // A camera passed here is kept for good; null means the director's active camera is
            // looked up on each update.
            cameraFixed = _camera != null;

            _canvasRect = _canvas.GetComponent<RectTransform>();

            if (targetGameObject)
            {
                _worldSpaceTransform = targetGameObject.transform;
            }
            else
            {
                _worldSpaceTransform = null;
            }

            _isInitialised = true;

            UpdatePosition();
        }

        void OnEnable()
        {
            UpdatePosition();
        }

        // Update is called once per frame
        void Update()
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            // A missing target leaves the element where it last was.
            if ( null == _worldSpaceTransform )
            {
                return;
            }

            // Camera could have been changed, update in case
            if( !cameraFixed || null == _camera )
            {
                if (_isInitialised)
                {
                    _camera = CameraDirector.director?.activeCamera;
                    if (null == _camera)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // Position of Canvas is taken from the center of the screen, we need reletive world position first
            Vector2 viewPortPosition = _camera.WorldToScreenPoint(_worldSpaceTransform.position);
            // Screen pixels become 0..1 fractions, then are scaled to canvas units and shifted so
            // the centre is zero. Example: x=960 on a 1920-wide screen with an 800-wide canvas
            // gives 0.5*800-400 = 0.
            Vector2 floatPos = new Vector2(viewPortPosition.x / Screen.width, viewPortPosition.y / Screen.height);
            Vector2 screen_point = new Vector2(floatPos.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x * 0.5f,
                                               floatPos.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f);
	
            _UIElement.anchoredPosition = screen_point;
        }
    }
}
