/*
 * Draws debug lines showing whether rays cast from the corners of each child camera's view hit
 * anything. For every camera under this object, it casts rays from four viewport corners using the
 * length and layers set on the child FollowCamera. It then draws a green line to each hit point or
 * a long red line where nothing was hit. ExecuteInEditMode lets Update, and so the drawing, run
 * while editing as well as in play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class TestConversationCameraCollision : MonoBehaviour
    {
        private void Update()
        {
            // True only inside the editor, in both play and edit mode.
            if(Application.isEditor)
            {
                var followCamera = this.GetComponentInChildren<FollowCamera>(true);

                float rayCastMaxDistance = followCamera.ConversationCameraRaycastLength;
                var cameras = new List<Camera>(this.GetComponentsInChildren<Camera>(true));
                foreach(var camera in cameras)
                {
                    // Viewport coordinates run from 0 to 1 on each axis, so these four points are
                    // the view's corners; ViewportPointToRay ignores z and starts each ray at the
                    // camera's near plane.
                    var centreRay = camera.ViewportPointToRay(new Vector3(0.0f, 0.0f, 0.0f));
                    var bottomLeftRay = camera.ViewportPointToRay(new Vector3(0.0f, 1.0f, 0.0f));
                    var bottomRightRay = camera.ViewportPointToRay(new Vector3(1.0f, 0.0f, 0.0f));
                    var topRightRay = camera.ViewportPointToRay(new Vector3(1.0f, 1.0f, 0.0f));

                    var centreHit = new RaycastHit();
                    var bottomLeftHit = new RaycastHit();
                    var bottomRightHit = new RaycastHit();
                    var topRightHit = new RaycastHit();

                    int mask = LayerMask.GetMask(followCamera.ConversationCameraRaycastLayers);
                    // The return values are not checked; a miss leaves the hit's collider null,
                    // which DrawCameraRayCast uses to tell hits from misses.
                    Physics.Raycast(centreRay, out centreHit, rayCastMaxDistance, mask);
                    Physics.Raycast(bottomLeftRay, out bottomLeftHit, rayCastMaxDistance, mask);
                    Physics.Raycast(bottomRightRay, out bottomRightHit, rayCastMaxDistance, mask);
                    Physics.Raycast(topRightRay, out topRightHit, rayCastMaxDistance, mask);

                    this.DrawCameraRayCast(centreRay, centreHit);
                    this.DrawCameraRayCast(bottomLeftRay, bottomLeftHit);
                    this.DrawCameraRayCast(bottomRightRay, bottomRightHit);
                    this.DrawCameraRayCast(topRightRay, topRightHit);
                }
            }
        }

        private void DrawCameraRayCast(Ray ray, RaycastHit hit)
        {
            if(hit.collider != null)
            {
                Debug.DrawLine(ray.origin, hit.point, new Color(0.0f, 1.0f, 0.0f));
            }
            else
            {
                // Misses are drawn 1000 units along the ray, regardless of the raycast length.
                Debug.DrawLine(ray.origin, ray.origin + ray.direction.normalized * 1000, new Color(1.0f, 0.0f, 0.0f));
            }
        }
    }
}
