/*
 * Moves or re-aims a camera to keep the party leader, or a forced target, in view, in one of four
 * modes chosen by PanCameraTracking: none, look-at, dolly within box limits, or a sideways
 * projection shift that offsets the vanishing point. In play mode it registers with
 * StageCoordinator for scene setup. OnStart derives dolly limits and immobile zones from the
 * camera's position at that moment, seeds the vanishing-point offset and runs one update, and
 * setup completion unregisters it. Afterwards Update reapplies the mode each frame unless
 * OverrideVanishingPoint has locked it, while OnPreRender fits the background texture to the
 * current pan.
 */
using UnityEngine;

namespace fenlarix.rip {
    public sealed class FollowCamera : MonoBehaviour, ISceneSetup
    {
        /// <summary>
        /// Camera on this same GameObject, found in Awake; every projection change and viewport
        /// conversion goes through it.
        /// </summary>
        private Camera TrackingCamera = null;
        public EPanCameraTracking PanCameraTracking = EPanCameraTracking.None;
        private EPanCameraTracking defaultPanCameraTracking = EPanCameraTracking.None;

        /// <summary>
        /// The two immobile-zone vectors are added to the target's starting offset from the camera,
        /// and their per-axis min and max bound how far the target may drift before the dolly
        /// moves, so which vector holds the larger value does not matter.
        /// </summary>
        [Tooltip ("Dolly Camera Immobile Zone In One Direction - How far the camera can get from the player before it starts moving using the dolly camera system. It starts from the camera start point.")]
        public Vector3 DollyCameraImmobileZoneInOneDirection;
        [Tooltip ("Dolly Camera Immobile Zone In Other Direction - How far the camera can get from the player before it starts moving using the dolly camera system. It starts from the camera start point.")]
        public Vector3 DollyCameraImmobileZoneInOtherDirection;

        /// <summary>
        /// Limit vectors are offsets from the camera's position at OnStart; CalculateDollyLimits
        /// turns them into a world-space box by taking the per-axis min and max.
        /// </summary>
        [Tooltip ("Dolly Camera Limit In One Direction - How far the camera can go using the dolly camera. It starts from the camera start point.")]
        public Vector3 DollyCameraLimitInOneDirection;
        [Tooltip ("Dolly Camera Limit In Other Direction - How far the camera can go using the dolly camera in the other direction. It starts from the camera start point.")]
        public Vector3 DollyCameraLimitInOtherDirection;

        /// <summary>
        /// World-space dolly bounds filled by CalculateDollyLimits.
        /// </summary>
        private Vector3 MaximumDollyCameraLimit;
        private Vector3 MinimumDollyCameraLimit;
        /// <summary>
        /// Bounds on target position minus camera position, filled by CalculateDollyImmobileZones.
        /// </summary>
        private Vector3 MaximumDollyCameraImmobileZone;
        private Vector3 MinimumDollyCameraImmobileZone;

        /// <summary>
        /// Also the clamp range for the vanishing-point offset, which the per-frame update keeps
        /// within plus or minus this value; zero leaves the background's horizontal scale and
        /// offset at identity.
        /// </summary>
        [Tooltip ("Camera Pan Limit - How far the camera can go using the offset vanishing point calculation. 0.1 tends to be the limit before things start to look odd, although this depends on the FOV.")]
        public float CameraPanLimit = 0.0f;

        [Tooltip ("Camera Pan Speed - How fast the camera will move once the playable character gets close to the edge of the screen.")]
        public float CameraPanSpeed = 0.05f;

        [Tooltip ("Camera Edge Scroll Point - How near to the edge of the screen the player has to be to start the camera scroll. 0.2 means 20% of the screen width.")]
        public float CameraEdgeScrollPoint = 0.2f;

        /// <summary>
        /// Horizontal projection offset in near-plane units; negative values shift the view to the
        /// right, positive ones to the left.
        /// </summary>
        [HideInInspector]
        private float currentOffsetVanishingPointValue = 0.0f;

        [Tooltip ("Initial Camera Target for Offset Vanishing Point Offset Camera - Camera will focus on this object first when the scene is loaded.")]
        public Transform InitialCameraTargetForOffsetVanishingPointCamera;

