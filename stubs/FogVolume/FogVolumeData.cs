// Stand-in for Fog Volume 3's FogVolumeData (global namespace): the camera the fog is drawn for.
using UnityEngine;

public class FogVolumeData : MonoBehaviour
{
    [SerializeField] Camera gameCamera;

    public Camera GameCamera { get => gameCamera; set => gameCamera = value; }
}
