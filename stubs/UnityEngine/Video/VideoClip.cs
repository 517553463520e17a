// Stand-in for UnityEngine.Video's VideoClip (Unity engine): a placeholder clip whose data fields can be set (e.g. JSON "length").
namespace UnityEngine.Video
{
    /// <summary>Length in seconds (default 0: a player ends on its first frame), frame rate, tracks, size.</summary>
    public sealed class VideoClip : Object
    {
        public double length;
        public double frameRate = 30;
        public ushort audioTrackCount = 1;
        public uint width = 1920, height = 1080;
        public string originalPath = string.Empty;
        public ulong frameCount => (ulong)(length * frameRate);
    }
}
