namespace fenlarix.rip
{
    /// <summary>
    /// Ties a camera tag named in a conversation's script (cam:) to the camera it cuts to.
    /// </summary>
    [System.Serializable]
    public struct CameraMapping
    {
        public string cameraTag;
        public CameraSettingsSO cameraSO;
    }
}
