// Stand-in for the Picker UI asset's EffectBase: base of the mesh effects its EffectComponents forward to.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Picker
{
    public abstract class EffectBase : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
