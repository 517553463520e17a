// Stand-in for Dynamic Shadow Projector's DrawMultipleTargetObjects (DynamicShadowProjector): the list of shadow casters.
using System.Collections.Generic;
using UnityEngine;

namespace DynamicShadowProjector
{
    /// <summary>Keeps the transforms whose shadows are drawn; nothing is rendered.</summary>
    [RequireComponent(typeof(Projector))]
    public class DrawMultipleTargetObjects : MonoBehaviour
    {
        [SerializeField] List<Transform> shadowTargets = new List<Transform>();

        public List<Transform> ShadowTargets { get => shadowTargets; set => shadowTargets = value; }

        /// <summary>Marks the draw commands for rebuilding; nothing is drawn here, so there is nothing to rebuild.</summary>
        public void SetCommandBufferDirty() { }
    }
}
