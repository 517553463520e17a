/*
 * Moves a scene camera in one of three modes chosen by PanCameraTracking. Dolly slides the camera
 * inside a box so that the followed character stays within a fixed offset range. Normal turns the
 * camera to look at the character. OffsetVanishingPoint pans by shifting the projection window
 * sideways when the character nears a screen edge. The component registers with StageCoordinator
 * in Awake, builds its bounds and first pan in OnStart, then runs Update each frame; before each
 * render it publishes the _ImageStretch and _ImageOffset shader globals. SetUpNewCamera and
 * SetBackdropToDefault switch those globals to and from conversation cameras.
 */
using UnityEngine;
using fenlarix.rip;

namespace fenlarix.rip {
	public sealed class FollowCameraLegacy : MonoBehaviour, ISceneSetup
	{
		// Reference to the character that the camera will be following.
		CharacterMovement FollowCharacter;
		
		/// <summary>
		/// Filled lazily by GetCamera and kept until Unity reports it destroyed.
		/// </summary>
		Camera TrackingCamera;

		/// <summary>
		/// Selects which branch of Update runs; SetUpNewCamera overwrites it with the default or
		/// with the new camera's CameraSettings value.
		/// </summary>
		public EPanCameraTracking PanCameraTracking;
		/// <summary>
		/// Inspector value captured by Initialise in Awake, restored at the start of every
		/// SetUpNewCamera call.
		/// </summary>
		EPanCameraTracking defaultPanCameraTracking;

		/// <summary>
		/// Added to or subtracted from CurrentOffsetVanishingPointValue per second; at 0.05 the
		/// value crosses a 0.1 pan limit in two seconds.
		/// </summary>
		[Tooltip( "Camera Pan Speed - How fast the camera will move once the playable character gets close to the edge of the screen." )]
		public float CameraPanSpeed = 0.05f;
		/// <summary>
		/// Viewport fraction from each side: with 0.2, panning starts when the character's viewport
		/// x passes 0.8 or drops below 0.2.
		/// </summary>
		[Tooltip( "Camera Edge Scroll Point - How near to the edge of the screen the player has to be to start the camera scroll. 0.2 means 20% of the screen width." )]
		public float CameraEdgeScrollPoint = 0.2f;
		
		/// <summary>
		/// This vector and the next are offsets added in OnStart to the character's starting offset
		/// from the camera; their order per axis does not matter, since OnStart sorts them.
		/// </summary>
		[Tooltip( "Dolly Camera Immobile Zone In One Direction - How far the camera can get from the player before it starts moving using the dolly camera system. It starts from the camera start point." )]
		public Vector3 DollyCameraImmobileZoneInOneDirection = Vector3.zero;
		[Tooltip( "Dolly Camera Immobile Zone In Other Direction - How far the camera can get from the player before it starts moving using the dolly camera system. It starts from the camera start point." )]
		public Vector3 DollyCameraImmobileZoneInOtherDirection = Vector3.zero;
		/// <summary>
		/// This vector and the next are added to the camera's start position; OnStart takes the
		/// per-axis larger and smaller results, so either may point either way.
		/// </summary>
		[Tooltip( "Dolly Camera Limit In One Direction - How far the camera can go using the dolly camera. It starts from the camera start point." )]
		public Vector3 DollyCameraLimitInOneDirection = Vector3.zero;
		[Tooltip( "Dolly Camera Limit In Other Direction - How far the camera can go using the dolly camera in the other direction. It starts from the camera start point." )]
		public Vector3 DollyCameraLimitInOtherDirection = Vector3.zero;
		/// <summary>
		/// World-space box the dolly camera is clamped to, built once in OnStart.
		/// </summary>
		Vector3 MaximumDollyCameraLimit = Vector3.zero;
		Vector3 MinimumDollyCameraLimit = Vector3.zero;
		/// <summary>
		/// Per-axis range that Update keeps (character position minus camera position) inside.
		/// </summary>
		Vector3 MaximumDollyCameraImmobileZone = Vector3.zero;
		Vector3 MinimumDollyCameraImmobileZone = Vector3.zero;
		