        public float ConversationCameraRaycastLength { get { return Mathf.Infinity; } }
        [HideInInspector]
        public readonly string[] ConversationCameraRaycastLayers = new string[] { "Floor", "Locomotion", "VizBlocker", "NavSelect" };

        [Tooltip ("The target transform we want the follow camera to focus on.")]
        [SerializeField]
        private Transform forcedFollowTarget = null;
        /// <summary>
        /// Remembers the most recent leader so the camera keeps following it while ActorList
        /// reports no leader.
        /// </summary>
        private Transform lastKnownFollowTarget = null;

        private bool VanishingPointIsBeingOverridden = false;

        private bool ConversationCameraIsInControl = false;

        [Tooltip ("Background Image used by the shaders.")]
        public Texture BackgroundImage;
        [Tooltip ("Background Image used by the shaders.")]
        public Texture BackgroundShadowImage;

        private bool lockCamera = false;

        // cache
        private struct Cache {
            public Camera cam;
        }
        private Cache cache;
        /// <summary>
        /// Unlike TrackingCamera this also searches children, caching the first camera found and
        /// searching again if the cached one is destroyed.
        /// </summary>
        public Camera cam {
            get {
                if (!cache.cam) {
                    cache.cam = GetComponentInChildren<Camera>();
                }
                return cache.cam;
            }
        }

        /// <summary>
        /// OnApplicationQuit runs before destruction during quit, so this flag stops OnDestroy from
        /// calling into StageCoordinator while everything shuts down.
        /// </summary>
        private bool applicationQuitting = false;

        #region Interface: ISceneSetup
        SceneSetupPriority ISceneSetup.Priority {
            get {
                return SceneSetupPriority.Default;
            }
        }
        void ISceneSetup.Register() {
            StageCoordinator.Instance.RegisterSceneSetupInterface(this);
        }
        void ISceneSetup.Unregister() {
            if (StageCoordinator.Instance) {
                StageCoordinator.Instance.UnregisterSceneSetupInterface(this);
            }
        }
        void ISceneSetup.OnSceneBeacon() {
            // Required for interface, but not used
        }
        void ISceneSetup.OnAwake() {
            // Required for interface, but not used
        }
        void ISceneSetup.OnInitialise() {
            // Required for interface, but not used
        }
        /// <summary>
        /// Applies the mode once right away instead of waiting for the next Update, using the
        /// target and camera placement as they are at this stage.
        /// </summary>
        void ISceneSetup.OnStart() {
            ApplyConfiguration();
            UpdateCamera();
        }
        /// <summary>
        /// Once scene setup finishes this component needs no further setup callbacks, so it removes
        /// itself from StageCoordinator.
        /// </summary>
        void ISceneSetup.OnSceneSetupComplete() {
            ((ISceneSetup)this).Unregister();
        }
        #endregion

        private void Awake() {
            // Registration is limited to play mode; the camera lookup below runs regardless.
            if (Application.isPlaying) {
                ((ISceneSetup)this).Register();
            }
            GetComponents();
        }

        private void OnDestroy() {
            if (!applicationQuitting && Application.isPlaying) {
                ((ISceneSetup)this).Unregister();
            }
        }

        private void OnApplicationQuit() {
            applicationQuitting = true;
        }

        private void Update() {
            // Set by OverrideVanishingPoint; while true no mode runs, so the overridden projection
            // is left as it is.
            if (lockCamera) {
                return;
            }

            UpdateCamera();
        }

        private void OnPreRender() {
            // Runs for each render of this camera, so the background matches the offset set in
            // Update or by an override.
            CalcStretchOffset();
        }

        private void OnDisable() {
            // Hands projection control back to Unity, discarding the off-centre matrix built by
            // SetVanishingPoint.
            TrackingCamera.ResetProjectionMatrix();
        }

        public Camera GetCamera
        {
            get
            {
                return TrackingCamera;
            }
        }

        public float CurrentOffsetVanishingPointValue
        {
            get
            {
                return currentOffsetVanishingPointValue;
            }
        }
        #region Private Update Methods
        private void GetComponents()
        {
            TrackingCamera = GetComponent<Camera>();
        }

