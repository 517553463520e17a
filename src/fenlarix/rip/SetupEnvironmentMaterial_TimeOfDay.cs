/*
 * Gives each child MeshRenderer the material mapped to the stage's current time of day. It takes
 * part in StageCoordinator's scene setup sequence: it registers in Awake during play, OnInitialise
 * detects a new mapped time of day and sets a flag, OnStart applies the material if the flag is
 * set, and OnSceneSetupComplete marks setup done. The inspector list of pairs is copied into a
 * dictionary in Awake for lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class SetupEnvironmentMaterial_TimeOfDay : MonoBehaviour, ISceneSetup
    {
        /// <summary>
        /// Inspector-editable list of pairs, because Unity does not serialize Dictionary.
        /// </summary>
        [SerializeField] private List<TimeOfDayMaterial> collection = new List<TimeOfDayMaterial>();
		private Dictionary<TimeOfDaySO, Material> data = new Dictionary<TimeOfDaySO, Material>();
		/// <summary>
		/// Forces the first mapped time of day through UpdateTimeOfDay, even before any time of day
		/// is known.
		/// </summary>
		private bool firstInitialisation = true;

		public Material FallbackMaterial;

        private struct Cache
        {
            public List<MeshRenderer> renderers;
        };

		private Cache cache;
        private TimeOfDaySO currentTimeOfDay;
        private TimeOfDaySO lastKnownTimeOfDay;
        private bool materialsHaveBeenApplied;
        /// <summary>
        /// Set by UpdateTimeOfDay and consumed by ApplyTimeOfDay, linking the initialise and start
        /// phases.
        /// </summary>
        private bool timeOfDayNeedsApplying;

        private List<MeshRenderer> renderers
        {
            get
            {
                if (cache.renderers == null)
                {
                    cache.renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>(true));
                }

                return cache.renderers;
            }
        }

        public bool MaterialsHaveBeenApplied
		{
            get => materialsHaveBeenApplied;
            private set => materialsHaveBeenApplied = value;
		}

        // ISceneSetupInterface

        private bool sceneSetupDone = false;

        SceneSetupPriority ISceneSetup.Priority
        {
            get => SceneSetupPriority.TimeOfDay;
        }

        void ISceneSetup.Register()
        {
            var stageCoordinator = Singleton<StageCoordinator>.Instance;

            // Without a coordinator, registration is skipped and the scene setup callbacks are
            // never driven.
            if (ReferenceEquals(stageCoordinator, null))
            {
                return;
            }

            stageCoordinator.RegisterSceneSetupInterface(this);
        }

        void ISceneSetup.Unregister()
        {
            var stageCoordinator = Singleton<StageCoordinator>.Instance;

            if (ReferenceEquals(stageCoordinator, null))
            {
                return;
            }

            stageCoordinator.UnregisterSceneSetupInterface(this);
        }

        void ISceneSetup.OnSceneBeacon()
        {
            // nothing after stage load but here if needed
        }

        void ISceneSetup.OnAwake()
        {
            // nothing after stage load but here if needed
        }

        void ISceneSetup.OnInitialise()
        {
            UpdateTimeOfDay();
        }

        void ISceneSetup.OnStart()
        {
            ApplyTimeOfDay();
        }

        void ISceneSetup.OnSceneSetupComplete()
        {
            sceneSetupDone = true;
        }

        // Unity Common

        private void Awake()
        {
            // Register scene setup interface if needed

			if (!sceneSetupDone && Application.isPlaying)
            {
				((ISceneSetup)this).Register();
			}

			// Populate member data structures for use at runtime

			data.Clear();

			// Pairs with a null key or value are dropped. Dictionary.Add throws if two pairs share
			// a key.
			foreach (TimeOfDayMaterial tod in collection)
            {
                if (null != tod.Key && null != tod.Value)
                {
                    data.Add(tod.Key, tod.Value);
                }
            }
        }

        private bool applicationQuitting = false;

		private void OnDestroy()
		{
			// Skips unregistering while the application quits, and outside play mode.
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		private void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

		private void UpdateTimeOfDay()
		{
            var stageCoordinator = Singleton<StageCoordinator>.Instance;

            // Without a coordinator, the previous currentTimeOfDay is kept.
            if (stageCoordinator)
            {
                currentTimeOfDay = stageCoordinator.TimeOfDay;
            }

            // Example: Day followed by Day returns here. Day followed by Night continues.
            if (null == currentTimeOfDay || ((lastKnownTimeOfDay == currentTimeOfDay) && !firstInitialisation))
            {
                return;
            }

            // An unmapped time of day leaves lastKnownTimeOfDay unchanged, so a later call checks
            // it again.
            if (!data.ContainsKey(currentTimeOfDay))
            {
                return;
            }
            
            timeOfDayNeedsApplying = true;
			firstInitialisation = false;
			lastKnownTimeOfDay = currentTimeOfDay;
		}

        private void ApplyTimeOfDay()
        {
            if (!timeOfDayNeedsApplying)
            {
                return;
            }

            // Cleared before the lookup, so a failed lookup is not retried on the next start.
            timeOfDayNeedsApplying = false;

            Material materialToUse;

            // A missing time of day or unmapped key leaves the current materials in place.
            if (!currentTimeOfDay || !data.TryGetValue(currentTimeOfDay, out materialToUse))
            {
                return;
            }

            TurnOnBackgroundImage(materialToUse);
        }

		public void TurnOnBackgroundImage(Material materialToApply)
        {
            SwapMaterials(materialToApply);
            MaterialsHaveBeenApplied = true;
		}

        public void TurnOffBackgroundImage()
        {
            SwapMaterials(FallbackMaterial);
            MaterialsHaveBeenApplied = false;
        }

        private void SwapMaterials(Material newMaterial)
        {
            foreach (MeshRenderer curRenderer in renderers)
            {
                // The copied array must be assigned back to take effect, replacing every slot on
                // the shared materials.
                Material[] curMaterials = curRenderer.sharedMaterials;

                for (int i = 0; i < curMaterials.Length; ++i)
                {
                    curMaterials[i] = newMaterial;
                }

                curRenderer.sharedMaterials = curMaterials;
            }
        }

        [Serializable]
		public struct TimeOfDayMaterial
        {
            public TimeOfDaySO Key;
            public Material Value;
		}
    }
}
