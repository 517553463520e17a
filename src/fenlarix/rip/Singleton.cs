using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Base of the game's single-instance components. Instance finds the component in the loaded
    /// scenes or creates it on a new GameObject the first time it is read; the instance is assigned
    /// before AwakeSingleton runs, so AwakeSingleton may read Instance.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;
        private bool awoken;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        // Created inactive so the instance is set before the component's own Awake.
                        var go = new GameObject(typeof(T).Name);
                        go.SetActive(false);
                        instance = go.AddComponent<T>();
                        go.SetActive(true);
                    }
                    ApplicationIsQuitting = false;
                    Application.quitting -= OnQuitting;
                    Application.quitting += OnQuitting;
                    if (!instance.awoken)
                    {
                        instance.awoken = true;
                        instance.AwakeSingleton();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// True keeps the instance alive across scene loads.
        /// </summary>
        public static bool Persist
        {
            set
            {
                if (value && Instance)
                {
                    DontDestroyOnLoad(Instance.gameObject);
                }
            }
        }

        /// <summary>
        /// True once the application has begun to quit; teardown that touches other objects is
        /// skipped then.
        /// </summary>
        protected static bool ApplicationIsQuitting { get; private set; }

        private static void OnQuitting()
        {
            ApplicationIsQuitting = true;
        }

        /// <summary>
        /// Called once, when the instance is first created.
        /// </summary>
        protected virtual void AwakeSingleton()
        {
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
