/*
 * An Image that still draws but fails every raycast, so pointer input passes through it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Picker
{
  [AddComponentMenu("UI/Picker/DontTouchImage", 1030), DisallowMultipleComponent]
  public sealed class DontTouchImage : Image
  {
    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
      return false;
    }
  }
}
