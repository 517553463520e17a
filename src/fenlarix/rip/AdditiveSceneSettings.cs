/*
 * Holds a per-scene copy of Unity's global RenderSettings (ambient lighting, reflections, fog,
 * flares, halo strength, skybox and sun) and writes it back onto RenderSettings when the scene is
 * set up. Reset fills the serialized fields from whatever RenderSettings holds when the component
 * is added or reset in the editor, so the snapshot matches the scene it was authored in. During
 * play, Awake registers the component with the StageCoordinator singleton, and the coordinator's
 * OnInitialise callback triggers Apply. OnDestroy unregisters it unless the application is
 * quitting.
 */
using UnityEngine;
using Rendering = UnityEngine.Rendering;

namespace fenlarix.rip
{
    public sealed class AdditiveSceneSettings : MonoBehaviour, ISceneSetup
    {
        [SerializeField]
        Color ambientEquatorColor;
        [SerializeField]
        Color ambientGroundColor;
        [SerializeField]
        float ambientIntensity;
        [SerializeField]
        Color ambientLight;
        [SerializeField]
        Rendering.AmbientMode ambientMode;
        /// <summary>
        /// The ambient probe is kept as a whole SphericalHarmonicsL2 value, and Apply writes it
        /// back unchanged.
        /// </summary>
        [SerializeField]
        Rendering.SphericalHarmonicsL2 ambientProbe;
        [SerializeField]
        Color ambientSkyColor;
        [SerializeField]
        Cubemap customReflection;
        [SerializeField]
        Rendering.DefaultReflectionMode defaultReflectionMode;
        [SerializeField]
        int defaultReflectionResolution;
        [SerializeField]
        float flareFadeSpeed;
        [SerializeField]
        float flareStrength;
        [SerializeField]
        bool fog;
        [SerializeField]
        Color fogColor;
        [SerializeField]
        float fogDensity;
        [SerializeField]
        float fogEndDistance;
        [SerializeField]
        FogMode fogMode;
        [SerializeField]
        float fogStartDistance;
        [SerializeField]
        float haloStrength;
        //halo texture is read-only.
        [SerializeField]
        int reflectionBounces;
        [SerializeField]
        float reflectionIntensity;
        /// <summary>
        /// Apply assigns these asset and scene references exactly as they are held here, so a null
        /// skybox or sun is pushed onto RenderSettings as null.
        /// </summary>
        [SerializeField]
        Material skybox;
        [SerializeField]
        Light sun;

		/// <summary>
		/// OnApplicationQuit sets this flag so that OnDestroy can tell teardown at quit apart from
		/// an ordinary destroy.
		/// </summary>
		bool applicationQuitting;

		#region implementation of ISceneSetup

		SceneSetupPriority ISceneSetup.Priority
		{
			get { return SceneSetupPriority.Default; }
		}

		void ISceneSetup.Register()
		{
			// Apply is reached only through OnInitialise, so the stored settings take effect once
			// the coordinator calls back this registered interface.
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface (this);
		}

		void ISceneSetup.Unregister()
		{
			// Unregistering is skipped when the coordinator instance evaluates to false.
			if (Singleton<StageCoordinator>.Instance)
			{
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		void ISceneSetup.OnSceneBeacon()
		{

		}

		void ISceneSetup.OnAwake()
		{
		}

		void ISceneSetup.OnInitialise()
		{
			Apply();
		}

		void ISceneSetup.OnStart()
		{
		}

		void ISceneSetup.OnSceneSetupComplete()
		{
		}

		#endregion

		private void Awake()
		{
			// In edit mode the component stays unregistered, so editing the scene does not touch
			// the coordinator.
			if (Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}

	    private void OnDestroy()
	    {
			// At quit Unity calls OnApplicationQuit before destroying objects, so the flag is
			// already set and the coordinator is not contacted during shutdown.
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

	    private void OnApplicationQuit()
	    {
		    applicationQuitting = true;
	    }

        /// <summary>
        /// This is an editor callback. It copies each RenderSettings value this component manages
        /// into the matching field, in the same order that Apply later writes them back.
        /// </summary>
        private void Reset()
        {
            ambientEquatorColor = RenderSettings.ambientEquatorColor;
            ambientGroundColor = RenderSettings.ambientGroundColor;
            ambientIntensity = RenderSettings.ambientIntensity;
            ambientLight = RenderSettings.ambientLight;
            ambientMode = RenderSettings.ambientMode;
            ambientProbe = RenderSettings.ambientProbe;
            ambientSkyColor = RenderSettings.ambientSkyColor;
            customReflection = RenderSettings.customReflection;
            defaultReflectionMode = RenderSettings.defaultReflectionMode;
            defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
            flareFadeSpeed = RenderSettings.flareFadeSpeed;
            flareStrength = RenderSettings.flareStrength;
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogDensity = RenderSettings.fogDensity;
            fogEndDistance = RenderSettings.fogEndDistance;
            fogMode = RenderSettings.fogMode;
            fogStartDistance = RenderSettings.fogStartDistance;
            haloStrength = RenderSettings.haloStrength;
            //halo texture is read-only.
            reflectionBounces = RenderSettings.reflectionBounces;
            reflectionIntensity = RenderSettings.reflectionIntensity;
            skybox = RenderSettings.skybox;
            sun = RenderSettings.sun;
        }

        private void Apply()
        {
            // A disabled component, or one on an inactive GameObject, leaves the RenderSettings
            // currently in force untouched.
            if(!isActiveAndEnabled)
            {
                return;
            }

            RenderSettings.ambientEquatorColor = ambientEquatorColor;
            RenderSettings.ambientGroundColor = ambientGroundColor;
            RenderSettings.ambientIntensity = ambientIntensity;
            RenderSettings.ambientLight = ambientLight;
            RenderSettings.ambientMode = ambientMode;
            RenderSettings.ambientProbe = ambientProbe;
            RenderSettings.ambientSkyColor = ambientSkyColor;
            RenderSettings.customReflection = customReflection;
            RenderSettings.defaultReflectionMode = defaultReflectionMode;
            RenderSettings.defaultReflectionResolution = defaultReflectionResolution;
            RenderSettings.flareFadeSpeed = flareFadeSpeed;
            RenderSettings.flareStrength = flareStrength;
            RenderSettings.fog = fog;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.haloStrength = haloStrength;
            RenderSettings.reflectionBounces = reflectionBounces;
            RenderSettings.reflectionIntensity = reflectionIntensity;
            RenderSettings.skybox = skybox;
            RenderSettings.sun = sun;
        }
    }
}
