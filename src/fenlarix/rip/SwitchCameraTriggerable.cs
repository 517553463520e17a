/*
 * When triggered, makes the settings asset's camera the director's active camera. If the asset or
 * its instance yields no camera, it falls back to the serialised Camera field. Without a director
 * nothing happens.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class SwitchCameraTriggerable : MonoBehaviour, ITriggerable
    {
        [SerializeField] private CameraSettingsSO switchToCameraSO;
        [LabelOverride("DEPRECATED Switch To Camera")]
        [SerializeField] private Camera switchToCamera;
        [SerializeField] private bool setDefaultCamera;

        private void SwitchCamera()
        {
            CameraDirector director = CameraDirector.director;

            if (!director)
                return;

            Camera cam = switchToCameraSO?.Instance?.Camera;

            // The default camera takes the asset's camera only, never the fallback field.
            if (setDefaultCamera)
                director.defaultCamera = cam;

            director.SetActiveCamera(cam ? cam : switchToCamera);
        }

        bool ITriggerable.OnTrigger()
        {
            this.SwitchCamera();
            return true;
        }
    }
}