        private void ApplyConfiguration()
        {
            // Limits are taken from the current camera position; the immobile zones need the
            // follow target's current offset, and the vanishing-point seed only applies in
            // OffsetVanishingPoint mode.
            CalculateDollyLimits();
            Transform followTarget = GetTargetToFollow();
            CalculateDollyImmobileZones(followTarget);
            InitialiseFocusOnTransform(followTarget);
        }

        private void UpdateCamera()
        {
            // None leaves the camera untouched; a change of mode takes effect on the next Update.
            switch (PanCameraTracking)
            {
                case EPanCameraTracking.None:
                    break;
                case EPanCameraTracking.Normal:
                    UpdatePanCamera();
                    break;
                case EPanCameraTracking.OffsetVanishingPoint:
                    UpdateDollyCameraWithOffsetVanishingPoint();
                    break;
                case EPanCameraTracking.Dolly:
                    UpdateDollyCamera();
                    break;
            }
        }

        /// <summary>
        /// The forced target is checked with Unity's null comparison, so a destroyed forced target
        /// falls back to the leader.
        /// </summary>
        private Transform GetTargetToFollow()
        {
            // Prefer the forced follow target
            if (forcedFollowTarget != null)
            {
                return forcedFollowTarget;
            }
            else
            {
                return FindPlayerToFollow();
            }
        }

        private Transform FindPlayerToFollow()
        {
            Transform followTarget = null;

            // A null Leader leaves followTarget unset, so the cached lastKnownFollowTarget is
            // returned instead, which is itself null until a leader has been seen.
            Character leader = Singleton<ActorList>.Instance.Leader;
            if (leader)
            {
                followTarget = leader.transform;
                lastKnownFollowTarget = followTarget;
            }

            if (!followTarget)
            {
                followTarget = lastKnownFollowTarget;
            }

            return followTarget;
        }

        private void CalculateDollyLimits()
        {
            var dollyCameraLimitInOneDirection = transform.position + DollyCameraLimitInOneDirection;
            var dollyCameraLimitInOtherDirection = transform.position + DollyCameraLimitInOtherDirection;

            // Example: a camera starting at x=10 with offsets +20 and -5 gives a box from x=5 to
            // x=30.
            MaximumDollyCameraLimit.x = dollyCameraLimitInOneDirection.x > dollyCameraLimitInOtherDirection.x ? dollyCameraLimitInOneDirection.x : dollyCameraLimitInOtherDirection.x;
            MaximumDollyCameraLimit.y = dollyCameraLimitInOneDirection.y > dollyCameraLimitInOtherDirection.y ? dollyCameraLimitInOneDirection.y : dollyCameraLimitInOtherDirection.y;
            MaximumDollyCameraLimit.z = dollyCameraLimitInOneDirection.z > dollyCameraLimitInOtherDirection.z ? dollyCameraLimitInOneDirection.z : dollyCameraLimitInOtherDirection.z;

            MinimumDollyCameraLimit.x = dollyCameraLimitInOneDirection.x > dollyCameraLimitInOtherDirection.x ? dollyCameraLimitInOtherDirection.x : dollyCameraLimitInOneDirection.x;
            MinimumDollyCameraLimit.y = dollyCameraLimitInOneDirection.y > dollyCameraLimitInOtherDirection.y ? dollyCameraLimitInOtherDirection.y : dollyCameraLimitInOneDirection.y;
            MinimumDollyCameraLimit.z = dollyCameraLimitInOneDirection.z > dollyCameraLimitInOtherDirection.z ? dollyCameraLimitInOtherDirection.z : dollyCameraLimitInOneDirection.z;
        }

