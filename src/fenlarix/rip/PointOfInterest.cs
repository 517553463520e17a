/*
 * Finds GameObjects with a given tag, sorts them by whether they sit under a given object, and
 * picks the nearest object from a list by straight-line distance.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace fenlarix.rip
{
   internal sealed class PointOfInterest
    {
        public static void GetPointsOfInterest(string tag, GameObject objectOfInterest, out List<GameObject> myPOI, out List<GameObject> theirPOI, out List<GameObject> allPOI)
        {
            allPOI = new List<GameObject>(GameObject.FindGameObjectsWithTag(tag));

            myPOI = new List<GameObject>(allPOI.Count);
            theirPOI = new List<GameObject>(allPOI.Count);
            foreach(var poi in allPOI)
            {
                // IsChildOf also returns true for the object itself, so a tagged objectOfInterest
                // lands in myPOI.
                if(!poi.transform.IsChildOf(objectOfInterest.transform))
                {
                    theirPOI.Add(poi);
                }
                else
                {
                    myPOI.Add(poi);
                }
            }

        }

        public static GameObject GetClosestPointOfInterest(GameObject referencePoint, List<GameObject> potentialPOI)
        {
            float distance = float.MaxValue;
            GameObject closestPoI = null;
            foreach (var poi in potentialPOI)
            {
                // Squared distances keep the ordering without a square root; ties keep the earlier
                // entry, and an empty list returns null.
                var d = Mathf.Min((referencePoint.transform.position - poi.transform.position).sqrMagnitude, distance);
                if( d < distance)
                {
                    distance = d;
                    closestPoI = poi;
                }
            }

            return closestPoI;
        }
        
    }
}
