/*
 * Takes a high-resolution screenshot of the active camera when Shift+Z is pressed. A coroutine can
 * hide the backdrop, HUD and characters and turns off vignette effects. If the camera has no
 * CameraSettings, or uses the OffsetVanishingPoint tracking mode, it renders twice with the
 * vanishing point pushed to each pan limit and stitches both renders into one wider image. It then
 * restores every change, writes a PNG and a JSON .meta file, and keeps the path so both files can
 * be deleted on quit.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace fenlarix.rip
{
	[DisallowMultipleComponent]
	public sealed class PanScreenshot : MonoBehaviour
	{
		private int ScreenshotCount = 0;

		/// <summary>
		/// Scales both the render texture and the output, so 4 on a 1920x1080 camera renders at
		/// 7680x4320.
		/// </summary>
		[SerializeField]
		private int ScreenshotSizeMultiplier = 4;

		[SerializeField]
		private bool RemoveScreenshotsOnQuit = false;

		[SerializeField]
		private bool ShowBackdrop = false;

		[SerializeField]
		private bool ShowCharacters = false;

		[SerializeField]
		private bool ShowHUD = false;

		/// <summary>
		/// Looked up again on every access; it is null when there is no HUD singleton.
		/// </summary>
		private Canvas hudCanvas
		{
			get
			{
				Canvas result = null;

				HUD theHud = Singleton<HUD>.Instance;
				if (theHud)
				{
					result = theHud.GetComponent<Canvas>();
				}
				return result;
			}
		}

		private List<Renderer> characterChildrenRenderers = new List<Renderer>();
		private List<string> ScreenshotList = new List<string>();

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Z))
			{
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					StartCoroutine(TakeScreenshot());
					Debug.Log("PanScreenshot: Key 'Shift + Z' pressed. Screenshot taken.");
				}
			}
		}

		public static string GetScreenShotName(Camera camera, int width, int height, bool approved = false )
		{
			// The path is relative to the working directory, and File.WriteAllBytes does not
			// create folders, so ./screenshots (and Approved/ when approved is true) must already
			// exist.
			return string.Format("./screenshots/{0}{1}_{2}_{3}_{4}x{5}_{6}.png",
				approved ? "Approved/" : string.Empty,
				SceneManager.GetActiveScene().name,
				camera.name,
				camera.aspect,
				width,
				height,
				System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
		}

		private IEnumerator TakeScreenshot()
		{
			// Prefers the camera director's active camera and falls back to Camera.main; with no
			// camera, the coroutine ends before anything is changed.
			Camera currentCamera = null;
			CameraDirector cameraDirector = CameraDirector.director;
			if (null == cameraDirector)
			{			
				currentCamera = Camera.main;
			}
			else
			{
				currentCamera = cameraDirector.activeCamera;
			}

			if (null == currentCamera)
			{
				yield break;
			}

			FollowCamera followCamera = currentCamera.gameObject.GetComponentInChildren<FollowCamera>();
			if (null == followCamera && null != cameraDirector)
			{
				followCamera = cameraDirector.followCam;
			}

			// last resort option
			if (null == followCamera)
			{
				followCamera = FindObjectOfType<FollowCamera>();
			}

			FollowCamera cachedFollowCamera = null;

			if (null == followCamera)
			{
				// Only a FollowCamera added here is kept in cachedFollowCamera, so only that one
				// is destroyed at the end.
				cachedFollowCamera = currentCamera.gameObject.AddComponent<FollowCamera>();
				followCamera = cachedFollowCamera;
			}

			if (null == followCamera)
			{
				yield break;
			}

			CameraSettings cameraSettings = currentCamera.GetComponent<CameraSettings>();
			PostProcessingBehaviour pps = currentCamera.GetComponent<PostProcessingBehaviour>();
			bool ppsVignetteRestore = false;

			VignetteAndChromaticAberration vignette = currentCamera.GetComponent<VignetteAndChromaticAberration>();
			bool vignetteRestore = false;

			List<SetupEnvironmentMaterial> setupMaterials = new List<SetupEnvironmentMaterial>(FindObjectsOfType<SetupEnvironmentMaterial>());
			// Records which backdrops had their materials applied, so the restore step only turns
			// those back on.
			System.Collections.BitArray setupMaterialsActive = new System.Collections.BitArray(setupMaterials.Count);

			if (!ShowBackdrop)
			{
				for (int i = 0; i < setupMaterials.Count; ++i)
				{
					setupMaterialsActive[i] = setupMaterials[i].MaterialsHaveBeenApplied;
					setupMaterials[i].TurnOffBackgroundImage();
				}
			}

			if ( !ShowHUD && hudCanvas )
			{
				hudCanvas.enabled = false;
			}

			characterChildrenRenderers.Clear();

			if (Application.isPlaying)
			{
				List<Character> chars = Singleton<ActorList>.Instance.GetCharacterList();
				foreach (Character c in chars)
				{
					if (c)
					{
						characterChildrenRenderers.AddRange(c.GetComponentsInChildren<Renderer>(true));
					}
				}
			}
			else
			{
				Character[] chars = UnityEngine.Object.FindObjectsOfType<Character>();
				foreach (Character c in chars)
				{
					if (c)
					{
						characterChildrenRenderers.AddRange(c.GetComponentsInChildren<Renderer>(true));
					}
				}
			}
			
			// Filled in the same order as characterChildrenRenderers; the restore loop reads both
			// lists by the same index.
			List<bool> characterRenderersEnabled = new List<bool>();
			if (!ShowCharacters)
			{
				foreach (Renderer characterChildRenderer in characterChildrenRenderers)
				{
					characterRenderersEnabled.Add(characterChildRenderer.enabled);
					characterChildRenderer.enabled = false;
				}
			}

			if (pps && pps.profile)
			{
				ppsVignetteRestore = pps.profile.vignette.enabled;
				pps.profile.vignette.enabled = false;
			}

			if (vignette)
			{
				vignetteRestore = vignette.enabled;
				vignette.enabled = false;
			}

			if (!cameraSettings || cameraSettings.PanCameraTracking == EPanCameraTracking.OffsetVanishingPoint)
			{
				// The first render is taken with the vanishing point at the positive pan limit.
				followCamera.OverrideVanishingPoint(followCamera.CameraPanLimit);
				CameraUtilities.SetupNewCamera(currentCamera, currentCamera, currentCamera, setupMaterials);
			}

			// A fraction of the camera width. With pixelWidth 1000, stitch 0.5 and multiplier 4,
			// the width is 4*(int)(1000*1.5) = 6000.
			float screenshotStitchPoint = !cameraSettings || cameraSettings.PanCameraTracking == EPanCameraTracking.OffsetVanishingPoint ? followCamera.GetScreenStitchPointForScreenshot(currentCamera) : 0f;

			int screenshotWidth = ScreenshotSizeMultiplier * (int)(currentCamera.pixelWidth * (1.0f + screenshotStitchPoint));
			int screenshotHeight = ScreenshotSizeMultiplier * currentCamera.pixelHeight;

			Texture2D screenshotTexture = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
			// Sized for a single view, not for the stitched width.
			RenderTexture renderTexture = new RenderTexture(ScreenshotSizeMultiplier * currentCamera.pixelWidth, ScreenshotSizeMultiplier * currentCamera.pixelHeight, 24);
			renderTexture.antiAliasing = 8;

			// Waits for the end of the frame so the extra renders happen after this frame's normal
			// rendering.
			yield return new WaitForEndOfFrame();

			currentCamera.targetTexture = renderTexture;

			var oldRT = RenderTexture.active;
			RenderTexture.active = renderTexture;
			currentCamera.Render();
			// Copies from RenderTexture.active into the left edge of the output.
			screenshotTexture.ReadPixels(currentCamera.pixelRect, 0, 0);
			screenshotTexture.Apply();

			if (!cameraSettings || cameraSettings.PanCameraTracking == EPanCameraTracking.OffsetVanishingPoint)
			{
				followCamera.OverrideVanishingPoint(-followCamera.CameraPanLimit);
				CameraUtilities.SetupNewCamera(currentCamera, currentCamera, currentCamera, setupMaterials);
				yield return new WaitForEndOfFrame();

				currentCamera.targetTexture = renderTexture;
				RenderTexture.active = renderTexture;

				currentCamera.Render();
				// With targetTexture set, pixelWidth is the render texture's width, so the second
				// view starts at 4000*0.5 = 2000 and fills up to 6000, overlapping the first view.
				screenshotTexture.ReadPixels(currentCamera.pixelRect, (int)(currentCamera.pixelWidth * screenshotStitchPoint), 0);
				screenshotTexture.Apply();
			}

			if (!ShowHUD && hudCanvas)
			{
				hudCanvas.enabled = true;
			}

			if (pps && pps.profile && ppsVignetteRestore)
			{
				pps.profile.vignette.enabled = true;
			}

			if (vignette && vignetteRestore)
			{
				vignette.enabled = true;
			}

			if (!ShowCharacters)
			{
				for (int i = 0; i < characterChildrenRenderers.Count; ++i)
				{
					characterChildrenRenderers[i].enabled = characterRenderersEnabled[i];
				}
			}

			if (!ShowBackdrop)
			{
				for (int i = 0; i < setupMaterials.Count; ++i)
				{
					if (setupMaterialsActive[i] == true)
					{
						setupMaterials[i].TurnOnBackgroundImage();
					}
				}
			}

			if (!cameraSettings || cameraSettings.PanCameraTracking == EPanCameraTracking.OffsetVanishingPoint)
			{
				followCamera.ReleaseVanishingPointOverride();
			}

			// Resets the active target and the camera's target before the render texture is
			// destroyed.
			RenderTexture.active = oldRT;
			currentCamera.targetTexture = null;
			Destroy(renderTexture);

			string screenshotName = GetScreenShotName(currentCamera, screenshotWidth, screenshotHeight);

			ScreenshotList.Add(screenshotName);

			// The PNG is encoded before the texture is destroyed.
			var bytes = screenshotTexture.EncodeToPNG();
			Destroy(screenshotTexture);
			System.IO.File.WriteAllBytes(screenshotName, bytes);
			++ScreenshotCount;

			WriteScreenShotMeta(currentCamera, screenshotName);

			Debug.Log("Screenshot taken: " + screenshotName);

			if (cachedFollowCamera)
			{
				Destroy(cachedFollowCamera);
			}
		}

		/// <summary>
		/// Serializes the camera's CameraMetaSaveData with JsonUtility into a sibling file that has
		/// ".meta" added to the PNG name.
		/// </summary>
		void WriteScreenShotMeta(Camera camera, string screenshotName) {
			CameraMetaSaveData data = new CameraMetaSaveData(camera);
			string json = JsonUtility.ToJson(data);

			File.WriteAllText(screenshotName + ".meta", json);
		}

		void OnApplicationQuit()
		{
			// Only deletes paths recorded during this session, along with each path's .meta file.
			if (RemoveScreenshotsOnQuit)
			{
				foreach (string screenshot in ScreenshotList)
				{
					System.IO.File.Delete(screenshot);
					System.IO.File.Delete(screenshot + ".meta");
				}
			}
		}
	}
}