        private void CalculateDollyImmobileZones(Transform followTarget)
        {
            var dollyCameraImmobileZoneInOneDirection = DollyCameraImmobileZoneInOneDirection;
            var dollyCameraImmobileZoneInOtherDirection = DollyCameraImmobileZoneInOtherDirection;

            // Without a target the zones are just the raw offsets, as if the target had started
            // exactly at the camera.
            if (null != followTarget)
            {
                // Example: camera at x=0, target at x=5, offsets +2 and -3 give 7 and 2, so the
                // target may sit 2 to 7 units ahead of the camera on x before the dolly moves.
                dollyCameraImmobileZoneInOneDirection += (followTarget.position - transform.position);
                dollyCameraImmobileZoneInOtherDirection += (followTarget.position - transform.position);
            }

            MaximumDollyCameraImmobileZone.x = dollyCameraImmobileZoneInOneDirection.x > dollyCameraImmobileZoneInOtherDirection.x ? dollyCameraImmobileZoneInOneDirection.x : dollyCameraImmobileZoneInOtherDirection.x;
            MaximumDollyCameraImmobileZone.y = dollyCameraImmobileZoneInOneDirection.y > dollyCameraImmobileZoneInOtherDirection.y ? dollyCameraImmobileZoneInOneDirection.y : dollyCameraImmobileZoneInOtherDirection.y;
            MaximumDollyCameraImmobileZone.z = dollyCameraImmobileZoneInOneDirection.z > dollyCameraImmobileZoneInOtherDirection.z ? dollyCameraImmobileZoneInOneDirection.z : dollyCameraImmobileZoneInOtherDirection.z;

            MinimumDollyCameraImmobileZone.x = dollyCameraImmobileZoneInOneDirection.x > dollyCameraImmobileZoneInOtherDirection.x ? dollyCameraImmobileZoneInOtherDirection.x : dollyCameraImmobileZoneInOneDirection.x;
            MinimumDollyCameraImmobileZone.y = dollyCameraImmobileZoneInOneDirection.y > dollyCameraImmobileZoneInOtherDirection.y ? dollyCameraImmobileZoneInOtherDirection.y : dollyCameraImmobileZoneInOneDirection.y;
            MinimumDollyCameraImmobileZone.z = dollyCameraImmobileZoneInOneDirection.z > dollyCameraImmobileZoneInOtherDirection.z ? dollyCameraImmobileZoneInOtherDirection.z : dollyCameraImmobileZoneInOneDirection.z;
        }

        public void InitialiseFocusOnTransform(Transform focusObject)
        {
            if (null == focusObject)
            {
                focusObject = GetTargetToFollow();
            }            

            // Only OffsetVanishingPoint mode seeds the offset; in other modes this method does
            // nothing beyond resolving the target.
            if (PanCameraTracking == EPanCameraTracking.OffsetVanishingPoint)
            {
                if (null != focusObject)
                {
                    Transform initialFocusObject = InitialCameraTargetForOffsetVanishingPointCamera;
                    Vector3 initialViewPoint = Vector3.zero;

                    //Workout where the player actually is in view space. If the object is close to the center of the screen then it shows us where the player is supposed to be.
                    Vector3 objectPositionInViewSpace = TrackingCamera.WorldToViewportPoint(focusObject.position);

                    if (initialFocusObject == null)
                    {
                        //If the InitialCameraFocusObject isn't set then just set the camera to where the character is.
                        initialViewPoint = objectPositionInViewSpace;
                    }
                    else
                    {
                        //Move the camera towards where the initial camera focus object is.
                        initialViewPoint = TrackingCamera.WorldToViewportPoint(initialFocusObject.position);

                        // With CameraEdgeScrollPoint 0.2 the threshold is 0.4 of the viewport
                        // width; a larger gap makes the camera aim at the midpoint of the two
                        // viewport points rather than at the initial target.
                        if (Mathf.Abs(objectPositionInViewSpace.x - initialViewPoint.x) > (0.5f - (CameraEdgeScrollPoint / 2.0f)))
                        {
                            //If the camera has to pan further than half the screen width to look at the player then just set it to look at the average between where the player is on screen and where the camera is focusing initially.
                            //This avoids a conversation between the player and their boss showing one face almost completely offscreen as the camera has to pan so far to look at the boss
                            initialViewPoint = (initialViewPoint + objectPositionInViewSpace) / 2.0f;
                        }
                    }

                    // objectFocusWidth is half of the extra width beyond one screen that the pan
                    // limit allows.
                    float objectFocusWidth = (CameraUtilities.GetNewHorizontalWidthFromPanLimit(TrackingCamera, CameraPanLimit) - 1.0f) / 2;
                    // Maps the viewport x into the offset range: a point right of centre gives a
                    // negative offset, which shifts the view right. Example: viewport x 0.7, pan
                    // limit 0.1 and a focus width of 0.1 give -0.2; it is not clamped here, and
                    // the per-frame update later clamps it to -0.1.
                    currentOffsetVanishingPointValue = (-1.0f * (initialViewPoint.x - 0.5f) * CameraPanLimit) / objectFocusWidth;
                }
            }
        }

