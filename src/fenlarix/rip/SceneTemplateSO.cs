/*
 * Builds a new runtime scene from a template asset. It creates the scene and makes it active, runs
 * the factory builder registered for sceneType, instantiates each listed prefab at the origin,
 * then makes the previously active scene active again.
 */
using Gamelogic.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "SceneTemplate", menuName = "Scriptable Objects/Scene/Scene Template", order = 1)]
    public sealed class SceneTemplateSO : ScriptableObject
    {
        [SerializeField]
        private SceneTemplateType sceneType;

        [SerializeField]
        private List<GameObject> prefabs = new List<GameObject>();

        public void CreateScene(string sceneName, string scenePath)
        {
            //validate before creating
            if (!Validate())
            {
                return;
            }

            //create a scene to add this template to
            Scene priorScene = SceneManager.GetActiveScene();
            Scene scene = SceneManager.CreateScene(sceneName); // Create runtime scene instane
            // New GameObjects, and Instantiate calls without a parent, go into the active scene,
            // so this switch is what puts the builder's objects and the prefab instances into the
            // new scene.
            SceneManager.SetActiveScene(scene);

            SceneTemplateCtorParams args = new SceneTemplateCtorParams
            {
                scene = scene,
                templateType = sceneType,
                sceneName = sceneName,
                scenePath = scenePath
            };

            // The builder's bool result is ignored, so the prefabs are instantiated whatever it
            // returns.
            SceneTemplateUtilities.Create(sceneType, args);

            foreach (GameObject go in prefabs)
            {
                //Instantiate at zero
                UnityEngine.Object.Instantiate(go, Vector3.zero, Quaternion.identity);
            }

            //restore prior scene.
            SceneManager.SetActiveScene(priorScene);

        }

        private bool Validate()
        {
            bool result = true;


            return result;
        }
    }
}
