/*
 * A mesh effect that hands its graphic's mesh to the nearest EffectBase among its parents for
 * rewriting. It finds that parent again when the transform is reparented and when the component is
 * enabled or disabled, and marks the graphic's vertices dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Picker
{
  [RequireComponent(typeof(RectTransform))]
  public sealed class EffectComponent : BaseMeshEffect
  {
    private EffectBase m_EffectParent;

    public void SetParent(EffectBase parent)
    {
      m_EffectParent = parent;
    }

    protected override void OnTransformParentChanged()
    {
      base.OnTransformParentChanged();
      SetParent(GetComponentInParent<EffectBase>());
    }

    public override void ModifyMesh(VertexHelper vh)
    {
      // While inactive the mesh passes through unchanged.
      if(!this.IsActive())
        return;

      if(m_EffectParent != null)
        m_EffectParent.ModifyMesh(vh);
    }

    protected override void OnEnable()
    {
      base.OnEnable();
      SetDirty(true);
    }

    protected override void OnDisable()
    {
      SetDirty(true);
      base.OnDisable();
    }

    public void SetDirty(bool updateParent = true)
    {
      if(updateParent)
        SetParent(GetComponentInParent<EffectBase>());

      graphic.SetVerticesDirty();
    }
  }
}
