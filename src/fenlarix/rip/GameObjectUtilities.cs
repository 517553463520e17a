/*
 * Transform and GameObject helpers that walk hierarchies recursively: a search by name, applying
 * hide flags to a whole subtree, get-or-add for components, and a lazy depth-first listing of
 * descendants.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
    public static class GameObjectUtilities {
        /// <summary>
        /// A match among the direct children always wins. Otherwise each child's subtree is
        /// searched fully, in order, before the next child's.
        /// </summary>
        public static Transform DeepFind(this Transform trans, string searchName) {
            var found = trans.Find(searchName);
            if (null != found) {
                return found;
            }
            foreach (Transform child in trans) {
                found = DeepFind(child, searchName);
                if (null != found) {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the hide flags of this GameObject and of every descendant.
        /// </summary>
        public static void HideFlagsRecursive(this GameObject go, HideFlags flags) {
            go.hideFlags = flags;
            foreach (Transform child in go.transform) {
                child.gameObject.HideFlagsRecursive(flags);
            }
        }

        /// <summary>
        /// Returns the GameObject's component of type T, adding one when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component {
            T comp = go.GetComponent<T>();
            // Uses Unity's bool conversion, so a destroyed component counts as missing.
            return comp ? comp : go.AddComponent<T>();
        }

        /// <summary>
        /// Pre-order: each child is yielded before its own descendants, and the parent itself is
        /// not included.
        /// </summary>
        public static IEnumerable<Transform> EnumerateTransforms(Transform parent) {
            foreach (Transform child in parent.transform) {
                yield return child;
                foreach (var grandChild in EnumerateTransforms(child)) {
                    yield return grandChild;
                }
            }
        }
    }
}
