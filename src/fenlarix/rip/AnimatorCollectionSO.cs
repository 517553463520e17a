/*
 * An asset that can be created from the editor, holding a serialized list of AnimatorData entries
 * that the collection interface exposes as Items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "AnimatorCollection", menuName = "Scriptable Objects/Character/Animator Collection", order = 1)]
    public sealed class AnimatorCollectionSO : ScriptableObject, ICollectionSO<AnimatorCollectionSO, AnimatorData>
    {
        [SerializeField] List<AnimatorData> data = new List<AnimatorData>();

        public List<AnimatorData> Items
        {
            get => data;
            set => data = value;
        }
    }
}