        private void UpdateDollyCamera()
        {
            Transform followTarget = GetTargetToFollow();

            if (followTarget)
            {
                Vector3 currentPosition = transform.position;

                // Example with the zone 2..7 from above: camera at 0 and target moved to 12, Max
                // pushes the camera to 5 and Min (12-2=10) leaves it there, so the target ends 7
                // ahead.
                currentPosition.x = Mathf.Max(currentPosition.x, followTarget.position.x - MaximumDollyCameraImmobileZone.x);
                currentPosition.y = Mathf.Max(currentPosition.y, followTarget.position.y - MaximumDollyCameraImmobileZone.y);
                currentPosition.z = Mathf.Max(currentPosition.z, followTarget.position.z - MaximumDollyCameraImmobileZone.z);

                currentPosition.x = Mathf.Min(currentPosition.x, followTarget.position.x - MinimumDollyCameraImmobileZone.x);
                currentPosition.y = Mathf.Min(currentPosition.y, followTarget.position.y - MinimumDollyCameraImmobileZone.y);
                currentPosition.z = Mathf.Min(currentPosition.z, followTarget.position.z - MinimumDollyCameraImmobileZone.z);

                // The limit box is applied last, so it wins over keeping the target inside the
                // immobile zone.
                currentPosition.x = Mathf.Clamp(currentPosition.x, MinimumDollyCameraLimit.x, MaximumDollyCameraLimit.x);
                currentPosition.y = Mathf.Clamp(currentPosition.y, MinimumDollyCameraLimit.y, MaximumDollyCameraLimit.y);
                currentPosition.z = Mathf.Clamp(currentPosition.z, MinimumDollyCameraLimit.z, MaximumDollyCameraLimit.z);

                transform.position = currentPosition;
            }
        }

        private void UpdatePanCamera()
        {
            Transform followTarget = GetTargetToFollow();
            if (null != followTarget)
            {
                // Rotates the camera only; its position is never changed in this mode.
                transform.LookAt(followTarget);
            }
        }

        private void UpdateDollyCameraWithOffsetVanishingPoint()
        {
            Transform followTarget = GetTargetToFollow();

            // With no target the viewport centre is used, so the offset does not change that
            // frame.
            Vector3 positionOfFollowTarget = (followTarget != null) ? TrackingCamera.WorldToViewportPoint(followTarget.position) : new Vector3(0.5f, 0.5f);

            // Example with edge 0.2: a viewport x above 0.8 pans right by lowering the offset and
            // below 0.2 pans left; between them the offset holds. Multiplying by deltaTime makes
            // CameraPanSpeed a rate per second.
            if (positionOfFollowTarget.x > 1 - (CameraEdgeScrollPoint))
            {
                currentOffsetVanishingPointValue -= (Time.deltaTime * CameraPanSpeed);
            }
            else if (positionOfFollowTarget.x < (CameraEdgeScrollPoint))
            {
                currentOffsetVanishingPointValue += (Time.deltaTime * CameraPanSpeed);
            }

            currentOffsetVanishingPointValue = Mathf.Clamp(currentOffsetVanishingPointValue, -CameraPanLimit, CameraPanLimit);

            // Reapplied every frame even when the value has not changed.
            SetVanishingPoint(TrackingCamera, new Vector2(currentOffsetVanishingPointValue, 0));
        }

