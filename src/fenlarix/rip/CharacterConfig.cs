/*
 * Picks one of several ScriptableObject setting assets for a character, indexed by ActorConfig,
 * and applies it by adding, enabling, disabling and initialising components across the character's
 * hierarchy. Every change goes through SetConfiguration, which either applies at once through
 * ApplyConfiguration and ApplySettings or, while locked, only records the config to apply later.
 * LockConfiguration saves the current config and forces a new one. UnlockConfiguration restores
 * the most recently requested config, but only when called with the config that is currently
 * locked in. Awake stores the prefab's own animator controller in the fallback settings before
 * applying the serialized starting config.
 */
using UnityEngine;
using UnityEngine.AI;

namespace fenlarix.rip
{
  /// <summary>
  /// The CharacterConfig component is used to set the common attributes of a character by
  /// storing references to the CharacterConfigSettings ScriptableObjects. These States contain the default settings 
  /// for the available configurations e.g. Humanoid, Vehicle, Animal... You can choose the config settings to load 
  /// for the character when the game begins, and also change the settings during gameplay
  /// </summary>
  public sealed class CharacterConfig : MonoBehaviour
  {
    [UnityEngine.SerializeField] UnityEngine.LayerMask layer;
    [SerializeField] CharacterConfigSettings[] configs = new CharacterConfigSettings[ActorList.numActorConfigTypes];
    /// <summary>
    /// Indexed by (int)ActorConfig; an empty slot makes GetConfigSettings fall back to
    /// defaultSettings.
    /// </summary>
    [SerializeField] CharacterConfigSettingsSO[] configSOs = new CharacterConfigSettingsSO[ActorList.numActorConfigTypes];
    [SerializeField] bool locked = false;
    [SerializeField] MouthRiggerBlendsInitData mouthRiggerBlendsInitData = new MouthRiggerBlendsInitData();

    //RUNTIME DATA
    [SerializeField] ActorConfig currentConfig = ActorConfig.Player;
    /// <summary>
    /// Applied by UnlockConfiguration; every SetConfiguration call made while locked overwrites it,
    /// so the last request during a lock wins.
    /// </summary>
    [SerializeField] ActorConfig configToSetWhenUnlocked = ActorConfig.Player;

    /// <summary>
    /// Fallback used when a slot has no asset; Awake stores the prefab's animator controller here,
    /// and that controller is also the one chosen when use_characters_own_controller is set.
    /// </summary>
    CharacterConfigSettings defaultSettings = new CharacterConfigSettings();
    /// <summary>
    /// Empty when the applied controller is null, otherwise the catalogue's GUID for it; refreshed
    /// only when an Animator exists during ApplySettings.
    /// </summary>
    public string runtimeAnimatorControllerGUID = string.Empty;

    public enum Action : int
    {
      Set,
      Unlock,
      Lock,
    }

    public CharacterConfigSettings[] Configs
    {
      get
      {
        return configs;
      }
    }

    public CharacterConfigSettingsSO[] ConfigSOs
    {
      get
      {
        return configSOs;
      }
    }

    public bool IsLocked
    {
      get
      {
        return locked;
      }
    }

    public ActorConfig Config
    {
      set
      {
        // Routed through SetConfiguration, so assigning while locked only queues the value.
        SetConfiguration(value);
      }
      get
      {
        return currentConfig;
      }
    }

    /// <summary>
    /// For Unlock, inConfig is the config that must currently be locked in, not the config to
    /// switch to.
    /// </summary>
    public void Set(ActorConfig inConfig, Action action = Action.Set)
    {
      switch(action)
      {
        case Action.Set:
          SetConfiguration(inConfig);
          break;
        case Action.Lock:
          LockConfiguration(inConfig);
          break;
        case Action.Unlock:
          UnlockConfiguration(inConfig);
          break;
      }
    }

    void Awake()
    {

      // default settings are values currently on the prefab
      Animator anim = GetComponentInChildren<Animator>(true);
      if (anim) defaultSettings.animatorController = anim.runtimeAnimatorController;

      // Calls ApplyConfiguration directly, so no change is logged; if locked is serialized as
      // true, nothing is applied here.
      ApplyConfiguration(currentConfig);
    }

    /// <summary>
    /// Example: with Player current, locking to Custom stores Player, applies Custom, then sets
    /// locked; a second lock while locked is ignored and keeps the stored config.
    /// </summary>
    void LockConfiguration(ActorConfig newConfig)
    {
      if (!locked)
      {
        configToSetWhenUnlocked = currentConfig;
        SetConfiguration(newConfig);
        // locked is set after SetConfiguration, otherwise that call would only queue newConfig
        // instead of applying it.
        locked = true;
        Debug.Log("Config for character '" + name + "' has been locked to " + newConfig.ToString());
      }
    }

    void UnlockConfiguration(ActorConfig configToMatch)
    {
      // The match guard means an unlock for a different config, e.g. Unlock(Player) while locked
      // to Custom, leaves the lock in place.
      if (locked && configToMatch == currentConfig)
      {
        var configWhenLocked = currentConfig;
        // The flag must be cleared before SetConfiguration, which would otherwise just queue the
        // stored config again.
        locked = false;
        SetConfiguration(configToSetWhenUnlocked);

        Debug.Log("Config for character '" + name + "' has been unlocked. Config changed from " + configWhenLocked.ToString() + " to " + currentConfig.ToString());
      }
    }

