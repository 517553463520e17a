/*
 * Lets the player cycle cameras with the B key through a CameraDirector. Start collects either
 * every camera in the scene or only those on FollowCamera objects, and registers each with
 * CameraDirector.director, passing false. Update then moves to the next camera in the list and
 * points it at the current party leader. Without a director, no cameras are gathered and input is
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fenlarix.rip
{
    public sealed class CameraSwitcher : MonoBehaviour
    {
        [SerializeField] private CameraType cameraType;

        private int currentCamIndex = 0;
        private CameraDirector director;
        private List<Camera> cameraList = new List<Camera>();

        // Start is called before the first frame update
        void Start()
        {
            PrepCameras();
            // Resets the index after the cameras are registered, so the first B press activates
            // the camera at index 1.
            currentCamIndex = 0;
        }

        // Update is called once per frame
        void Update()
        {
            CheckInput();
        }

        void PrepCameras()
        {
            director = CameraDirector.director;

            if (!director) { return; }

            PopulateCameraList();

            // Initialise camera director with obtained cameras
            foreach (Camera c in cameraList)
            {
                director.AddCamera(c, false);
            }
        }

        void PopulateCameraList()
        {
            // Any other camera type leaves the list as it is, empty unless filled earlier.
            switch (cameraType)
            {
                case CameraType.AllCamerasInScene:

                    cameraList = new List<Camera>(FindObjectsOfType<Camera>());
                    break;
                case CameraType.FollowCameraOnly:

                    cameraList = new List<Camera>();

                    FollowCamera[] follows = FindObjectsOfType<FollowCamera>();
                    foreach (FollowCamera fc in follows)
                    {
                        // FollowCamera objects with no Camera on the same object are skipped.
                        Camera cam = fc.GetComponent<Camera>();

                        if (cam)
                        {
                            cameraList.Add(cam);
                        }
                    }
                    break;
            }
        }

        void CheckInput()
        {
            if (!director) { return; }

            // Needs at least two cameras for switching to change anything.
            if (Input.GetKeyDown(KeyCode.B) && cameraList.Count > 1)
            {
                Character player = ActorList.Instance.Leader;
                // With no leader, the camera is activated with a null follow target.
                GameObject followTarget = (null != player) ? player.gameObject : null;

                currentCamIndex++;

                // Wraps around. With three cameras, index 2 becomes 3 and resets to 0.
                if (currentCamIndex >= cameraList.Count)
                {
                    currentCamIndex = 0;
                }

                director.SetActiveCamera(cameraList[currentCamIndex], followTarget);
                
                Debug.Log("CameraSwitcher: Key 'B' pressed. Camera switched to '" + cameraList[currentCamIndex].name + "'");
            }
        }
    }
}
