// Stand-in for the Spine runtime for Unity (Spine.Unity): a skeleton component and its data asset, no animation.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    /// <summary>Holds its skeleton data; nothing is animated or drawn.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        /// <summary>Adds a SkeletonAnimation using the given data to the object.</summary>
        public static SkeletonAnimation AddToGameObject(GameObject gameObject, SkeletonDataAsset skeletonDataAsset)
        {
            var animation = gameObject.AddComponent<SkeletonAnimation>();
            animation.skeletonDataAsset = skeletonDataAsset;
            return animation;
        }
    }
}
