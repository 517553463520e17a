/*
 * Serializable movement values: a seperation distance and a default stopping distance.
 */
using UnityEngine;
using fenlarix.rip;

namespace fenlarix.rip
{
  [System.SerializableAttribute]
  public sealed class CharacterMovementInitData : IData<CharacterMovementInitData>
  {
    public float seperation = 1.5f;
    public float defaultStoppingDistance = 0.5f;
  }
}
