/*
 * A ScriptableObject asset holding an editable list of InteractionSO references, exposed as Items
 * for the generic collection interface. The list starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "InteractionCollection", menuName = "Scriptable Objects/Interaction Collection", order = 1)]
    public sealed class InteractionCollectionSO : ScriptableObject, ICollectionSO<InteractionCollectionSO, InteractionSO>
    {
        public List<InteractionSO> Items
        {
            get { return data; }
            set { data = value; }
        }

        [SerializeField] private List<InteractionSO> data = new List<InteractionSO>();
    }
}
