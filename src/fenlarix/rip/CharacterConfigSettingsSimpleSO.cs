/*
 * Defines the reduced settings set used by CharacterConfigSimple, with activation flags for
 * renderers, a mesh collider, a nav mesh obstacle, AkGameObj, GUIAttachPoint and ShadowDuper, plus
 * init data for some of them, and an asset that holds one such set. The asset's Init copies
 * another set into the held object through Copy, while the Settings setter replaces the reference.
 */
using UnityEngine;
using System;
using UnityEngine.AI;
using fenlarix.rip;

namespace fenlarix.rip
{
  [System.SerializableAttribute]
  public sealed class CharacterConfigSettingsSimple
  {
    public bool enabled = true;
    public bool renderer_active = true;
    /// <summary>
    /// ShadowDuper has no init data here; it is only enabled or disabled.
    /// </summary>
    public bool shadowDuper_active = true;
    public bool navMeshObstacle_active = true;
    public bool collider_active = true;
    public bool akGameObj_active = true;
    public bool guiAttachPoint_active = true;

    //Component settings
    public MeshColliderInitData colliderInitData = new MeshColliderInitData();
    public NavMeshObstacleInitData navMeshObstacleInitData = new NavMeshObstacleInitData();
    public AkGameObjInitData akInitData = new AkGameObjInitData();
    public GUIAttachPointInitData guiAttachPointInitData = new GUIAttachPointInitData();

    /// <summary>
    /// Copies each flag by value and assigns DeepClone results for the four init-data objects
    /// rather than the source's references.
    /// </summary>
    public void Copy(CharacterConfigSettingsSimple toCopy)
    {
      enabled = toCopy.enabled;
      renderer_active = toCopy.renderer_active;
      navMeshObstacle_active = toCopy.navMeshObstacle_active;
      collider_active = toCopy.collider_active;
      akGameObj_active = toCopy.akGameObj_active;
      guiAttachPoint_active = toCopy.guiAttachPoint_active;
      shadowDuper_active = toCopy.shadowDuper_active;
      
      colliderInitData = toCopy.colliderInitData.DeepClone();
      navMeshObstacleInitData = toCopy.navMeshObstacleInitData.DeepClone();
      akInitData = toCopy.akInitData.DeepClone();
      guiAttachPointInitData = toCopy.guiAttachPointInitData.DeepClone();
    }
  }

  [CreateAssetMenu(fileName = "NewCharacterConfigSimple", menuName = "Scriptable Objects/Character/Character Config Simple", order = 5)]
  public sealed class CharacterConfigSettingsSimpleSO : ScriptableObject, IData<CharacterConfigSettingsSimple>
  {
    [SerializeField]
    CharacterConfigSettingsSimple data = new CharacterConfigSettingsSimple();
    public CharacterConfigSettingsSimple Settings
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

    /// <summary>
    /// Returns this, so creating and initialising the asset can be chained.
    /// </summary>
    public CharacterConfigSettingsSimpleSO Init(CharacterConfigSettingsSimple data)
    {
      this.data.Copy(data);

      return this;
    }
  }
}
