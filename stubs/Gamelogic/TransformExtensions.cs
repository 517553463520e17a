// Stand-in for Gamelogic Extensions' Transform extension methods (Gamelogic.Extensions).
using UnityEngine;

namespace Gamelogic.Extensions
{
    public static class TransformExtensions
    {
        public static void SetScaleXYZ(this Transform transform, float x, float y, float z)
            => transform.localScale = new Vector3(x, y, z);

        /// <summary>Local position zero, local rotation identity, local scale one.</summary>
        public static void ResetLocal(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>Destroys every child at once (DestroyImmediate).</summary>
        public static void DestroyChildrenImmediate(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
