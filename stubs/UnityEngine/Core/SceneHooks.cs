// Stand-in for Unity's scene membership of GameObjects (Unity engine): hooks the SceneManager stand-in uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class SceneHooks
    {
        /// <summary>Scene handle of GameObjects that are assets (0) and of DontDestroyOnLoad ones (-1).</summary>
        internal const int NoSceneHandle = 0, DontDestroyOnLoadHandle = -1;
        /// <summary>Handle of the active scene: new root GameObjects go there. Set by the SceneManager stand-in.</summary>
        internal static Func<int> ActiveSceneHandle = () => 0;
        /// <summary>Live (not asset, not destroyed) GameObjects, in creation order.</summary>
        internal static IEnumerable<GameObject> AllGameObjects => GameObject.Live();
        /// <summary>Moves a GameObject and its children to a scene.</summary>
        internal static void MoveToScene(GameObject go, int handle) => go.SetSceneHandle(handle);
        /// <summary>Root GameObjects of a scene.</summary>
        internal static List<GameObject> RootsOf(int handle)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in GameObject.Live()) if (g.sceneHandle == handle && g.transform.parent is null) list.Add(g);
            return list;
        }
    }
}
