/*
 * Applies one CharacterConfigSettingsSimple asset once, in Awake, toggling renderers and adding,
 * enabling and initialising a fixed set of components. Unlike CharacterConfig it has no config
 * slots, locking or runtime switching. Any component it creates goes on this GameObject itself.
 */
using UnityEngine;
using UnityEngine.AI;
using fenlarix.rip;

namespace fenlarix.rip
{
  public class CharacterConfigSimple : MonoBehaviour
  {
    [SerializeField] CharacterConfigSettingsSimpleSO config;

    void Awake()
    {
      ApplyConfiguration();
    }

    void ApplyConfiguration()
    {
      ApplySettings(config.Settings);
    }
    
    void ApplySettings(CharacterConfigSettingsSimple settings)
    {
      if(settings == null)
      {
        return;
      }

      gameObject.SetActive(settings.enabled);

      Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
      foreach(var r in renderers)
      {
        r.enabled = settings.renderer_active;
      }

      var mCollider = GetComponentInChildren<MeshCollider>(true);
      // A MeshCollider is added only when the collider should be active; an existing one is
      // disabled but still initialised.
      if (settings.collider_active && !mCollider)
      {
        mCollider = gameObject.AddComponent<MeshCollider>();
      }
      if (mCollider)
      {
        mCollider.enabled = settings.collider_active;
        mCollider.Init(settings.colliderInitData);
      }
      
      // Here the obstacle follows its own flag alone, since no nav mesh agent is managed.
      var navMeshObstacle = UpdateComponent<NavMeshObstacle>(settings.navMeshObstacle_active);
      if(null != navMeshObstacle)
      {
        navMeshObstacle.Init(settings.navMeshObstacleInitData);
      }

      var AKGameObj = UpdateComponent<AkGameObj>(settings.akGameObj_active);
      if (AKGameObj)
      {
        AKGameObj.Init(settings.akInitData);
      }

      UpdateComponent<GUIAttachPoint, GUIAttachPointInitData>(settings.guiAttachPoint_active, settings.guiAttachPointInitData);

      UpdateComponent<ShadowDuper>(settings.shadowDuper_active);
    }

    // parented objects will be found under only if the depth is active, so should always create children first if they have parents!
    T GetOrAddComponent<T>(bool active) where T : Component
    {
      T component = GetComponentInChildren<T>(true);
      if (active && !component)
      {
        // New components always go on this GameObject; there is no animator-based owner as in
        // CharacterConfig.
        component = gameObject.AddComponent<T>();
      }
      return component;
    }

    T UpdateComponent<T>(bool active) where T : Behaviour
    {
      var comp = GetOrAddComponent<T>(active);

      if (comp)
      {
        comp.enabled = active;
      }

      return comp;
    }

    T UpdateComponent<T, Data>(bool active, Data data) where T : Behaviour, IInitialisable<T, Data> where Data : class, IData<Data>
    {
      T comp = GetOrAddComponent<T>(active);

      if (comp)
      {
        // Init comes before the enabled flag and also runs when an existing component is being
        // disabled.
        comp.Init(data);
        comp.enabled = active;
      }

      return comp;
    }
  }
}
