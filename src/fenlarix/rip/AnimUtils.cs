using UnityEngine;

namespace fenlarix.rip
{
    public static class AnimUtils
    {
        /// <summary>
        /// Tries the humanoid bone, then a recursive name search, then the animator's own
        /// transform. Null only when the animator is missing.
        /// </summary>
        public static Transform FindBone(Animator animator, HumanBodyBones boneIdx, string fallbackName)
        {
            Transform bone = null;
            // The bool cast uses Unity's object test, so a destroyed animator counts as missing.
            if (!(bool)animator)
                return bone;

            if (animator.isHuman) //if this is a humanoid rig
                bone = animator.GetBoneTransform(boneIdx);

            if (!(bool)bone && !string.IsNullOrEmpty(fallbackName)) //if there's no bone, try a fallback method to find it
                bone = animator.transform.FindRecursive(fallbackName);
            
            if (!(bool)bone) //if we still can't find it, default to root
                bone = animator.transform;

            return bone;
        }
    }
}