		/// <summary>
		/// Also widens the view used for the background stretch; at 0 the pan value is clamped to 0
		/// and the x stretch is left at 1.
		/// </summary>
		[Tooltip( "Camera Pan Limit - How far the camera can go using the offset vanishing point calculation. 0.1 tends to be the limit before things start to look odd, although this depends on the FOV." )]
		public float CameraPanLimit = 0.0f;
		/// <summary>
		/// Horizontal shift of the near-plane window, kept within plus or minus CameraPanLimit by
		/// Update; lower values move the view to the right.
		/// </summary>
		[HideInInspector] public float CurrentOffsetVanishingPointValue = 0.0f;
		[Tooltip( "Initial Camera Target for Offset Vanishing Point Offset Camera - Camera will focus on this object first when the scene is loaded." )]
		public UnityEngine.Transform InitialCameraTargetForOffsetVanishingPointCamera;
		
		Vector3 OriginalCameraPosition;

		bool VanishingPointIsBeingOverridden = false;
		/// <summary>
		/// Set while a camera other than the main one is in use, so OnPreRender stops overwriting
		/// the stretch and offset that SetUpNewCamera wrote.
		/// </summary>
		bool ConversationCameraIsInControl = false;

		[Tooltip( "Background Image used by the shaders." )]
		public Texture BackgroundImage = null;
		[Tooltip( "Background Image used by the shaders." )]
		public Texture BackgroundShadowImage = null;

		[Tooltip( "Conversation Camera Raycast Length - How long should the raycasts be for the conversation cameras be." )]
		public float ConversationCameraRaycastLength = 50.0f;

		/// <summary>
		/// Turned into a layer mask for the four corner raycasts in SetUpNewCamera.
		/// </summary>
		[HideInInspector]
		public string[] ConversationCameraRaycastLayers = { "Floor", "Locomotion", "VizBlocker", "NavSelect" };

		// prevent from registering onDestroy when editor is shutting down
		// so that we don't end up with a ghost instance in the settings asset object
		private bool applicationQuitting = false;

		SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.Default; } }
		/// <summary>
		/// Called from Awake in play mode; StageCoordinator.Instance must already exist, as it is
		/// not checked here.
		/// </summary>
		void ISceneSetup.Register()
		{
			StageCoordinator.Instance.RegisterSceneSetupInterface(this);
		}

		/// <summary>
		/// Uses Unity's object truth test, so it does nothing once the coordinator is null or
		/// destroyed.
		/// </summary>
		void ISceneSetup.Unregister()
		{
			if (StageCoordinator.Instance)
			{
				StageCoordinator.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		/// <summary>
		/// This phase and the next two need no work; all setup runs in OnStart.
		/// </summary>
		void ISceneSetup.OnSceneBeacon()
		{
		}

		void ISceneSetup.OnAwake()
		{
		}

		void ISceneSetup.OnInitialise()
		{
		}

		/// <summary>
		/// Runs the setup steps in order: find the character, build the dolly bounds, publish the
		/// default backgrounds, then set the first pan. The immobile zone needs FollowCharacter, so
		/// the character lookup must come first.
		/// </summary>
		void ISceneSetup.OnStart(){
			Character leader = ActorList.Instance.Leader;
			// With no leader, FollowCharacter keeps its previous value, which is null on first
			// use.
			if (leader)
			{
				FollowCharacter = leader.GetComponentInChildren<CharacterMovement>();
			}

			Vector3 movementTempPosition = transform.position + DollyCameraLimitInOneDirection;
			Vector3 movementTempPositionTheOtherWay = transform.position + DollyCameraLimitInOtherDirection;
			// Example on x: camera at 10 with limits 5 and -3 gives a maximum of 15 and a minimum
			// of 7.
			MaximumDollyCameraLimit.x = movementTempPosition.x > movementTempPositionTheOtherWay.x ? movementTempPosition.x : movementTempPositionTheOtherWay.x;
			MaximumDollyCameraLimit.y = movementTempPosition.y > movementTempPositionTheOtherWay.y ? movementTempPosition.y : movementTempPositionTheOtherWay.y;
			MaximumDollyCameraLimit.z = movementTempPosition.z > movementTempPositionTheOtherWay.z ? movementTempPosition.z : movementTempPositionTheOtherWay.z;
			MinimumDollyCameraLimit.x = movementTempPosition.x > movementTempPositionTheOtherWay.x ? movementTempPositionTheOtherWay.x : movementTempPosition.x;
			MinimumDollyCameraLimit.y = movementTempPosition.y > movementTempPositionTheOtherWay.y ? movementTempPositionTheOtherWay.y : movementTempPosition.y;
			MinimumDollyCameraLimit.z = movementTempPosition.z > movementTempPositionTheOtherWay.z ? movementTempPositionTheOtherWay.z : movementTempPosition.z;

			Vector3 movementTempPosition2 = DollyCameraImmobileZoneInOneDirection;
			Vector3 movementTempPositionTheOtherWay2 = DollyCameraImmobileZoneInOtherDirection;
			// Without a character, the zone is just the two raw vectors.
			if(null != FollowCharacter){
				movementTempPosition2 += FollowCharacter.transform.position - transform.position;
				movementTempPositionTheOtherWay2 += FollowCharacter.transform.position - transform.position;
			}
			// Example on x: zone vectors 2 and -2 with the character 4 units to the right of the
			// camera give a maximum of 6 and a minimum of 2.
			MaximumDollyCameraImmobileZone.x = movementTempPosition2.x > movementTempPositionTheOtherWay2.x ? movementTempPosition2.x : movementTempPositionTheOtherWay2.x;
			MaximumDollyCameraImmobileZone.y = movementTempPosition2.y > movementTempPositionTheOtherWay2.y ? movementTempPosition2.y : movementTempPositionTheOtherWay2.y;
			MaximumDollyCameraImmobileZone.z = movementTempPosition2.z > movementTempPositionTheOtherWay2.z ? movementTempPosition2.z : movementTempPositionTheOtherWay2.z;
			MinimumDollyCameraImmobileZone.x = movementTempPosition2.x > movementTempPositionTheOtherWay2.x ? movementTempPositionTheOtherWay2.x : movementTempPosition2.x;
			MinimumDollyCameraImmobileZone.y = movementTempPosition2.y > movementTempPositionTheOtherWay2.y ? movementTempPositionTheOtherWay2.y : movementTempPosition2.y;
			MinimumDollyCameraImmobileZone.z = movementTempPosition2.z > movementTempPositionTheOtherWay2.z ? movementTempPositionTheOtherWay2.z : movementTempPosition2.z;

			OriginalCameraPosition = this.transform.position;

			// Default backgrounds; SetUpNewCamera may replace them, and SetBackdropToDefault puts
			// them back.
			Shader.SetGlobalTexture("_BackgroundImage", BackgroundImage);
			Shader.SetGlobalTexture("_BackgroundShadowImage", BackgroundShadowImage);

			if(PanCameraTracking==EPanCameraTracking.OffsetVanishingPoint && null!=FollowCharacter){
				Transform targetTransform = InitialCameraTargetForOffsetVanishingPointCamera;
				Vector3 viewportPos	= Vector3.zero;
				Vector3 playerViewportPos = GetCamera.WorldToViewportPoint(FollowCharacter.transform.position);
				// With no target the first pan centres on the player. Otherwise, if the player is
				// more than 0.5 - edge/2 viewport units from the target (0.4 when the edge is
				// 0.2), the pan aims at their midpoint.
				if(targetTransform==null){
					viewportPos	= playerViewportPos;
				}else{
					viewportPos = GetCamera.WorldToViewportPoint(targetTransform.position);
					if(Mathf.Abs(playerViewportPos.x - viewportPos.x) > 0.5f - CameraEdgeScrollPoint/2.0f){
						viewportPos = (viewportPos + playerViewportPos)/2;
					}
				}

				// Half the widened view's extra width in viewport units; a pan limit of 0 gives 0
				// here, so no initial pan is applied.
				float horizontalWidth = (GetNewHorizontalWidthFromPanLimit(GetCamera)-1.0f)/2.0f;
				// A target right of centre gives a negative value, which pans right, matching
				// Update. Assuming the widened width (1 + 2·limit/w, w being the near-plane width)
				// holds, this reduces to -(x - 0.5)·w; for example, w = 0.4 and x = 0.7 give
				// -0.08.
				CurrentOffsetVanishingPointValue = (horizontalWidth != 0.0f) ? -1.0f*(viewportPos.x-0.5f) * CameraPanLimit / horizontalWidth : 0.0f;
			}
		}

		/// <summary>
		/// After this, the coordinator stops calling this instance.
		/// </summary>
		void ISceneSetup.OnSceneSetupComplete()
		{
			((ISceneSetup)this).Unregister();
		}
		
		/// <summary>
		/// Registers only in play mode, but Initialise always runs, so the inspector tracking mode
		/// is stored as the default.
		/// </summary>
		void Awake() {
			if (Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
			Initialise();
		}

		void OnDestroy()
		{
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		/// <summary>
		/// Unity calls this before destroying objects on quit, so OnDestroy sees the flag.
		/// </summary>
		void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

		void Initialise(){
			defaultPanCameraTracking = PanCameraTracking;
		}

		/// <summary>
		/// Looks for a camera in this order: the Camera on this object, the CameraDirector's active
		/// camera, then Camera.main. The first one found is cached and not looked up again unless
		/// it is destroyed, so a later change of active camera is not picked up.
		/// </summary>
		public Camera GetCamera
		{
			get
			{
				if ( null == TrackingCamera )
				{
					TrackingCamera = GetComponent<Camera>();
				}
				if ( null == TrackingCamera )
				{
					CameraDirector cameraDirector = CameraDirector.director;
					if ( cameraDirector )
					{
						TrackingCamera = cameraDirector.activeCamera;
					}
				}
				if( null == TrackingCamera )
				{
					TrackingCamera = Camera.main;
				}
				return TrackingCamera;
			}
		}

		void Update (){
			// While an override is active, no dolly move, look-at or pan happens.
			if(VanishingPointIsBeingOverridden)
				return;

			// Leader fetched every frame, so a change of leader is followed right away.
			Character leader = ActorList.Instance.Leader;
			if (leader)
			{
				FollowCharacter = leader.GetComponentInChildren<CharacterMovement>();
			}

			// Moves the camera only as far as needed on each axis. Example: range 2 to 6, camera x
			// 0 and character x 8 give max(0, 2) = 2, then min(2, 6) = 2, so the offset becomes 6.
			if(PanCameraTracking==EPanCameraTracking.Dolly && null!=FollowCharacter){
				Vector3 dollyPosition = transform.position;
				dollyPosition.x = Mathf.Max(dollyPosition.x, FollowCharacter.transform.position.x - MaximumDollyCameraImmobileZone.x );
				dollyPosition.y = Mathf.Max(dollyPosition.y, FollowCharacter.transform.position.y - MaximumDollyCameraImmobileZone.y );
				dollyPosition.z = Mathf.Max(dollyPosition.z, FollowCharacter.transform.position.z - MaximumDollyCameraImmobileZone.z );
				dollyPosition.x = Mathf.Min(dollyPosition.x, FollowCharacter.transform.position.x - MinimumDollyCameraImmobileZone.x );
				dollyPosition.y = Mathf.Min(dollyPosition.y, FollowCharacter.transform.position.y - MinimumDollyCameraImmobileZone.y );
				dollyPosition.z = Mathf.Min(dollyPosition.z, FollowCharacter.transform.position.z - MinimumDollyCameraImmobileZone.z );
				
				// Box limits are applied after the zone, so they win when the two conflict.
				dollyPosition.x = Mathf.Clamp( dollyPosition.x, MinimumDollyCameraLimit.x, MaximumDollyCameraLimit.x );
				dollyPosition.y = Mathf.Clamp( dollyPosition.y, MinimumDollyCameraLimit.y, MaximumDollyCameraLimit.y );
				dollyPosition.z = Mathf.Clamp( dollyPosition.z, MinimumDollyCameraLimit.z, MaximumDollyCameraLimit.z );
				
				transform.position = dollyPosition;		
			}

			// Turns the camera only; its position is unchanged.
			if(PanCameraTracking==EPanCameraTracking.Normal && null!=FollowCharacter){
				transform.LookAt(FollowCharacter.transform);
			}
			
			// Checking for edges to pan.
			if(PanCameraTracking==EPanCameraTracking.OffsetVanishingPoint){
				// With no character the point counts as centred, so no edge pan happens, but the
				// clamp and projection still apply.
				Vector3 characterPosition = (FollowCharacter==null)?new Vector3(0.5f,0.5f):(GetCamera.WorldToViewportPoint(FollowCharacter.transform.position));
				// A character at the right edge lowers the value, which SetVanishingPoint turns
				// into a window shifted right.
				if(characterPosition.x > 1.0f-CameraEdgeScrollPoint){
					CurrentOffsetVanishingPointValue -= Time.deltaTime * CameraPanSpeed;
				}
				else if(characterPosition.x < CameraEdgeScrollPoint){
					CurrentOffsetVanishingPointValue += Time.deltaTime * CameraPanSpeed;
				}

				// Clamping this value.
				CurrentOffsetVanishingPointValue = Mathf.Clamp(CurrentOffsetVanishingPointValue, -CameraPanLimit, CameraPanLimit);

				// Setting up Post Process Stack shader effect.
				SetVanishingPoint(GetCamera, new Vector2(CurrentOffsetVanishingPointValue, 0f));
			}
		}

		/// <summary>
		/// Applies the value straight to the projection and stops Update's changes.
		/// CurrentOffsetVanishingPointValue is left as it was, and OnPreRender keeps using it for
		/// the image offset.
		/// </summary>
		public void OverrideVanishingPoint(float newVanishingPointValue)
		{
			VanishingPointIsBeingOverridden = true;
			SetVanishingPoint(GetCamera, new Vector2(newVanishingPointValue, 0f));
		}
		/// <summary>
		/// Update applies the stored pan again on its next run.
		/// </summary>
		public void ReleaseVanishingPointOverride(){
			VanishingPointIsBeingOverridden = false;
		}
       
		/// <summary>
		/// Rebuilds the projection from the current matrix. m00 = 2n/width, so the width is
		/// recovered even from an earlier off-centre matrix, and re-centring before the shift means
		/// repeated calls don't add up. Offsets are in near-plane units: x = 0.1 moves the window
		/// 0.1 to the left.
		/// </summary>
		void SetVanishingPoint(Camera cam, 
							 Vector2 perspectiveOffset)
		{
			Matrix4x4   m = cam.projectionMatrix;
			float       l = 2f * cam.nearClipPlane / m.m00;
			float       h = 2f * cam.nearClipPlane / m.m11;

			float       w2 = l / 2;
			float       h2 = h / 2;

			float left   = -w2;
			float right  =  w2;
			float bottom = -h2;
			float top    =  h2;

			left   -= perspectiveOffset.x;
			right  -= perspectiveOffset.x;
			bottom -= perspectiveOffset.y;
			top    -= perspectiveOffset.y;
        
			cam.projectionMatrix = PerspectiveOffCenter(left, right,
													  bottom, top,
													  cam.nearClipPlane,
													  cam.farClipPlane);
		}
		
		/// <summary>
		/// Standard off-centre perspective frustum matrix; with left = -right and bottom = -top, a
		/// and b are 0 and it matches a centred projection.
		/// </summary>
		Matrix4x4 PerspectiveOffCenter(float left, 
									 float right, 
									 float bottom, 
									 float top,
									 float near, 
									 float far)
		{
			float   x =  2.0f * near / (right - left);
			float   y =  2.0f * near / (top - bottom);
			float   a =  (right + left) / (right - left);
			float   b =  (top + bottom) / (top - bottom);
			float   c = -(far + near) / (far - near);
			float   d = -(2.0f * far * near) / (far - near);
			float   e = -1.0f;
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


		
		/// <summary>
		/// Unity calls this only for scripts on a GameObject that has a Camera.
		/// </summary>
		void OnPreRender()
		{
			if(ConversationCameraIsInControl)
				return;
			
			CalcStretchOffset();
		}

		/// <summary>
		/// Worked example with a widened width of 1.5: x stretch 0.667 and centred offset 0.167. A
		/// pan at +limit moves the offset to 0, and at -limit to 0.333, so the texture window
		/// slides across its spare width. For the y axis at a 16:9 aspect of 1.778, the stretch is
		/// 0.75 and the offset is 0.125.
		/// </summary>
		void CalcStretchOffset(){
			Vector2 _ImageStretch = new Vector2(1f, 1f);
			Vector2 _ImageOffset = new Vector2(0f, 0f);

			// The x axis is skipped at a zero limit, which also avoids dividing by CameraPanLimit
			// below.
			if(CameraPanLimit != 0.0f){
				_ImageStretch.x = 1.0f/GetNewHorizontalWidthFromPanLimit(GetCamera);
				_ImageOffset.x = (1.0f - _ImageStretch.x)/2.0f;
				_ImageOffset.x = _ImageOffset.x - CurrentOffsetVanishingPointValue * (_ImageOffset.x / CameraPanLimit);
			}

			_ImageStretch.y = (4.0f / 3.0f) / GetCamera.aspect;
			_ImageOffset.y = (1.0f - _ImageStretch.y)/2.0f;
			
			Shader.SetGlobalVector("_ImageStretch", _ImageStretch);
			Shader.SetGlobalVector("_ImageOffset", _ImageOffset);
		}

		/// <summary>
		/// Returns how much wider the view is with the pan limit than without it. If the matrix
		/// matches fieldOfView and aspect, the tangent ratio reduces to (w + 2·limit)/w, w being
		/// the near-plane width; for example, w = 0.4 and limit 0.1 give 1.5.
		/// </summary>
		public float GetNewHorizontalWidthFromPanLimit(Camera cam){

			// Calc horizontal extent of view frustum.
			Matrix4x4   m = cam.projectionMatrix;
			float       l = 2f * cam.nearClipPlane / m.m00;
			float       w2 = l / 2;
			float left   = -w2;
			float right  =  w2;

			float horizontalFOV = cam.fieldOfView;
			float calcHorizontalFOV = 2*(Mathf.Atan((2 * CameraPanLimit + right - left)/cam.aspect / (2 * cam.nearClipPlane)) * 180/Mathf.PI);
			float newHorizontalWidth = ((Mathf.Tan(calcHorizontalFOV*Mathf.PI/360)/Mathf.Tan(horizontalFOV*Mathf.PI/360)));
			return newHorizontalWidth;
		}

		/// <summary>
		/// Extra width beyond the normal view, 2·limit/w; 0.5 in the example above.
		/// </summary>
		public float GetScreenStitchPointForScreenshot(Camera cam){
			return GetNewHorizontalWidthFromPanLimit(cam)-1;
		}
		

		/// <summary>
		/// Clears the conversation flag so OnPreRender takes over again, restores the default
		/// textures only where they differ, and recomputes the stretch at once. FindObjectsOfType
		/// skips inactive objects, so only active SetupEnvironmentMaterial instances turn their
		/// background on.
		/// </summary>
		public void SetBackdropToDefault(){
			ConversationCameraIsInControl = false;

			if(Shader.GetGlobalTexture("_BackgroundImage")!=BackgroundImage){
				Shader.SetGlobalTexture("_BackgroundImage", BackgroundImage);
			}
			if(Shader.GetGlobalTexture("_BackgroundShadowImage")!=BackgroundShadowImage){
				Shader.SetGlobalTexture("_BackgroundShadowImage", BackgroundShadowImage);
			}

			CalcStretchOffset();

			// Show any objects necessary.
			SetupEnvironmentMaterial[] setupEnvironmentMaterialScripts = Object.FindObjectsOfType<SetupEnvironmentMaterial>();
			foreach(SetupEnvironmentMaterial setupEnvironmentMaterialScript in setupEnvironmentMaterialScripts){
				setupEnvironmentMaterialScript.TurnOnBackgroundImage();
			}
		}

		/// <summary>
		/// First re-enables whatever the previous camera's CameraSettings hid. Then it applies the
		/// new camera's textures, backdrop, zoom and tracking mode, falling back to the defaults.
		/// When the new camera is the main one it returns before writing the stretch globals.
		/// Otherwise it sets them from the manual zoom or from the corner raycasts.
		/// </summary>
		public void SetUpNewCamera(Camera mainCamera, Camera newCamera, Camera currentCamera){
			if(currentCamera){
				CameraSettings previousCameraCameraSettings = currentCamera.GetComponent<CameraSettings>();
				if(previousCameraCameraSettings){
					previousCameraCameraSettings.ToggleObjects(true);
				}
			}
			
			bool ApplyCameraBasedZoom = true;

			Vector2 _ImageStretch = new Vector2(1f, 1f);
			Vector2 _ImageOffset = new Vector2(0f, 0f);

			// Same x stretch and centring offset that CalcStretchOffset uses for the main camera.
			float horizontalShift = 1 / GetNewHorizontalWidthFromPanLimit(mainCamera);
			float horizontalOffset = (1 - horizontalShift) / 2;

			// Ratio of 4:3 to the new camera's aspect, used for the vertical stretch and offset.
			float horizontalShift2 = (4.0f / 3.0f) / newCamera.aspect;
			float horizontalOffset2 = (1 - horizontalShift2) / 2;

			if(newCamera){
				bool ChangeBackgroundImage = true;
				bool ChangeShadowImage = true;
				bool UseBackdrop = true;
				// Checking to see if this object has a CameraSettings...
				CameraSettings cameraCameraSettings = newCamera.GetComponent<CameraSettings>();

				// Reset first, so a camera without CameraSettings gets the default mode.
				PanCameraTracking = defaultPanCameraTracking;
				if(cameraCameraSettings){
					if(cameraCameraSettings.BackgroundImage){
						if(Shader.GetGlobalTexture("_BackgroundImage")!=cameraCameraSettings.BackgroundImage){
							Shader.SetGlobalTexture("_BackgroundImage", cameraCameraSettings.BackgroundImage);
						}
						// Cleared flags keep the default textures from replacing this camera's
						// override below.
						ChangeBackgroundImage = false;
					}
					if(cameraCameraSettings.BackgroundShadowImage){
						if(Shader.GetGlobalTexture("_BackgroundShadowImage")!=cameraCameraSettings.BackgroundShadowImage){
							Shader.SetGlobalTexture("_BackgroundShadowImage", cameraCameraSettings.BackgroundShadowImage);
						}
						ChangeShadowImage = false;
					}
					UseBackdrop = cameraCameraSettings.UseBackdrop;
					ApplyCameraBasedZoom = cameraCameraSettings.ApplyCameraBasedZoom;

					// The manual zoom reads the current global background, which may be this
					// camera's override, so that texture must be set. Example for a 1920x1080
					// image: 1.778 / 1.333 gives a zoom of 1.333; its inverse, 0.75, is raised to
					// 1 by the clamp (both values are kept at 1 or above). With ManualZoomFactor
					// 1, the x stretch is 0.75.
					if(!ApplyCameraBasedZoom){
						// Calc Zoom
						Texture backgroundShaderImage = Shader.GetGlobalTexture("_BackgroundImage");
						float imageRatio = ((float)backgroundShaderImage.width/(float)backgroundShaderImage.height);
						float cameraRatio = 4.0f/3.0f;
						float cameraBasedZoomX = imageRatio / cameraRatio;
						float cameraBasedZoomY = cameraBasedZoomX;
						float cameraBasedZoomOffsetY = 1 / cameraBasedZoomY;
						
						cameraBasedZoomY = Mathf.Clamp(cameraBasedZoomY, 1.0f, cameraBasedZoomY);
						cameraBasedZoomOffsetY = Mathf.Clamp(cameraBasedZoomOffsetY, 1.0f, cameraBasedZoomOffsetY);
						
						_ImageStretch.x = cameraCameraSettings.ManualZoomFactor / cameraBasedZoomY;
						_ImageStretch.y = (cameraCameraSettings.ManualZoomFactor / cameraBasedZoomOffsetY) * horizontalShift2;
						_ImageOffset =  cameraCameraSettings.ManualZoomXYOffset;
						
						// Shift the screen by the stretch.
						float zoomVerticalShift = 1 / cameraBasedZoomOffsetY;
						float zoomVerticalOffset = horizontalOffset2 * zoomVerticalShift;
						zoomVerticalOffset *= cameraCameraSettings.ManualZoomFactor;
						_ImageOffset.y += zoomVerticalOffset;
					}
					
					// Hide any objects necessary.
					cameraCameraSettings.ToggleObjects(false);


					PanCameraTracking = cameraCameraSettings.PanCameraTracking;
				}
				
				// Show any objects necessary.
				SetupEnvironmentMaterial[] setupEnvironmentMaterialScripts = Object.FindObjectsOfType<SetupEnvironmentMaterial>();
				// True when there is no CameraSettings, so the defaults are applied.
				if(UseBackdrop){
					if(ChangeBackgroundImage && Shader.GetGlobalTexture("_BackgroundImage")!=BackgroundImage){
						Shader.SetGlobalTexture("_BackgroundImage", BackgroundImage);
					}
					if(ChangeShadowImage && Shader.GetGlobalTexture("_BackgroundShadowImage")!=BackgroundShadowImage){
						Shader.SetGlobalTexture("_BackgroundShadowImage", BackgroundShadowImage);
					}
					foreach(SetupEnvironmentMaterial setupEnvironmentMaterialScript in setupEnvironmentMaterialScripts){
						setupEnvironmentMaterialScript.TurnOnBackgroundImage();
					}
				}else{
					foreach(SetupEnvironmentMaterial setupEnvironmentMaterialScript in setupEnvironmentMaterialScripts){
						setupEnvironmentMaterialScript.TurnOffBackgroundImage();
					}
				}
			}
			
			// When returning to the main camera, the globals are left for OnPreRender to
			// recompute.
			if(mainCamera==newCamera){
				ConversationCameraIsInControl = false;
				return;
			}else{
				ConversationCameraIsInControl = true;
			}

			// The manual path already set the values above. This path, also taken when there is no
			// CameraSettings, casts rays through the new camera's corners and projects the hit
			// points into the main camera's viewport; the box they span becomes the texture
			// window.
			if(ApplyCameraBasedZoom){
				// Fire four rays out to find the edges of the world.
				Ray rayDownLeft = newCamera.ViewportPointToRay(new Vector3(0,0,0));
				Ray rayUpLeft = newCamera.ViewportPointToRay(new Vector3(0,1,0));
				Ray rayDownRight = newCamera.ViewportPointToRay(new Vector3(1,0,0));
				Ray rayUpRight = newCamera.ViewportPointToRay(new Vector3(1,1,0));
        
				// Collect the hits.
				RaycastHit rayDownLeftHit;
				RaycastHit rayUpLeftHit;
				RaycastHit rayDownRightHit;
				RaycastHit rayUpRightHit;
				int layerMask = LayerMask.GetMask(ConversationCameraRaycastLayers);
				Physics.Raycast(rayDownLeft, out rayDownLeftHit, ConversationCameraRaycastLength, layerMask);
				Physics.Raycast(rayUpLeft, out rayUpLeftHit, ConversationCameraRaycastLength, layerMask);
				Physics.Raycast(rayDownRight, out rayDownRightHit, ConversationCameraRaycastLength, layerMask);
				Physics.Raycast(rayUpRight, out rayUpRightHit, ConversationCameraRaycastLength, layerMask);
				
        
				Vector3 rayDownLeftHitViewportPoint = mainCamera.WorldToViewportPoint(rayDownLeftHit.point);
				Vector3 rayUpLeftHitViewportPoint = mainCamera.WorldToViewportPoint(rayUpLeftHit.point);
				Vector3 rayDownRightHitViewportPoint = mainCamera.WorldToViewportPoint(rayDownRightHit.point);
				Vector3 rayUpRightHitViewportPoint = mainCamera.WorldToViewportPoint(rayUpRightHit.point);
				// Averages of the left-edge x, right-edge x, top-edge y and bottom-edge y.
				float horizontalCenter = (rayUpLeftHitViewportPoint.x+rayDownLeftHitViewportPoint.x)/2.0f;
				float horizontalCenter2 = (rayUpRightHitViewportPoint.x+rayDownRightHitViewportPoint.x)/2.0f;
				float verticalCenter = (rayUpLeftHitViewportPoint.y+rayUpRightHitViewportPoint.y)/2.0f;
				float verticalCenter2 = (rayDownLeftHitViewportPoint.y+rayDownRightHitViewportPoint.y)/2.0f;
				
				// Example: left edge 0.2 and right edge 0.8 with a shift of 0.667 give an x
				// stretch of 0.4.
				_ImageStretch = new Vector2((horizontalCenter2 - horizontalCenter) * horizontalShift, (verticalCenter - verticalCenter2) * horizontalShift2);

				// Example continued: 0.2 × 0.667 + 0.167 = 0.3 with no pan; the pan term matches
				// CalcStretchOffset.
				_ImageOffset = new Vector2(horizontalCenter * horizontalShift + horizontalOffset - ((CameraPanLimit>0)?(CurrentOffsetVanishingPointValue * horizontalOffset / CameraPanLimit):0.0f), verticalCenter2 * horizontalShift2 + horizontalOffset2);

				// Keeps the x window inside 0 to 1: first pulled back from the right, then floored
				// at 0, so a stretch above 1 ends with offset 0.
				if(_ImageStretch.x + _ImageOffset.x > 1) {
					_ImageOffset.x = 1 - _ImageStretch.x;
				}
				if(_ImageOffset.x < 0) {
					_ImageOffset.x = 0;
				}
			}
			
			Shader.SetGlobalVector("_ImageStretch", _ImageStretch);
			Shader.SetGlobalVector("_ImageOffset", _ImageOffset);
		}
	}
}
