/*
 * Creates the standard GameObjects for each scene template type through a Gamelogic factory keyed
 * by SceneTemplateType. The static constructor registers the three builders before the class is
 * first used, so Create can always dispatch them. Builders add objects to whichever scene is
 * active, and SceneTemplateSO sets that to the new scene first. The object helpers share one
 * pattern: create the object, then either parent it under a given object and copy its layer, or
 * prefix its name with the scene name. They then add components, and some pass the result to
 * MakePrefab with a folder derived from the scene name.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Gamelogic.Extensions;

namespace fenlarix.rip
{
    public static class SceneTemplateUtilities
    {
        /// <summary>
        /// This base folder is passed to MakePrefab along with the sub-path from
        /// DeterminePrefabSubPath.
        /// </summary>
        readonly static string assetPath = "Assets/Prefabs/Levels/";

        /// <summary>
        /// The runtime runs this before the first member access, so registration always comes
        /// before any Create call.
        /// </summary>
        static SceneTemplateUtilities()
        {
            RegisterSceneTemplateFactories();
        }
    
        static void RegisterSceneTemplateFactories()
        {
            Factory<bool, SceneTemplateCtorParams, SceneTemplateType>.Register(SceneTemplateType.Base, CreateBaseSceneObjects);
            Factory<bool, SceneTemplateCtorParams, SceneTemplateType>.Register(SceneTemplateType.AdditiveGameplay, CreateAdditiveSceneObjects);
            Factory<bool, SceneTemplateCtorParams, SceneTemplateType>.Register(SceneTemplateType.Timeline, CreateTimelineGameObject);
        }

        /// <summary>
        /// Returns whatever the builder registered for templateType returns; each builder
        /// registered here returns true.
        /// </summary>
        public static bool Create(SceneTemplateType templateType, SceneTemplateCtorParams args)
        {
            return Factory<bool, SceneTemplateCtorParams, SceneTemplateType>.Create(templateType, args);
        }

        /// <summary>
        /// Builds the base template objects in the active scene. Names built from args.sceneName
        /// take it as a prefix, so "ch1_forest" gives "ch1_forest_Spawn" and "ch1_forest_Markers".
        /// </summary>
        public static bool CreateBaseSceneObjects(SceneTemplateCtorParams args)
        {
            GameObject interactions = new GameObject("Interactions");
            interactions.AddComponent<InteractionManager>();

            GameObject spawn = new GameObject(args.sceneName + "_Spawn");
            spawn.AddComponent<SpawnPoint>();

            // With a null parent the helper names the object from the active scene, for example
            // "ch1_forest_Director".
            CreateCameraDirector(null, "Director");

            GameObject markers = new GameObject(args.sceneName + "_Markers");
            markers.AddComponent<MarkerManager>();

            GameObject lights = new GameObject(args.sceneName + "_Lights");
            GameObject probes = new GameObject("LightProbeGroup");
            probes.AddComponent<LightProbeGroup>();
            probes.transform.SetParent(lights.transform);
            probes.transform.ResetLocal();

            CreateSceneSettings(null, "SceneSettings");
            CreateShadowProjector(null, "ShadowProjector");

            // Props and Wwise are empty named roots with no components.
            new GameObject("Props");
            new GameObject("Wwise");
        
            return true;
        }
	
        /// <summary>
        /// The additive template has no spawn point, director, probes or settings; it gets a camera
        /// collection in their place.
        /// </summary>
        public static bool CreateAdditiveSceneObjects(SceneTemplateCtorParams args)
        {
            GameObject interactions = new GameObject("Interactions");
            interactions.AddComponent<InteractionManager>();

            CreateCameraCollection(null, "Cameras");

            GameObject markers = new GameObject(args.sceneName + "_Markers");
            markers.AddComponent<MarkerManager>();

            new GameObject(args.sceneName + "_Lights");
            new GameObject("Wwise");

            return true;
        }

        public static bool CreateTimelineGameObject(SceneTemplateCtorParams args)
        {
            GameObject timeLineObj = new GameObject(args.sceneName + "_Timeline");
            PlayableDirector director = timeLineObj.AddComponent<PlayableDirector>();

            // Any root tracks the new asset starts with are deleted, so the director is given an
            // empty timeline.
            TimelineAsset timeLineAsset = ScriptableObject.CreateInstance<TimelineAsset>();
            foreach(TrackAsset track in timeLineAsset.GetRootTracks())
            {
                timeLineAsset.DeleteTrack(track);
            }
            director.playableAsset = timeLineAsset;

            // Any Animator found on the timeline object is removed.
            Animator animator = director.GetComponent<Animator>();
            if (animator)
            {
                GameObject.Destroy(animator);
            }

            timeLineObj.AddComponent<TalvozaTimeLineSetupTools>();
            timeLineObj.AddComponent<InkTimelineStoryImporter>();

            GameObject interactions = new GameObject("Interactions");
            interactions.AddComponent<InteractionManager>();

            CreateCameraCollection(null, "Cameras");

            return true;
        }

        #region OBJECTS

        /// <summary>
        /// Creates a director with a child camera. When no parent is given, the name is prefixed
        /// with the active scene's name.
        /// </summary>
        public static GameObject CreateCameraDirector(GameObject parent, string goName)
        {
            GameObject obj = new GameObject(goName);
            if (parent)
            {
                obj.transform.SetParent(parent.transform);
                obj.transform.ResetLocal();
                obj.layer = parent.layer;
            }
            else
            {
                // For example, scene "ch2_market" and goName "Director" give
                // "ch2_market_Director".
                goName = string.Join("_", obj.scene.name, goName);
                obj.name = goName;
            }

            obj.AddComponent<CameraDirector>();
            obj.AddComponent<PanScreenshot>();

            // The child camera takes the director's layer through the parent branch of
            // CreateCamera.
            GameObject cam = CreateCamera(obj, "main_camera");
            cam.tag = "MainCamera";
            cam.AddComponent<FollowCamera>();

            // The prefab step runs only when the object's scene has a non-empty name, and that
            // name also picks the sub-folder.
            var path = obj.scene.name;
            if (!string.IsNullOrEmpty(path))
            {
                MakePrefab(DeterminePrefabSubPath(path), assetPath, ref obj);
            }

            return obj;
        }

        public static GameObject CreateCameraCollection(GameObject parent, string goName)
        {
            GameObject obj = new GameObject(goName);
            if (parent)
            {
                obj.transform.SetParent(parent.transform);
                obj.transform.ResetLocal();
                obj.layer = parent.layer;
            }
            else
            {
                goName = string.Join("_", obj.scene.name, goName);
                obj.name = goName;
            }

            obj.AddComponent<CameraCollection>();

            var path = obj.scene.name;
            if (!string.IsNullOrEmpty(path))
            {
                MakePrefab(DeterminePrefabSubPath(path), assetPath, ref obj);
            }

            return obj;
        }

        /// <summary>
        /// Unlike the other object helpers, this one makes no MakePrefab call.
        /// </summary>
        public static GameObject CreateCamera(GameObject parent, string goName)
        {
            GameObject obj = new GameObject(goName);
            if (parent)
            {
                obj.transform.SetParent(parent.transform);
                obj.transform.ResetLocal();
                obj.layer = parent.layer;
            }
            else
            {
                goName = string.Join("_", obj.scene.name, goName);
                obj.name = goName;
            }

            obj.AddComponent<CameraSettings>();
            obj.AddComponent<PostProcessingBehaviour>();

            return obj;
        }

        public static GameObject CreateSceneSettings(GameObject parent, string goName)
        {
            GameObject obj = new GameObject(goName);
            if (parent)
            {
                obj.transform.SetParent(parent.transform);
                obj.transform.ResetLocal();
                obj.layer = parent.layer;
            }
            else
            {
                goName = string.Join("_", obj.scene.name, goName);
                obj.name = goName;
            }

            obj.AddComponent<AdditiveSceneSettings>();

            var path = obj.scene.name;
            if (!string.IsNullOrEmpty(path))
            {
                MakePrefab(DeterminePrefabSubPath(path), assetPath, ref obj);
            }

            return obj;
        }

        public static GameObject CreateShadowProjector(GameObject parent, string goName)
        {
            GameObject obj = new GameObject(goName);
            if (parent)
            {
                obj.transform.SetParent(parent.transform);
                obj.transform.ResetLocal();
                obj.layer = parent.layer;
            }
            else
            {
                goName = string.Join("_", obj.scene.name, goName);
                obj.name = goName;
            }

            obj.AddComponent<Camera>();
            obj.AddComponent<DynamicShadowProjector.DrawMultipleTargetObjects>();

            // Settings are applied only if the object has a Projector after the components above
            // are added: the listed layers are ignored, and the projection is orthographic with
            // size 20.
            Projector projector = obj.GetComponent<Projector>();
            if (projector)
            {
                projector.ignoreLayers = LayerMask.GetMask(new string[] { "Default", "Dulac", "Fey", "Mary", "Cloth", "NPCCharacter", "NavSelect" });
                projector.orthographic = true;
                projector.orthographicSize = 20.0f;
            }

            var path = obj.scene.name;
            if (!string.IsNullOrEmpty(path))
            {
                MakePrefab(DeterminePrefabSubPath(path), assetPath, ref obj);
            }

            return obj;
        }

        public static UnityEngine.Object MakePrefab(string subPath, string assetPath, ref GameObject source)
        {
            UnityEngine.Object prefab = default;

            return prefab;
        }

        /// <summary>
        /// Turns a scene name into a prefab folder. The chapter part, or "Base/", comes first, then
        /// the first name segment. For example, "forest_ch3_night" splits into forest, ch3 and
        /// night; ch3 matches, giving "ch3/", and forest is then appended, giving "ch3/forest".
        /// "town" has no second segment, so it gives "Base/town".
        /// </summary>
        public static string DeterminePrefabSubPath(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                return string.Empty;
            }
            string prefabDir = sceneName;

            string[] split = sceneName.Split('_');

            // Matches "ch" in either case, one or more digits, and at most one trailing non-digit;
            // so "CH12" and "ch2a" match but "ch1ab" does not.
            Regex chX = new Regex("^[Cc][Hh][0-9]+\\D?$");

            if (split.Length > 1 && chX.IsMatch(split[1])) //starts with ch[X] then prepend directory
            {
                prefabDir = split[1] + "/";
            }
            else  
            {
                prefabDir = "Base/"; //has no characters then prepend base directory
            }

            // split[0] never contains an underscore, so this passes only for letters and digits;
            // for example, "my level_ch2" gives just "ch2/".
            Regex noLastName = new Regex("^[a-zA-Z0-9_]*$"); //if level doesn't have last name
            if (split.Length > 0 && noLastName.IsMatch(split[0]) && prefabDir != split[0])
            {
                prefabDir += split[0];
            }

            return prefabDir;
        }

        #endregion
    }
}