    void SetConfiguration(ActorConfig newConfig)
    {
      var oldConfig = currentConfig;
      if (locked)
      {
        Debug.Log("Config for character '" + name + "' is currently locked to " + currentConfig.ToString() + ". When unlocked, config will be changed to " + newConfig.ToString());
        configToSetWhenUnlocked = newConfig;
      }
      else if (ApplyConfiguration(newConfig))
      {
        Debug.Log("Config for character '" + name + "' has been changed from " + oldConfig.ToString() + " to " + currentConfig.ToString());
      }
    }

    struct Cache
    {
      public Animator animator;
    }

    Cache cache;

    /// <summary>
    /// Lazily finds the first Animator in the hierarchy, inactive objects included, and caches it;
    /// GetOrAddComponent uses it to choose where new components go.
    /// </summary>
    public Animator animator
    {
      get
      {
        if (!cache.animator)
        {
          cache.animator = GetComponentInChildren<Animator>(true);
        }

        return cache.animator;
      }
    }

    /// <summary>
    /// Replaces the Custom slot even if it is occupied; for null it returns false and changes
    /// nothing. Nothing is reapplied, so the new asset takes effect on the next switch to Custom.
    /// </summary>
    public bool UpdateCustomConfiguration(CharacterConfigSettingsSO newCustomConfigSO)
    {
      if (newCustomConfigSO != null)
      {
        configSOs[(int)ActorConfig.Custom] = newCustomConfigSO;

        return true;
      }

      return false;
    }

    /// <summary>
    /// currentConfig changes only when ApplySettings succeeds, which fails only for null settings;
    /// while locked nothing is applied.
    /// </summary>
    bool ApplyConfiguration(ActorConfig newConfig)
    {
      if(locked)
      {
        return false;
      }

      var config = GetConfigSettings(newConfig);
      var result = ApplySettings(config);

      if(result)
      {
        currentConfig = newConfig;
      }

      return result;
    }

    CharacterConfigSettings GetConfigSettings(ActorConfig configIndex)
    {
      // The shared defaultSettings instance itself is returned, not a copy.
      var settings = defaultSettings;
      if (null != configSOs[(int)configIndex])
      {
        // load from the ScriptableObject instance
        settings = configSOs[(int)configIndex].Settings;
      }
      else
      {
        string[] names = System.Enum.GetNames(typeof(ActorConfig));
        Debug.LogErrorFormat("Character: '{0}'. No CharacterConfigSO supplied for type '{1}' - using default values.", name, names[(int)configIndex]);
      }

      return settings;
    }

    /// <summary>
    /// Fills a slot only when the index is inside the array and the slot is empty, so an assigned
    /// asset is never replaced here; nothing is reapplied.
    /// </summary>
    public void AssignSOtoEmptyConfigSlot(ActorConfig slot, CharacterConfigSettingsSO so)
    {
      int index = (int)slot;
      if(index < configSOs.Length && index >= 0 && configSOs[index] == null)
      {
        configSOs[index] = so;
      }
    }

