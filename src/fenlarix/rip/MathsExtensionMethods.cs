/*
 * Static Unity extension helpers: one maps a world point into 2D coordinates relative to a plane,
 * one searches a transform hierarchy by name, and one picks a key at random in proportion to its
 * weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public static class MathsExtensionMethods
    {
        /// <summary>
        /// Only x and y are kept after rotating the normal onto forward. Adding the reference point
        /// back after rotation puts its own coordinates into the result.
        /// </summary>
        public static Vector2 CartesianOffsetFromReferencePoint(
            this Plane plane,
            Vector3 point,
            Vector3 referencePoint)
        {
            // calculate our vector away from the reference point
            Vector3 awayFromRefPoint = point - referencePoint;

            // rotate it to be in plane-space
            awayFromRefPoint = Quaternion.FromToRotation(plane.normal, Vector3.forward) * awayFromRefPoint;
            
            // translate it by the reference point
            awayFromRefPoint += referencePoint;

            // convert it to 2D space
            return new Vector2(awayFromRefPoint.x, awayFromRefPoint.y);
        }

        public static Transform FindRecursive(this Transform parent, string name)
        {
            // Direct children are tried before recursing, and the recursion is depth-first.
            var child = parent.Find(name);
            if (child != null)
            {
                return child;
            }

            foreach (Transform innerChild in parent)
            {
                child = FindRecursive(innerChild, name);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        public static int RandomByWeight(this IList<KeyValuePair<int, float>> choices)
        {
            var totalWeight = 0.0f;
            for (var i = 0; i < choices.Count; i++)
            {
                totalWeight += choices[i].Value;
            }

            // Example: weights 1 and 3 give total 4. A roll of 2.5 fails 2.5 < 1, drops to 1.5,
            // and passes 1.5 < 3, returning the second key.
            var roll = Random.Range(0f, totalWeight);
            for (var i = 0; i < choices.Count; i++)
            {
                if (roll < choices[i].Value)
                {
                    return choices[i].Key;
                }

                roll -= choices[i].Value;
            }

            // Reached on an empty list, or when the inclusive roll equals the total.
            return 0;
        }
    }
}
