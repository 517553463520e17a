/*
 * Serializable data that pairs a CameraSettingsSO with one scene GameObject, which it either
 * builds or adopts. Instantiate builds a "CM_" object under the given parent and places it at the
 * marker. It then adds CameraSettings and Camera components and links both ways: settings.Data
 * points back here, and settingsSO.Instance points here. FixupWithExistingInstance binds to an
 * existing CameraSettings instead. The Camera and FollowCamera getters find their components on
 * the root lazily.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Object = UnityEngine.Object;
namespace fenlarix.rip
{
    [Serializable]
    public sealed class CameraData : IData<CameraData>, IBlueprintable<CameraData, CameraSettings>
    {
        [SerializeField] private CameraSettingsSO settingsSO;
        [SerializeField] private MarkerSO marker;
        [SerializeField] private PostProcessingProfile postProcessingProfile;

        private GameObject cached;
        private CameraSettings settings;
        private FollowCamera followCamera;
        private Camera camera;

        public CameraSettingsSO Settings
        {
            get => settingsSO;
            set => settingsSO = value;
        }

        public MarkerSO Marker
        {
            get => marker;
            set => marker = value;
        }

        public Camera Camera
        {
            get
            {
                // Returns null until Instantiate or FixupWithExistingInstance has set the root. A
                // found component is kept, while a missing one is looked up again on each access.
                if (null == cached) { return null; }

                if(null == camera)
                {
                    camera = cached.GetComponent<Camera>();
                }

                return camera;
            }
        }

        public FollowCamera FollowCamera
        {
            get
            {
                if (null == cached) { return null; }

                if (null == followCamera)
                {
                    followCamera = cached.GetComponent<FollowCamera>();
                }

                return followCamera;
            }
        }

        public CameraSettings Instance => settings;

        public GameObject Root => cached;

        public GameObject Instantiate(Transform parent)
        {
            // Repeat calls return the same root and never build a second object.
            if (cached) { return cached; }
            // With no settings asset, the current root is returned unchanged, which is null if
            // none was set.
            if (!settingsSO) { return cached; }

            cached = new GameObject("CM_" + settingsSO.name);
            // HideFlags.DontSave keeps the generated object out of saved scenes.
            cached.HideFlagsRecursive(HideFlags.DontSave);
            cached.transform.SetParent(parent);

            if (null != marker)
            {
                cached.transform.position = marker.position;
                cached.transform.rotation = marker.rotation;
            }

            // The CameraSettings component and the asset both point back to this data, so either
            // side can find it.
            settings = cached.AddComponent<CameraSettings>();
            settings.Data = this;

            settingsSO.Instance = this;
            camera = cached.AddComponent<Camera>();

            return cached;
        }

        public void FixupWithExistingInstance(CameraSettings existing)
        {
            // Once bound, the root is never replaced. A different component is only logged, and
            // offering the same one again is silently ignored.
            if (cached && settings)
            {
                if (settings != existing)
                {
                    Debug.LogErrorFormat("Attempting to fixup CameraSettings:{0} that is already instanced {1}! fixup: {2}", settingsSO?.name, cached.name, existing.name);
                }

                return;
            }
            if (!existing)
            {
                Debug.LogErrorFormat("Trying to fixup with invalid CameraSettings:{0}!", settingsSO?.name);
                return;
            }

            // The camera and followCamera fields are not reset here; the lazy getters fill them
            // from the adopted root when they are still null.
            cached = existing.gameObject;
            settings = existing;

            if (settingsSO)
            {
                settingsSO.Instance = this;
            }
        }
    }
}
