namespace fenlarix.rip
{
    /// <summary>
    /// Which cameras a CameraSwitcher steps through.
    /// </summary>
    public enum CameraType
    {
        AllCamerasInScene,
        FollowCameraOnly
    }
}
