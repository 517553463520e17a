/*
 * Wraps one CharacterConfigSettings in an asset that CharacterConfig indexes by ActorConfig;
 * Settings swaps the held object, while Init copies field values into the existing one and returns
 * this.
 */
using UnityEngine;
using UnityEngine.AI;
using fenlarix.rip;

namespace fenlarix.rip
{
  [CreateAssetMenu(fileName = "NewCharacterConfig", menuName = "Scriptable Objects/Character/Character Config", order = 5)]
  public sealed class CharacterConfigSettingsSO : ScriptableObject, IData<CharacterConfigSettingsSO>
  {
    [SerializeField]
    CharacterConfigSettings data = new CharacterConfigSettings();
    public CharacterConfigSettings Settings
    {
      get
      {
        return data;
      }
      set
      {
        data = value;
      }
    }

    public CharacterConfigSettingsSO Init(CharacterConfigSettings data)
    {
      this.data.Copy(data);

      return this;
    }
  }
}