    bool ApplySettings(CharacterConfigSettings settings)
    {
      if(settings == null)
      {
        return false;
      }

      // Settings with enabled false deactivate this GameObject; the lookups below pass true, so
      // they still find components on inactive objects.
      gameObject.SetActive(settings.enabled);

      Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
      foreach(var r in renderers)
      {
        r.enabled = settings.renderer_active;
      }

      var animator = UpdateComponent<Animator>(settings.animator_active);

      if (animator)
      {
        // use_characters_own_controller picks the controller captured from the prefab in Awake
        // instead of the asset's.
        RuntimeAnimatorController controller = settings.use_characters_own_controller ? defaultSettings.animatorController : settings.animatorController;
        animator.Init(new AnimatorInitData()
        {
          runtimeAnimatorController = controller
        });
        runtimeAnimatorControllerGUID = (null == controller) ? string.Empty : Singleton<EntityCatalogue>.Instance.GetRuntimeAnimatorControllerGUID(controller);
      }
      
      // For the game to behave properly, it needs a rigidboy on the object and if possible an animator
      // to control the skeleton (if available, could be vehicles without a skeleton for example), best to always
      // put them down on the animator, or nm agent, if that's where they are currently placed in the scene, when a
      // character is instantiated
      GameObject owner = animator ? animator.gameObject : gameObject;

      bool createBody = false;
      // If the hierarchy has no Rigidbody, none is added here; createBody is handed to
      // CharacterMovement below instead.
      var rigidbody = GetComponentInChildren<Rigidbody>(true);
      if (!rigidbody)
      {
        createBody = true;
      }
      else
      {
        rigidbody.Init(settings.rigidbodyInitData);
      }

      var capsule = GetComponentInChildren<CapsuleCollider>(true);
      // A CapsuleCollider is added on owner only when the collider should be active; an existing
      // one is disabled and still initialised when it should not be.
      if (settings.collider_active && !capsule)
      {
        capsule = owner.AddComponent<CapsuleCollider>();
      }
      if (capsule)
      {
        capsule.enabled = settings.collider_active;
        
        capsule.Init(settings.capsuleInitData);
      }

      // Character is always added if missing, initialised and enabled, whatever the settings say.
      UpdateComponent<Character, CharacterInitData>(true, settings.characterInitData);

      // The branches differ in order so that whichever of the two components is being switched off
      // is disabled before the other is enabled; with the agent active, the obstacle call always
      // receives false.
      if(settings.navMeshAgent_active)
      {
        // Carry on as we are, 
        var navMeshObstacle = UpdateComponent<NavMeshObstacle>(settings.navMeshObstacle_active && !settings.navMeshAgent_active);
        if(null != navMeshObstacle)
        {
          navMeshObstacle.Init(settings.navMeshObstacleInitData);
        }

        // always init
        var navMeshAgent = UpdateComponent<NavMeshAgent>(settings.navMeshAgent_active);
        if(null != navMeshAgent)
        {
          navMeshAgent.Init(settings.navMeshAgentInitData);
        }
      }
      else
      {
        var navMeshAgent = UpdateComponent<NavMeshAgent>(settings.navMeshAgent_active);
        if(null != navMeshAgent)
        {
          navMeshAgent.Init(settings.navMeshAgentInitData);
        }

        var navMeshObstacle = UpdateComponent<NavMeshObstacle>(settings.navMeshObstacle_active && !settings.navMeshAgent_active);
        if (null != navMeshObstacle)
        {
          navMeshObstacle.Init(settings.navMeshObstacleInitData);
        }
      }
      
      // Writes into the settings object itself, so the value stays on the asset's data or on
      // defaultSettings.
      settings.locomotionInitData.clothActive = settings.cloth_active;
      UpdateComponent<LocomotionSimpleAgent, LocomotionInitData>(settings.locomotionSimpleAgent_active, settings.locomotionInitData);

      var movement = UpdateComponent<CharacterMovement, CharacterMovementInitData>(settings.characterMovement_active, settings.characterMovementInitData);
      if (movement)
      {
        // Set only when a CharacterMovement exists after the update; CreateBody below adds the
        // Rigidbody on this GameObject.
        movement.CreateBody = createBody;
      }

      var mouth = GetComponentInChildren<MouthRiggerBlends>(true);
      // MouthRiggerBlends is added whatever the settings say and is initialised only when newly
      // added; an existing one keeps its state and only has its enabled flag set.
      if (!mouth)
      {
        mouth = owner.AddComponent<MouthRiggerBlends>();
        mouth.Init(mouthRiggerBlendsInitData);
      }

      if (mouth)
      {
        mouth.enabled = settings.mouthRiggerBlends_active;
      }

      UpdateComponent<FaceDriver>(settings.facedDriver_active);

      var AKGameObj = UpdateComponent<AkGameObj>(settings.akGameObj_active);
      if (AKGameObj)
      {
        AKGameObj.Init(settings.akInitData);
      }

      UpdateComponent<SoundEffects>(settings.soundEffects_active);

      UpdateComponent<ConversationFace>(settings.conversationFace_active);

      UpdateComponent<LipSync>(settings.lipSync_active);

      UpdateComponent<GUIAttachPoint, GUIAttachPointInitData>(settings.guiAttachPoint_active, settings.guiAttachPointInitData);

      UpdateComponent<PairedAnim>(settings.pairedAnim_active);

      return true;
    }

    /// <summary>
    /// Adds a Rigidbody on this GameObject, not on the animator's, if the hierarchy has none, then
    /// initialises the found or added Rigidbody with the current config's rigidbody data.
    /// </summary>
    public void CreateBody()
    {
      // For now, create this stuff always.
      var rigidbody = gameObject.GetComponentInChildren<Rigidbody>(true);

      if (!rigidbody)
      {
        rigidbody = gameObject.AddComponent<Rigidbody>();
      }

      CharacterConfigSettings settings = GetConfigSettings(currentConfig);

      if (null != rigidbody && settings != null)
      {
        rigidbody.Init(settings.rigidbodyInitData);
      }
    }

    // parented objects will be found under only if the depth is active, so should always create children first if they have parents!
    T GetOrAddComponent<T>(bool active) where T : Component
    {
      // Searches the whole hierarchy, inactive objects included; when active is false and nothing
      // is found it returns null, so callers skip Init.
      T component = GetComponentInChildren<T>(true);
      if (active && !component)
      {
        GameObject owner = animator ? animator.gameObject : gameObject;
        component = owner.AddComponent<T>();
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

    /// <summary>
    /// Init runs before enabled is set, and also runs when an existing component is being disabled,
    /// so a disabled component still carries the current data.
    /// </summary>
    T UpdateComponent<T, Data>(bool active, Data data) where T : Behaviour, IInitialisable<T, Data> where Data : class, IData<Data>
    {
      T comp = GetOrAddComponent<T>(active);

      if (comp)
      {
        comp.Init(data);
        comp.enabled = active;
      }

      return comp;
    }
  }
}
