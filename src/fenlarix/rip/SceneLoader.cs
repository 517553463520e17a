/*
 * Replaces the current scenes with one target, given as a SceneDataSO's scene name or an ELevel
 * build index, after a fixed three-second wait. Each public entry point logs a deprecation error,
 * shows LoadingCanvas and sets bLoading, which makes Update pulse LoadingText's alpha. The load
 * itself runs in a coroutine that polls the AsyncOperation once per frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using fenlarix.rip.ui;

namespace fenlarix.rip
{
    // ------------------------------------------------------------------------
    // SceneLoader
    // Loads ELevel constants or SceneDataSO ScriptableObjects as targets
    // This is a naive implementation and does not support positioning of loads
    // as the gameobject cannot have a position outer its parent scene
    // ------------------------------------------------------------------------
    [Obsolete("SceneLoader is deprecated, use SceneLoaderAdditive instead!")]
    public sealed class SceneLoader : MonoBehaviour
    {
        public GameObject LoadingCanvas = null;
        public Text LoadingFlavourText  = null;
        public Text LoadingText         = null;

        private bool bLoading;

        void Start()
        {
            Debug.LogErrorFormat("DEPRECATED: SceneLoader being used by {0}, use SceneLoaderAdditive instead!", this.name);

            // The canvas starts hidden and is only shown by the two load methods.
            if(LoadingCanvas) { LoadingCanvas.SetActive(false); }
        }

        public void InitiateLoadOfNextLevel(SceneDataSO scene)
        {
            Debug.LogErrorFormat("DEPRECATED: SceneLoader being used by {0}, use SceneLoaderAdditive instead!", this.name);

            // A null scene returns before the canvas is shown or any coroutine starts. The ELevel
            // overload has no such check, since an enum value cannot be null.
            if(null == scene) { return; }

            gameObject.transform.position = Vector3.zero;
            if(LoadingCanvas) { LoadingCanvas.SetActive(true); }

            bLoading = true;

            StartCoroutine(LoadNewScene(scene));
        }

        public void InitiateLoadOfNextLevel(ELevel nextScene)
        {
            Debug.LogErrorFormat("DEPRECATED: SceneLoader being used by {0}, use SceneLoaderAdditive instead!", this.name);

            gameObject.transform.position = Vector3.zero;
            if(LoadingCanvas) { LoadingCanvas.SetActive(true); }

            bLoading = true;

            StartCoroutine(LoadNewScene(nextScene));
        }

        void Update()
        {
            if(bLoading)
            {
                // This uses the same 0-to-1-and-back alpha cycle as LoadingScreenBehaviour, but
                // only after a load has been requested.
                LoadingText.color = new Color(
                    LoadingText.color.r,
                    LoadingText.color.g,
                    LoadingText.color.b,
                    Mathf.PingPong(Time.time, 1.0f));
            }
        }

        IEnumerator LoadNewScene(SceneDataSO scene)
        {
            // WaitForSeconds uses scaled time, so a timeScale of 0 stalls the load here.
            yield return new WaitForSeconds(3);

            // With no mode argument, LoadSceneAsync uses LoadSceneMode.Single and unloads every
            // currently open scene.
            AsyncOperation async = SceneManager
                .LoadSceneAsync(scene.SceneName);
            while (!async.isDone) {
                yield return null;
            }
            yield break;
        }

        IEnumerator LoadNewScene(ELevel nextScene)
        {
            yield return new WaitForSeconds(3);

            // The enum's integer value is the Build Settings index. For example, a value of 2
            // loads the third scene in the build list.
            AsyncOperation async = SceneManager
                .LoadSceneAsync((int)nextScene);
            while (!async.isDone) {
                yield return null;
            }
            yield break;
        }
    }
}
