/*
 * Replaces every material slot on every child MeshRenderer, inactive ones included, with a single
 * material. It runs in edit mode as well as play mode. Start and TurnOnBackgroundImage apply
 * MaterialToApply, and TurnOffBackgroundImage applies FallbackMaterial. MaterialsHaveBeenApplied
 * records which of the two was applied last.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class SetupEnvironmentMaterial : MonoBehaviour
    {
        public Material FallbackMaterial;
        public Material MaterialToApply;

        struct Cache
        {
            public List<MeshRenderer> renderers;
        };

		private Cache cache;
        private bool materialsHaveBeenApplied = false;

        private List<MeshRenderer> renderers
        {
            get
            {
                // The renderer list is gathered on first use and kept. Renderers added under this
                // object later are not included.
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

        void Start()
        {
            SwapMaterials(MaterialToApply);
            MaterialsHaveBeenApplied = true;
        }

		public void TurnOnBackgroundImage()
        {
            SwapMaterials(MaterialToApply);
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
                // sharedMaterials returns a copy of the array, so the edited array must be
                // assigned back. Assigning sharedMaterials changes the shared materials without
                // making per-renderer instances.
                Material[] curMaterials = curRenderer.sharedMaterials;

                for (int i = 0; i < curMaterials.Length; ++i)
                {
                    curMaterials[i] = newMaterial;
                }

                curRenderer.sharedMaterials = curMaterials;
            }
        }
    }
}
