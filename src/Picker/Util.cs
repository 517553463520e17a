/*
 * Small Unity helpers: Assign returns a copy of a vector with one axis replaced, and DestroyObject
 * removes an object in a way that suits both play mode and the editor.
 */
using UnityEngine;

namespace Picker
{
    public static class Util
    {
        public static Vector2 Assign(this Vector2 vec, float value, int axis)
        {
            vec[axis] = value;
            return vec;
        }

        public static Vector3 Assign(this Vector3 vec, float value, int axis)
        {
            vec[axis] = value;
            return vec;
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent)
        {
            return Object.Instantiate(prefab, parent);
        }

        /// <summary>
        /// Destroy is used only while the game is running; in the editor outside play mode,
        /// DestroyImmediate removes the object at once.
        /// </summary>
        public static void DestroyObject(Object obj)
        {
            if (Application.isPlaying)
            {
                Object.Destroy(obj);
            }
            else
            {
                Object.DestroyImmediate(obj);
            }
        }
    }
}
