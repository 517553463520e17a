// Stand-in for UnityEngine.Playables' IPlayableAsset and PlayableAsset (Unity engine): an asset that makes playables.
namespace UnityEngine.Playables
{
    public interface IPlayableAsset
    {
        double duration { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    /// <summary>Base of clip and track assets. Duration is unbounded unless overridden.</summary>
    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => double.PositiveInfinity;
    }
}
