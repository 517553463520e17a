/*
 * Keeps a registry of actors that persists across scenes, keyed by EntitySO. For each entity it
 * holds the root GameObject, its Character if there is one, its stored ActorConfig (plus custom
 * settings), and whether it is playable. One playable entity is marked as leader. Entities enter
 * through AddEntity, which also reapplies any stored config to a newly found Character. Config and
 * controllable changes keep the playable set in step and can re-run leader selection. Whenever a
 * leader is chosen, OnNewLeader points every other Player-config character's movement at the
 * leader, then raises OnListUpdated and refreshes the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class ActorList : Singleton<ActorList>, ISceneSetup
    {
        /// <summary>
        /// Its Id keys the saved actor list data. It is resolved from Resources in AwakeSingleton,
        /// and again on demand in Save and Load if still null.
        /// </summary>
        private EntityID_SO actorListDataIdentifier              = null;
        /// <summary>
        /// While this is true, Save returns without writing. Load clears it before reading, so one
        /// request triggers one load.
        /// </summary>
        private bool        loadActorListFromSaveGameOnNextSceneLaunch = false;

        /// <summary>
        /// All runtime state lives in this object, so Load and Clear reset the whole registry by
        /// replacing it.
        /// </summary>
        private ActorListData data = new ActorListData();

        /// <summary>
        /// The number of names in ActorConfig, computed once when the class is initialised.
        /// </summary>
        public static int numActorConfigTypes = System.Enum.GetNames(typeof(ActorConfig)).Length;

        private struct ConfigPair
        {
            public ActorConfig               type;
            public CharacterConfigSettingsSO customData;
        }

        public delegate void ListUpdatedAction();

        public static new event ListUpdatedAction OnListUpdated;

        /// <summary>
        /// Write-only. It sets the flag on the singleton instance, and the next Load call checks
        /// it.
        /// </summary>
        public static bool LoadActorListFromSaveGameOnNextSceneLaunch 
        { 
            set => Instance.loadActorListFromSaveGameOnNextSceneLaunch = value;
        }

        /// <summary>
        /// Returns null when there is no leader or the leader has no registered Character. The
        /// setter stores only the Character's EntitySO, so it needs a non-null value.
        /// </summary>
        public Character Leader
        {
            get
            {
                EntitySO eso  = data.PlayableCharacters.Leader;
                Character cha = null;
                
                if (eso)
                {
                    data.Characters.TryGetValue(eso, out cha);
                }

                return cha;
            }
            private set => data.PlayableCharacters.Leader = value.Entity;
        }

        /// <summary>
        /// Sets Persist and loads the data identifier asset before any Save or Load needs it.
        /// </summary>
        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Persist = true;
            Instance.AttachActorListData();
        }

        private void AttachActorListData() => actorListDataIdentifier = Resources.Load<EntityID_SO>("EIDSO_ActorListData");

        // For ISceneSetup
        SceneSetupPriority ISceneSetup.Priority                     => SceneSetupPriority.ActorList;
        void               ISceneSetup.Register()                   => StageCoordinator.Instance.RegisterSceneSetupInterface(this);
        void               ISceneSetup.Unregister()                 
                                    {
                                        // Unregistering is skipped when no StageCoordinator
                                        // instance is available.
                                        if (StageCoordinator.Instance)
                                        {
                                            StageCoordinator.Instance.UnregisterSceneSetupInterface(this);
                                        }
                                    }
        void               ISceneSetup.OnSceneBeacon()              {}
        /// <summary>
        /// OnAwake is the only setup phase that does work here: it cleans the lists, settles the
        /// leader and broadcasts.
        /// </summary>
        void               ISceneSetup.OnAwake()                    
                                    {
                                        RebuildActorLists();
                                    }
        void               ISceneSetup.OnInitialise()               {}
        void               ISceneSetup.OnStart()                    {}
        void               ISceneSetup.OnSceneSetupComplete()       {}

        private void Awake()
        {
            if (Application.isPlaying)
            {
                ((ISceneSetup)this).Register();
            }
        }

        protected override void OnDestroy()
        {
            // Unity calls OnApplicationQuit before objects are destroyed at quit, so unregistering
            // is skipped then and outside play mode.
            if (!applicationQuitting && Application.isPlaying)
            {
                ((ISceneSetup)this).Unregister();
            }

            base.OnDestroy();
        }
        private bool applicationQuitting = false;

        private void OnApplicationQuit()
        {
            applicationQuitting = true;
        }

        private void BroadcastListUpdate()
        {
            OnListUpdated?.Invoke();
        }

        // When we hit save, clean out our lists and let people add whatever they want to it.
        public void CleanActorLists()
        {
            // Keys are gathered first because a Dictionary cannot be changed while it is being
            // enumerated.
            var invalids = new List<EntitySO>(data.Entities.Count);
            foreach (var kvp in data.Entities)
            {
                // An entry is invalid when its EntitySO or its root GameObject is null or
                // destroyed, which Unity's bool check reports as false. Such entities leave the
                // playable, character and entity collections, but their stored config status is
                // kept.
                if (!kvp.Key || !kvp.Value)
                {
                    invalids.Add(kvp.Key);
                }
            }

            foreach (var key in invalids)
            {
                data.PlayableCharacters.Remove(key);
                data.Characters.Remove(key);
                data.Entities.Remove(key);
            }
        }

        /// <summary>
        /// Leader selection runs on the cleaned lists. Listeners are notified afterwards even when
        /// no leader was found.
        /// </summary>
        public void RebuildActorLists()
        {
            CleanActorLists();
            EstablishLeader();
            BroadcastListUpdate();
        }

        public void AddEntities(List<EntitySO> newbies)
        {
            foreach (var newbie in newbies)
            {
                AddEntity(newbie);
            }
        }

        public void AddCharacter(Character character)
        {
            // The character's transform must be the entity root or sit under it, so only a
            // Character belonging to that registered entity is accepted.
            if (character && character.Entity && character.Entity.Root && character.transform.IsChildOf(character.Entity.Root.transform))
            {
                AddEntity(character.Entity);
            }
            else
            {
                Debug.LogErrorFormat("Trying to add character to ActorList that isn't registered Entity!", character ? character.name : null);
            }
        }

        public void AddEntity(EntitySO entity)
        {
            // Null entities, and entities whose root or instance is missing, are ignored without a
            // message.
            if (!entity)
            {
                return;
            }

            GameObject      root = entity.Root;
            if (!root)
            {
                return;
            }

            Entity instance = entity.Instance;
            if (!instance)
            {
                return;
            }

            GameObject goo  = root;
            Character  cha  = instance.GetComponent<Character>();

            if (goo)
            {
                data.Entities[entity] = goo;
            }

            // The Characters entry is replaced when a Character is found and removed otherwise, so
            // adding an entity again refreshes it.
            if (cha)
            {
                data.Characters[entity] = cha;
            }
            else
            {
                data.Characters.Remove(entity);
            }

            ActorConfig status;
            // A stored status that differs from the character's current config is reapplied
            // without leader selection. For example, a stored Dormant status is pushed onto a
            // character whose config reads Player. A Custom status uses the stored settings asset
            // when one exists and the plain enum path otherwise.
            if (cha && cha.CharacterConfig && data.ActorConfigStatus.TryGetValue(entity, out status) && status != cha.CharacterConfig.Config)
            {
                CharacterConfigSettingsSO ccsso;
                if (status == ActorConfig.Custom && data.ActorCustomConfig.TryGetValue(entity, out ccsso))
                {
                    UpdateActorCharacterConfig(entity, ccsso, CharacterConfig.Action.Set, false);
                }
                else
                {
                    UpdateActorCharacterConfig(entity, status, CharacterConfig.Action.Set, false);
                }
            }

            // The entity is playable only if it is controllable, has a CharacterConfig, and its
            // config is neither Pawn nor SupportingActor. Any other outcome removes it from the
            // playable set.
            if (cha && cha.controllable && cha.CharacterConfig && IsValidLeaderConfig(cha.CharacterConfig.Config))
            {
                data.PlayableCharacters.Add(entity);
            }
            else
            {
                data.PlayableCharacters.Remove(entity);
            }
        }

        /// <summary>
        /// Reads stored status only, so it can return true for entities that have no registered
        /// Character.
        /// </summary>
        public bool IsDormant(EntitySO entity)
        {
            ActorConfig ac;
            return data.ActorConfigStatus.TryGetValue(entity, out ac) && ActorConfig.Dormant == ac;
        }

        private bool IsCharacterInCharacterList(Character character)
        {
            return !character ? false : IsCharacterInCharacterList( character.Entity );
        }

        public bool IsCharacterInCharacterList(EntitySO entity)
        {
            // True only when a non-null Character is stored for the entity; a null entity gives
            // false.
            return null != GetCharacterOfType(entity);
        }

        public List<GameObject> GetActorList()
        {
            // Returns a new list, so callers can change it without touching the registry.
            return new List<GameObject>(data.Entities.Values);
        }

        public List<Character> GetCharacterList()
        {
            return new List<Character>(data.Characters.Values);
        }

        public Character GetCharacterOfType(EntitySO entity)
        {
            Character cha = null;

            if (entity)
            {
                data.Characters.TryGetValue(entity, out cha);
            }

            return cha;
        }

        public bool IsLeader(Character character)
        {
            return null != character && character.Entity == data.PlayableCharacters.Leader;
        }

        public bool IsLeader(EntitySO entity)
        {
            return null != entity && entity == data.PlayableCharacters.Leader;
        }

        public static bool IsValidLeaderConfig(ActorConfig config)
        {
            // Only Pawn and SupportingActor are excluded; every other value, including Dormant and
            // Custom, can lead.
            return ActorConfig.Pawn != config && ActorConfig.SupportingActor != config;
        }

        public void EstablishLeader()
        {
            // The playable set does the selection. Whenever it yields a leader, followers are
            // rewired and listeners are notified, even if that entity already led.
            EntitySO leaderSO = data.PlayableCharacters.EstablishLeader();
            if (leaderSO)
            {
                Character cha;
                data.Characters.TryGetValue(leaderSO, out cha);
                OnNewLeader(leaderSO, cha);
            }
        }

        // Returns the resulting leader, instead of a success indication.
        public Character SwitchCharacter()
        {
            // The playable set does the cycling. OnNewLeader runs even when no leader results;
            // leadMoveX is then null, so every Player character's movement leader is cleared.
            EntitySO leaderSO = data.PlayableCharacters.NextLeader();
            Character cha = null;

            if (leaderSO)
            {
                data.Characters.TryGetValue(leaderSO, out cha);
            }

            OnNewLeader(leaderSO, cha);
            return cha;
        }

        public bool SetLeader(Character newLeader)
        {
            if (!newLeader)
            {
                return false;
            }

            return SetLeader(newLeader.Entity);
        }

        public bool SetLeader(EntitySO leader)
        {
            // Choosing the current leader again returns true without notifying anyone.
            if (IsLeader(leader))
            {
                return true;
            }

            if (!leader)
            {
                return false;
            }

            // Update lead character
            Character cha;
            // Checks run in order, and any failure leaves the leader unchanged. The entity needs a
            // live Character, a config that is valid for leading when present, controllable set,
            // membership in the playable set, and a CharacterMovement.
            if (!data.Characters.TryGetValue(leader, out cha) || !cha)
            {
                return false;
            }
            CharacterConfig cc = cha.CharacterConfig;
            if (cc && !IsValidLeaderConfig(cc.Config))
            {
                return false;
            }
            
            if (!cha.controllable)
            {
                return false;
            }

            if (!data.PlayableCharacters.Contains(cha.Entity))
            {
                return false;
            }

            CharacterMovement cm = cha.CharacterMovement;
            if (!cm)
                return false;

            data.PlayableCharacters.Leader = leader;   // Do this first since we reference this via the OnListUpdate callback.
            OnNewLeader(leader, cha);
            return true;
        }

        private void OnNewLeader(EntitySO leader, Character leadCharacter)
        {
            // With no lead character, both values are null and followers are pointed at nothing.
            CharacterMovement cm        = leadCharacter?.CharacterMovement;
            Transform         leadMoveX = cm?.transform;

            // Update all player actors' leaders
            foreach (var kvp in data.Characters)
            {
                if (!kvp.Key)
                {
                    continue;
                }

                if (leader == kvp.Key)
                {
                    continue;
                }
                
                if (!kvp.Value)
                {
                    continue;
                }

                // Only characters whose config is Player follow the leader; others keep whatever
                // leader their movement already had.
                if (!kvp.Value.CharacterConfig || kvp.Value.CharacterConfig.Config != ActorConfig.Player)
                {
                    continue;
                }

                CharacterMovement moveX = kvp.Value.CharacterMovement;
                if (moveX)
                {
                    moveX.Leader = leadMoveX;
                }
            }

            if (cm)
            {
                // The leader itself follows no one.
                cm.Leader = null;
            }

            BroadcastListUpdate();

            HUD.Instance?.UpdateCharacter();
        }

        /// <summary>
        /// The status and settings asset are stored even when no Character exists or the update
        /// fails, so a later AddEntity can apply them. The return value reports only whether a live
        /// Character accepted the settings.
        /// </summary>
        public bool UpdateActorCharacterConfig(EntitySO entity, CharacterConfigSettingsSO customConfig, CharacterConfig.Action action = CharacterConfig.Action.Set, bool establishLeader = true)
        {
            bool success = false;
            if (null != entity)
            {
                Character cha;

                if (data.Characters.TryGetValue(entity, out cha) && null != cha)
                {
                    CharacterConfig cc = cha.CharacterConfig;
                    if (cc && cc.UpdateCustomConfiguration(customConfig))
                    {
                        // Passes Custom to the Character overload, which also updates playable
                        // membership and, if requested, the leader.
                        UpdateActorCharacterConfig(cha, ActorConfig.Custom, action, establishLeader);
                        success = true;
                    }
                }

                data.ActorConfigStatus[entity] = ActorConfig.Custom;
                data.ActorCustomConfig[entity] = customConfig;
            }
            return success;
        }

        /// <summary>
        /// Without a live Character only the status is recorded, for AddEntity to apply later.
        /// Returns whether a Character was found.
        /// </summary>
        public bool UpdateActorCharacterConfig(EntitySO entity, ActorConfig config, CharacterConfig.Action action = CharacterConfig.Action.Set, bool establishLeader = true)
        {
            Character cha = null;
            if (null != entity)
            {
                if (data.Characters.TryGetValue(entity, out cha) && null != cha)
                {
                    UpdateActorCharacterConfig(cha, config, action, establishLeader);
                }
                else
                {
                    data.ActorConfigStatus[entity] = config;
                }
            }
            return null != cha;
        }

        /// <summary>
        /// Pushes the config to the CharacterConfig, then keeps the playable set consistent: a
        /// controllable actor with a leader-capable config is added, and any other actor is removed
        /// and stops following. The status is stored even when the actor has no CharacterConfig,
        /// but leader selection then does not run.
        /// </summary>
        public void UpdateActorCharacterConfig(Character actor, ActorConfig config, CharacterConfig.Action action = CharacterConfig.Action.Set, bool establishLeader = true)
        {
            if (!actor)
            {
                return;
            }

            CharacterConfig cc = actor.CharacterConfig;
            if (cc)
            {
                cc.Set(config, action);

                if (actor.controllable && IsValidLeaderConfig(config))
                {
                    data.PlayableCharacters.Add(actor.Entity);
                }
                else
                {
                    data.PlayableCharacters.Remove(actor.Entity);
                    CharacterMovement cm = actor.CharacterMovement;
                    if (cm)
                    {
                        cm.Leader = null;
                    }
                }

                if (establishLeader)
                {
                    EstablishLeader();
                }
            }

            data.ActorConfigStatus[actor.Entity] = config;
        }

        public bool SetCharacterControllableStatus(EntitySO entity, bool controllable, bool establishLeader = true)
        {
            Character cha;
            // Returns false without changes when the entity or its Character is missing.
            if (!entity || !data.Characters.TryGetValue(entity, out cha) || !cha)
            {
                return false;
            }

            cha.controllable = controllable;

            // A character with no CharacterConfig is treated as not playable, as in AddEntity.
            if (controllable && cha.CharacterConfig && IsValidLeaderConfig(cha.CharacterConfig.Config))
            {
                data.PlayableCharacters.Add(entity);
            }
            else
            {
                data.PlayableCharacters.Remove(entity);

                if (data.Characters.TryGetValue(entity, out cha))
                {
                    CharacterMovement cm = cha.CharacterMovement;
                    if (cm)
                    {
                        cm.Leader = null;
                    }
                }
            }

            if (establishLeader)
            {
                EstablishLeader();
            }

            return true;
        }

        public void Save()
        {
            // Save is skipped while a save-game load is pending.
            if (loadActorListFromSaveGameOnNextSceneLaunch)
            {
                return;
            }
            
            if (actorListDataIdentifier == null)
            {
                AttachActorListData();
            }
            
            data.Save(actorListDataIdentifier.Id);
        }
        
        public void VerifyLoadData()
        {
            // Reads the saved data for the identifier and does not keep the result, so the current
            // list is left as it is.
            ActorListData.Load(actorListDataIdentifier.Id);
        }
        
        public void Load()
        {
            // After the flag is cleared, the data is replaced wholesale and rebuilt in order.
            // Entities are re-added and actors are spawned at their saved orientations. Then
            // controllable flags, custom configs and animator controllers are restored, and
            // finally the saved leader is set.
            if (!loadActorListFromSaveGameOnNextSceneLaunch)
            {
                return;
            }
            
            loadActorListFromSaveGameOnNextSceneLaunch = false;
            
            if (actorListDataIdentifier == null)
            {
                AttachActorListData();
            }
            
            data = ActorListData.Load(actorListDataIdentifier.Id);

            SaveableActorListData saving = data.lastLoadedSaveableData;

            foreach (var entityGuid in saving.entities)
            {
                EntitySO entity = EntityCatalogue.Instance.GetEntitySO(entityGuid);
                AddEntity(entity);
            }

            SpawnActiveCharacters();

            foreach (var pair in data.lastLoadedSaveableData.characterInit)
            {
                EntitySO entity = EntityCatalogue.Instance.GetEntitySO(pair.entitySO_GUID);
                // Passing false skips leader selection for each entity; the leader is settled
                // once, at the end.
                SetCharacterControllableStatus(entity, pair.characterInit.controllable, false);
            }

            foreach (var pair in data.lastLoadedSaveableData.actorCustomConfigGUID)
            {
                EntitySO entity = EntityCatalogue.Instance.GetEntitySO(pair.entitySO_GUID);
                
                Character character = GetCharacterOfType(entity);
                CharacterConfigSettingsSO characterConfigSettings = EntityCatalogue.Instance.GetCharacterConfigSettingsSO(pair.characterConfigSettingsSOGuid);

                if (character != null && characterConfigSettings != null)
                {
                    character.CharacterConfig.UpdateCustomConfiguration(characterConfigSettings);
                }
                else
                {
                    Debug.LogErrorFormat("should be restoring a custom character config, but it's gone wrong. eso = {0}, charac = {1}, ccsso = {2}.",
                        entity == null ? null : entity.name, 
                        character == null ? null : character.name, 
                            characterConfigSettings == null ? null : characterConfigSettings.name);
                }
            }
            
            foreach (var pair in data.lastLoadedSaveableData.runtimeAnimatorController)
            {
                EntitySO entity = EntityCatalogue.Instance.GetEntitySO(pair.entitySO_GUID);
                
                RuntimeAnimatorController runtimeAnim = EntityCatalogue.Instance.GetRuntimeAnimatorController(pair.RuntimeAnimatorGUID);

                if(entity !=null && runtimeAnim !=null)
                {
                    SetAnimator.SetRuntimeController(new AnimatorData { Entity = entity, Controller = runtimeAnim}, entity.Root);
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("ActorList LoadData: attempting to restore animatorController but it's gone wrong. eso = {0},rac = {1}.",
                        entity == null ? null : entity.name, 
                        runtimeAnim == null ? null : runtimeAnim.name);
                }
            }

            // SetLeader may refuse the saved leader. EstablishLeader then lets the playable set
            // settle the leader either way.
            if (!string.IsNullOrEmpty(saving?.leaderEntitySO_guid))
            {
                EntitySO entity = EntityCatalogue.Instance.GetEntitySO(saving.leaderEntitySO_guid);
                SetLeader(entity);
                EstablishLeader();
            }

            BroadcastListUpdate();
            HUD.Instance?.UpdateCharacter();
        }

        // After loading our list, we need to magic up EntityInits and wrap them in SpawnPoint via a MarkerSO
        void SpawnActiveCharacters()
        {
            // Only entities with a saved orientation get a spawn point. Each point gets a runtime
            // MarkerSO holding the saved position and Euler rotation. All points go to a
            // SpawnPoint on a new GameObject, which summons them at once.
            List<SpawnPointData> spawnPointData = new List<SpawnPointData>();
            foreach (var kvp in data.Entities)
            {
                Vector3 position;
                Quaternion rotation;
                if (data.GetOrientation(kvp.Key, out position, out rotation))
                {
                    MarkerData md = new MarkerData()
                    {
                        name = kvp.ToString(), 
                        pos = position, 
                        rot = rotation.eulerAngles,
                    };

                    MarkerSO marker = ScriptableObject.CreateInstance<MarkerSO>().Init(md);
                    var data = new SpawnPointData()
                    {
                        Entity = kvp.Key,
                        Marker = marker
                    };
                    
                    spawnPointData.Add(data);
                }
            }

            var spawnCollection = ScriptableObject.CreateInstance<SpawnPointCollectionSO>();
            spawnCollection.SpawnPointData = spawnPointData;

            var spawnerGameObj = new GameObject("ActorList_SaveGame_Spawner");
            SpawnPoint spawner = spawnerGameObj.AddComponent<SpawnPoint>();
            spawner.Collection = spawnCollection;
            spawner.SummonEntities();
        }

        public static void Clear()
        {
            // Empties all state without broadcasting and without touching the pending-load flag.
            Instance.data = new ActorListData();
        }
    }
}
