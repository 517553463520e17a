/*
 * Gives a scene its night look. Apply replaces the lightmaps with one night lightmap loaded from
 * Resources under nightpath and gives every active ReflectionProbe a night cubemap chosen by its
 * index. It then gathers mesh and skinned renderers under the props container and under each actor
 * from ActorList. Each renderer's original sharedMaterials are recorded once, and then each of its
 * materials is tinted to NightColour with the material's own alpha kept. Remove puts the recorded
 * sharedMaterials back on the gathered renderers. cachedRenderers is cleared whenever the
 * component is enabled or disabled.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

namespace fenlarix.rip
{
    public sealed class NightScript : MonoBehaviour
    {
        [SerializeField]
        public Color NightColour;
        [SerializeField]
        public string daypath;
        [SerializeField]
        public string nightpath;
        [SerializeField, HideInInspector]
        private LightmapData[] lightmapData;
        [SerializeField, HideInInspector]
        private ReflectionProbe[] reflectionProbes;
        [SerializeField]
        public GameObject propsContainerGameObject;
        [SerializeField]
        private List<EntitySO> entities = new List<EntitySO>();

        /// <summary>
        /// Apply appends to this list without clearing it, so a second Apply within one enable
        /// period adds duplicate renderers.
        /// </summary>
        private List<Renderer> cachedRenderers = new List<Renderer>(128);
        private List<Material> cachedMaterials = new List<Material>(128);
        /// <summary>
        /// Holds the first sharedMaterials array seen for each renderer. Reading Renderer.materials
        /// swaps in per-renderer instances, so these entries are the only link back to the shared
        /// originals.
        /// </summary>
        private Dictionary<Renderer, Material[]> originalMaterials = new Dictionary<Renderer, Material[]>(128);

        void OnEnable()
        {
            cachedRenderers.Clear();
        }
        void OnDisable()
        {
            cachedRenderers.Clear();
        }

        void OnDestroy()
        {
            // Materials are Unity objects, so they stay alive after this component unless
            // destroyed here.
            foreach (var m in cachedMaterials) {
                Destroy(m);
            }
        }

        void Apply()
        {
            // This is a one-element array, so the Length guard in SetLightMap always passes here.
            // Assigning it replaces every scene lightmap with this single entry.
            lightmapData = new LightmapData[1];
            // Paths are joined by plain concatenation, so nightpath needs a trailing separator.
            // For example, "Night/" gives "Night/Lightmap-0_comp_light".
            SetLightMap(nightpath);

            // Load all reflection probes
            reflectionProbes = FindObjectsOfType(typeof(ReflectionProbe)) as ReflectionProbe[];
            // Probe i gets "ReflectionProbe-" followed by i, so the match depends on the order
            // FindObjectsOfType returns. A missing resource leaves customBakedTexture null.
            for(int i=0; i< reflectionProbes.Length; i++)
            {
                reflectionProbes[i].mode = UnityEngine.Rendering.ReflectionProbeMode.Custom;
                reflectionProbes[i].customBakedTexture = Resources.Load(nightpath + "ReflectionProbe-" + i, typeof(Cubemap)) as Cubemap;
            }

            // Load Props
            CollectRenderers(propsContainerGameObject, ref cachedRenderers);

            // Load Actors
            var actors = Singleton<ActorList>.Instance.GetActorList();
            foreach (var actor in actors)
            {
                CollectRenderers(actor, ref cachedRenderers);
            }


            // Originals are recorded before tinting. Renderers that already have an entry are
            // skipped, so a repeat Apply does not overwrite the originals with tinted instances.
            // Destroyed renderers are also skipped.
            foreach (var r in cachedRenderers) {
                if (r && !originalMaterials.ContainsKey(r)) {
                    originalMaterials[r] = r.sharedMaterials;
                }
            }
            TintAlbedo(cachedRenderers, NightColour);
        }

        void Remove()
        {
            ResetMaterials(cachedRenderers);
        }

        private void ResetMaterials(List<Renderer> renderers)
        {
            foreach (var r in renderers) {
                Material[] original;
                // Assigning sharedMaterials detaches the tinted instances from the renderer. It
                // does not destroy them.
                if (r && originalMaterials.TryGetValue(r, out original)) {
                    r.sharedMaterials = original;
                }
            }
        }

        /// <summary>
        /// Collects and tints one object tree in a single pass, appending to cachedRenderers but
        /// not to originalMaterials. A null parent is ignored.
        /// </summary>
        private void TintAlbedo(GameObject ParentObject, Color TintColour)
        {
            if (null == ParentObject) {
                return;
            }

            var meshRenderers = ParentObject
                .GetComponentsInChildren<MeshRenderer>();
            cachedRenderers
                .AddRange(meshRenderers);
            foreach (var mats in meshRenderers.Select(renderer => renderer.materials)) {
                foreach (Material m in mats) {
                    m.color = new Color(TintColour.r, TintColour.g, TintColour.b, m.color.a);
                }
            }

            var skinnedMeshRenderers = ParentObject
                .GetComponentsInChildren<SkinnedMeshRenderer>();
            cachedRenderers
                .AddRange(skinnedMeshRenderers);
            foreach (var mats in skinnedMeshRenderers.Select(renderer => renderer.materials)) {
                foreach (Material m in mats) {
                    m.color = new Color(TintColour.r, TintColour.g, TintColour.b, m.color.a);
                }
            }
        }
        // Generate collection of renderers from GameObject
        private static void CollectRenderers(GameObject ParentObject, ref List<Renderer> collection)
        {
            // A null or destroyed parent is skipped. GetComponentsInChildren includes the parent
            // itself and, by default, only active objects.
            if (!ParentObject) {
                return;
            }
            var meshRenderers = ParentObject
                .GetComponentsInChildren<MeshRenderer>();
            collection.AddRange(meshRenderers);

            var skinnedMeshRenderers = ParentObject
                .GetComponentsInChildren<SkinnedMeshRenderer>();
            collection.AddRange(skinnedMeshRenderers);
        }

        // Tint all materials from given renderers
        private static void TintAlbedo(List<Renderer> renderers, Color TintColour)
        {
            foreach (var r in renderers) {
                // Reading r.materials creates instances for this renderer on first access, so the
                // tint stays off the shared assets. For example, NightColour (0.2, 0.2, 0.4) on a
                // material with alpha 0.5 gives (0.2, 0.2, 0.4, 0.5).
                foreach (Material m in r.materials) {
                    m.color = new Color(TintColour.r, TintColour.g, TintColour.b, m.color.a);
                }
            }
        }


        private void SetLightMap(string LightmapPath)
        {
            // Both textures use the fixed index 0 names. Resources.Load returns null for a missing
            // file, and the null is assigned as is.
            if (lightmapData.Length > 0) {
                lightmapData[0] = new LightmapData();
                lightmapData[0].lightmapColor = Resources.Load(LightmapPath + "Lightmap-0_comp_light", typeof(Texture2D)) as Texture2D;
                lightmapData[0].lightmapDir = Resources.Load(LightmapPath + "Lightmap-0_comp_dir", typeof(Texture2D)) as Texture2D;
                LightmapSettings.lightmaps = lightmapData;
            }
        }
    }
}
