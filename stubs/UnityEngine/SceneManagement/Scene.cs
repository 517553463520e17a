// Stand-in for UnityEngine.SceneManagement's Scene (Unity engine): a handle onto a scene known to the SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle => m_Handle;
        public string name { get => SceneManager.Info(m_Handle)?.name; set => SceneManager.Rename(m_Handle, value); }
        public string path => SceneManager.Info(m_Handle)?.path ?? "";
        public int buildIndex => SceneManager.Info(m_Handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(m_Handle)?.isLoaded ?? false;
        /// <summary>
        /// Always false here, whereas in the Unity Editor this reports whether the scene has
        /// unsaved changes.
        /// </summary>
        public bool isDirty => false;
        public int rootCount => SceneHooks.RootsOf(m_Handle).Count;
        public bool IsValid() => SceneManager.Info(m_Handle) != null;

        public GameObject[] GetRootGameObjects() => SceneHooks.RootsOf(m_Handle).ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(SceneHooks.RootsOf(m_Handle));
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name ?? "(invalid scene)";
    }
}