        private void SetVanishingPoint(Camera cam, Vector2 perspectiveOffset)
        {
            // m00 and m11 depend only on the frustum's width and height, not on any existing
            // off-centre shift, so each call replaces the previous offset rather than adding to
            // it.
            var original = cam.projectionMatrix;

            // Size of the near plane derived from the current projection
            float width = 2.0f * cam.nearClipPlane / original.m00;
            float height = 2.0f * cam.nearClipPlane / original.m11;

            // Move to the left or right
            float left = -width / 2.0f - perspectiveOffset.x;
            // Keeping the width fixed and subtracting the offset from left slides the whole
            // near-plane window, so a negative x moves it to the right.
            float right = left + width;

            // Move up or down
            float bottom = -height / 2.0f - perspectiveOffset.y;
            float top = bottom + height;

            cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
        }

        private Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
        {
            // OpenGL-style off-centre frustum matrix, the convention Camera.projectionMatrix uses;
            // a and b carry the asymmetric shift that offsets the vanishing point.
            float x = 2.0f * near / (right - left);
            float y = 2.0f * near / (top - bottom);
            float a = (right + left) / (right - left);
            float b = (top + bottom) / (top - bottom);
            float c = -(far + near) / (far - near);
            float d = -(2.0f * far * near) / (far - near);
            float e = -1.0f;
            Matrix4x4 m = new Matrix4x4();
            m[0, 0] = x;
            m[0, 1] = 0;
            m[0, 2] = a;
            m[0, 3] = 0;
            m[1, 0] = 0;
            m[1, 1] = y;
            m[1, 2] = b;
            m[1, 3] = 0;
            m[2, 0] = 0;
            m[2, 1] = 0;
            m[2, 2] = c;
            m[2, 3] = d;
            m[3, 0] = 0;
            m[3, 1] = 0;
            m[3, 2] = e;
            m[3, 3] = 0;
            return m;
        }

        private void CalcStretchOffset()
        {
            Vector2 textureScale = new Vector2(1f, 1f);
            Vector2 textureOffset = new Vector2(0f, 0f);

            // Calc horizontal
            if (CameraPanLimit != 0)
            {
                float newCameraWidth = CameraUtilities.GetNewHorizontalWidthFromPanLimit(TrackingCamera, CameraPanLimit);
                textureScale.x = 1.0f / newCameraWidth;
                textureOffset.x = (1f - textureScale.x) / 2f;
                // Example: a width of 1.25 gives scale 0.8 and a centred offset of 0.1; an offset
                // value of +CameraPanLimit moves it to 0 and -CameraPanLimit to 0.2, so the
                // texture window slides across its whole spare range as the view pans.
                textureOffset.x = textureOffset.x - ((textureOffset.x * currentOffsetVanishingPointValue) / CameraPanLimit);
            }

            // Calc vertical
            textureScale.y = CameraUtilities.DefaultBackdropAspectRatio / TrackingCamera.aspect;
            // The vertical scale compensates for the camera's aspect differing from the backdrop's
            // default aspect, and this offset keeps the scaled window centred.
            textureOffset.y = (1f - textureScale.y) / 2f;

            CameraUtilities.SetBackgroundTextureStretchOffset(textureScale, textureOffset);
        }

        #endregion

        #region public methods
        public void OverrideVanishingPoint(float newVanishingPointValue)
        {
            // Lock camera to override movement
            lockCamera = true;

            // The value is not clamped to CameraPanLimit here, and OnPreRender keeps using it for
            // the background while the camera is locked.
            SetVanishingPoint(TrackingCamera, new Vector2(newVanishingPointValue, 0.0f));
            currentOffsetVanishingPointValue = newVanishingPointValue;
        }

        /// <summary>
        /// Only unlocks; the next Update resumes the active mode from the overridden offset, which
        /// OffsetVanishingPoint mode then clamps.
        /// </summary>
        public void ReleaseVanishingPointOverride()
        {
            // Unlock camera to resume camera movement
            lockCamera = false;
        }

        /// <summary>
        /// Gets screen stitch point. This is useful when taking the screenshot to tell the camera where to take the pictures that will be merged together.
        /// </summary>
        public float GetScreenStitchPointForScreenshot(Camera cam)
        {
            // The width beyond one screen derived from the pan limit, computed for the passed
            // camera rather than TrackingCamera.
            float screenStitchPoint = CameraUtilities.GetNewHorizontalWidthFromPanLimit(cam, CameraPanLimit) - 1.0f;
            return screenStitchPoint;
        }
        #endregion
    }
}
