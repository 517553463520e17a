/*
 * Raises a callback when the world-space extent of the main camera's view changes. Start records
 * the world points under the bottom-left and top-right screen corners. Every Update recomputes
 * them, and on any difference it stores the new pair as the baseline and invokes
 * onScreenResizeDetected.
 */
using UnityEngine;

namespace com.evralia.utils
{
    public sealed class DetectScreenResize : MonoBehaviour
    {
        public delegate void OnScreenResizeDetected();

        Vector3 initialVectorBottomLeft = new Vector3();
        Vector3 initialVectorTopRight = new Vector3();
        Vector3 updatedVectorBottomLeft = new Vector3();
        Vector3 UpdatedVectorTopRight = new Vector3();

        public OnScreenResizeDetected onScreenResizeDetected;

        public Vector3 updatedVectorTopRight { get => UpdatedVectorTopRight; set => UpdatedVectorTopRight = value; }

        void Start()
        {
            if (Camera.main == null)
                return;

            // Passing -z as the screen-point depth projects the corners onto the world z = 0 plane
            // when the camera is unparented, unrotated and at negative z. For example, z = -10
            // gives a depth of 10.
            float z = Camera.main.transform.localPosition.z;
            this.initialVectorBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, -z));
            this.initialVectorTopRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, -z));
        }

        void Update()
        {
            if (Camera.main == null)
                return;

            float z = Camera.main.transform.localPosition.z;
            this.updatedVectorBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, -z));
            this.updatedVectorTopRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, -z));

            if (this.initialVectorBottomLeft != this.updatedVectorBottomLeft || this.initialVectorTopRight != this.updatedVectorTopRight)
            {
                this.initialVectorBottomLeft = this.updatedVectorBottomLeft;
                this.initialVectorTopRight = updatedVectorTopRight;

                if (this.onScreenResizeDetected != null)
                {
                    this.onScreenResizeDetected();
                }

                Debug.Log("Screen Size has changed");
            }
        }
    }
}
