/*
 * Converts level actor state between a runtime form keyed by EntitySO objects and a
 * JSON-serializable form keyed by GUID strings, and stores it through the SaveDataManager under an
 * EntityID's Guid. Save first rebuilds the cached position and rotation dictionaries from live
 * transforms. ActorListToSaveable then flattens each dictionary into a list of GUID/value structs,
 * and JsonUtility writes the result. Load reads the JSON back, and SaveableToActorList rebuilds
 * the config, custom config, position and rotation dictionaries by resolving each GUID through the
 * EntityCatalogue singleton. The rebuilt instance keeps the saveable it came from in
 * lastLoadedSaveableData, and its PlayableCharacters is left for the level to fill.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using fenlarix.rip.savedata;



namespace fenlarix.rip
{
    /// <summary>
    /// Serializable data associated with a level
    /// </summary>
    [System.Serializable]
    public sealed class SaveableActorListData
    {
        // Have to store a GUID as string, since composite Guid instances aren't serializable
        [SerializeField]
        public string guidAsString;

        /// <summary>
        /// One entry per key of ActorListData.Entities, holding that EntitySO's Id.GuidAsString;
        /// the GameObject values are not kept.
        /// </summary>
        [SerializeField]
        public List<string> entities = new List<string>();

       
        /// <summary>
        /// Each list below pairs an EntitySO GUID with a value instead of using a dictionary.
        /// Entries are matched to entities by that GUID, not by list position, and list order
        /// follows the source dictionary's enumeration.
        /// </summary>
        [SerializeField] public List<ActorListDataPair_CharacterInit> characterInit = new List<ActorListDataPair_CharacterInit>();
        [SerializeField] public List<ActorListDataPair_ActorConfig> actorConfigStatus = new List<ActorListDataPair_ActorConfig>();
        [SerializeField] public List<ActorListDataPair_CharacterConfigSettingsSO> actorCustomConfig = new List<ActorListDataPair_CharacterConfigSettingsSO>();
        
        [SerializeField] public List<ActorListDataPair_Position> entityPosition = new List<ActorListDataPair_Position>();
        [SerializeField] public List<ActorListDataPair_Rotation> entityRotation = new List<ActorListDataPair_Rotation>();
        
        /// <summary>
        /// ActorListToSaveable overwrites this default with the leader's GUID, or with null when
        /// there is no leader.
        /// </summary>
        [SerializeField] public string leaderEntitySO_guid = string.Empty;


        /// <summary>
        /// Holds the catalogue GUID of the custom-slot CharacterConfigSettingsSO, written instead
        /// of the asset itself.
        /// </summary>
        [SerializeField] public List<ActorListDataPair_CCSSO> actorCustomConfigGUID = new List<ActorListDataPair_CCSSO>();
        /// <summary>
        /// Filled only for characters whose config has a non-empty runtimeAnimatorControllerGUID.
        /// </summary>
        [SerializeField] public List<ActorListDataPair_Animator> runtimeAnimatorController  = new List<ActorListDataPair_Animator>();

       
        // for serializable structs, serializing dictionary values is potentially unsafe.
        /// <summary>
        /// A data-pair struct of Entity and CharacterInitData used as a serializable
        /// substitute for the dictionary.
        //  //https://stackoverflow.com/questions/35399900/why-you-should-not-serialize-dictionaries
        /// </summary>
        [System.Serializable]
        public struct ActorListDataPair_CharacterInit
        {
            /// <summary>
            /// Join key: the EntitySO.Id.GuidAsString of the owning entity, used the same way by
            /// every pair struct here.
            /// </summary>
            public string entitySO_GUID;
            public CharacterInitData characterInit;
        }
        
        [System.Serializable]
        public struct ActorListDataPair_ActorConfig
        {
            public string entitySO_GUID;
            public ActorConfig actorConfig;
        }
        
        [System.Serializable]
        public struct ActorListDataPair_CharacterConfigSettingsSO
        {
            public string entitySO_GUID;
            public CharacterConfigSettingsSO configSettings;
        }
        
        [System.Serializable]
        public struct ActorListDataPair_CCSSO
        {
            public string entitySO_GUID;
            public string characterConfigSettingsSOGuid;
        }
        
        [System.Serializable]
        public struct ActorListDataPair_Animator
        {
            public string entitySO_GUID;
            public string RuntimeAnimatorGUID;
        }
        
        /// <summary>
        /// A data-pair struct of Entity and Position.
        /// </summary>
        [System.Serializable]
        public struct ActorListDataPair_Position
        {
            public string entitySO_GUID;
            public Vector3 position;
        }

        /// <summary>
        /// A data-pair struct of Entity and Rotation.
        /// </summary>
        [System.Serializable]
        public struct ActorListDataPair_Rotation
        {
            public string entitySO_GUID;
            public Quaternion rotation;
        }
        
        
        /// <summary>
        /// Flattens a runtime ActorListData into GUID-keyed lists; a null input yields a fresh
        /// instance with empty lists and a null guidAsString. It reads the position and rotation
        /// dictionaries as they stand, so Save calls CacheEntityOrientation first to refresh them.
        /// </summary>
        public static SaveableActorListData ActorListToSaveable(ActorListData inData)
        {
            SaveableActorListData outData = new SaveableActorListData();
            
            if(inData != null)
            {
                outData.guidAsString = inData.guidAsString;

                foreach(KeyValuePair<EntitySO, GameObject> pair in inData.Entities)
                {
                    outData.entities.Add(pair.Key.Id.GuidAsString);
                }
                
                foreach (var kvp in inData.Characters)
                {
                    // Characters whose value fails the implicit bool check are skipped, so no
                    // CharacterInit pair is written for them.
                    if (kvp.Value == false) continue;
                    // Only CharacterImageForUI and controllable are copied into a new
                    // CharacterInitData; its other fields keep their defaults.
                    CharacterInitData characterConfigHolder = new CharacterInitData();
                    characterConfigHolder.CharacterImageForUI = kvp.Value.CharacterImageForUI;
                    characterConfigHolder.controllable = kvp.Value.controllable;

                    
                    
                    outData.characterInit.Add(new ActorListDataPair_CharacterInit() {entitySO_GUID = kvp.Key.Id.GuidAsString, characterInit = characterConfigHolder});
                }
                
                foreach(KeyValuePair<EntitySO, ActorConfig> pair in inData.ActorConfigStatus)
                {
                    outData.actorConfigStatus.Add(new ActorListDataPair_ActorConfig() { entitySO_GUID = pair.Key.Id.GuidAsString, actorConfig = pair.Value });
                }

                foreach (KeyValuePair<EntitySO, Vector3> pair in inData.EntityPosition)
                {
                    outData.entityPosition.Add(new ActorListDataPair_Position() { entitySO_GUID = pair.Key.Id.GuidAsString, position = pair.Value });
                }

                foreach (KeyValuePair<EntitySO, Quaternion> pair in inData.EntityRotation)
                {
                    outData.entityRotation.Add(new ActorListDataPair_Rotation() { entitySO_GUID = pair.Key.Id.GuidAsString, rotation = pair.Value });
                }

                // Leader returns null unless the leader is still in the playable set, and the
                // null-conditional chain then stores null here.
                outData.leaderEntitySO_guid = inData?.PlayableCharacters?.Leader?.Id.GuidAsString;

                // Second pass over Characters, for the custom config slot. Entries with a missing
                // Character or a missing CharacterConfig are logged as warnings and produce no
                // pair.
                foreach (KeyValuePair<EntitySO, Character> pair in inData.Characters)
                {
                    if(pair.Value == false)
                    {
                        Debug.LogWarningFormat("Invalid value for key:{0}", pair.Key.ToString());
                        continue;
                    }
                    else if(pair.Value.CharacterConfig == false)                    // those key-value pairs are invalid and should be removed from the data...
                    {
                        Debug.LogWarningFormat("Invalid config for value:{0}", pair.Value.ToString());
                        continue;
                    }
                    else
                    {
                        // The custom slot is found by casting ActorConfig.Custom to an index into
                        // ConfigSOs, so the order of that enum has to match the array.
                        var cfg = pair.Value.CharacterConfig.ConfigSOs[(int) ActorConfig.Custom];

                        // An empty custom slot is not treated as an error and simply writes
                        // nothing.
                        if (cfg != null)
                        {
                            // The asset is saved by its catalogue GUID. When the catalogue returns
                            // null or empty, an error is logged and the entity gets no
                            // custom-config pair.
                            string cfgGuid = Singleton<EntityCatalogue>.Instance.GetCharacterConfigSettingsSOGUID(cfg);

                            if (string.IsNullOrEmpty(cfgGuid) == false)
                            {
                                outData.actorCustomConfigGUID.Add(new ActorListDataPair_CCSSO()
                                {
                                    entitySO_GUID = pair.Key.Id.GuidAsString,
                                    characterConfigSettingsSOGuid = cfgGuid
                                });
                            }
                            else
                            {
                                
                                Debug.LogErrorFormat("Saving CustomConfig belonging to character '{0}': Could not retrieve config data guid for customConfig '{1}'. Something gone wrong with the catalogue?", pair.Key.name, cfg.name);
                                
                            }
                        }
                        
                    }
                }

                // Third pass: records the animator GUID string stored on each character's config.
                // Missing characters, missing configs and empty GUIDs are skipped without logging.
                foreach (KeyValuePair<EntitySO, Character> pair in inData.Characters)
                {
                    if(pair.Value == false) continue;

                    var config = pair.Value.CharacterConfig;

                    if (config)
                    {
                        var ragDollGuid = config.runtimeAnimatorControllerGUID;

                        if (string.IsNullOrEmpty(ragDollGuid) == false)
                        {
                            outData.runtimeAnimatorController.Add(new ActorListDataPair_Animator()
                            {
                                entitySO_GUID = pair.Key.Id.GuidAsString,
                                RuntimeAnimatorGUID = ragDollGuid,
                            });
                        }
                    }
                    
                }
                
                
            }
            
            return outData;
        }
        
        /// <summary>
        /// Rebuilds ActorListData from its saveable form and returns null for null input. The
        /// config status, custom config, position and rotation dictionaries are refilled by mapping
        /// each GUID back to an EntitySO through the catalogue.
        /// </summary>
        public static ActorListData SaveableToActorList(SaveableActorListData inData)
        {
            ActorListData outData = null;
            
            if(inData != null)
            {
                outData = new ActorListData();
                // Copy Id and data Guid
                outData.guidAsString = inData.guidAsString;

                // Uses indexer assignment rather than Add, so if a GUID appears twice in a list,
                // the later entry's value replaces the earlier one instead of throwing.
                foreach (ActorListDataPair_ActorConfig pairs in inData.actorConfigStatus)
                {
                    EntitySO entityKey = Singleton<EntityCatalogue>.Instance.GetEntitySO(pairs.entitySO_GUID);
                    outData.ActorConfigStatus[entityKey] = pairs.actorConfig;
                }

                foreach (ActorListDataPair_CharacterConfigSettingsSO pairs in inData.actorCustomConfig)
                {
                    EntitySO entityKey = Singleton<EntityCatalogue>.Instance.GetEntitySO(pairs.entitySO_GUID);
                    outData.ActorCustomConfig[entityKey] = pairs.configSettings;
                }
                
                
                foreach (ActorListDataPair_Position pairs in inData.entityPosition)
                {
                    EntitySO entityKey = Singleton<EntityCatalogue>.Instance.GetEntitySO(pairs.entitySO_GUID);
                    outData.EntityPosition[entityKey] = pairs.position;
                }

                foreach (ActorListDataPair_Rotation pairs in inData.entityRotation)
                {
                    EntitySO entityKey = Singleton<EntityCatalogue>.Instance.GetEntitySO(pairs.entitySO_GUID);
                    outData.EntityRotation[entityKey] = pairs.rotation;
                }
                
                // Don't copy PlayableCharacters - the Level will manage PlayableCharacters after settings its Entities.
                outData.lastLoadedSaveableData = inData;
            }
            
            
            return outData;
        }


    }
    /// <summary>
    /// Stores data relating to a level (that is not ECS entities)
    /// </summary>
    [System.Serializable]
    public sealed class ActorListData
    {

        /// <summary>
        /// Save sets this to the EntityID's GuidAsString just before conversion, and
        /// SaveableToActorList copies it back.
        /// </summary>
        public string guidAsString;


        /// <summary>
        /// Assigned only by SaveableToActorList, so it holds the saveable data this instance was
        /// loaded from and otherwise stays null in this code.
        /// </summary>
        public SaveableActorListData lastLoadedSaveableData;
        
        /// <summary>
        /// Registered entities. The keys drive CacheEntityOrientation, and each key's GUID is
        /// written to the saveable entities list.
        /// </summary>
        private Dictionary<EntitySO, GameObject> entities = new Dictionary<EntitySO, GameObject>();
        /// <summary>
        /// Gets the all EntitySOs for currently-loaded entities
        /// </summary>
        public Dictionary<EntitySO, GameObject> Entities 
        {
            get => entities; 
            // This setter and the ones below replace the whole dictionary, so a caller still
            // holding the old reference no longer sees this instance's data.
            set => entities = value;
        }

        private Dictionary<EntitySO, Character> characters = new Dictionary<EntitySO, Character>();
        /// <summary>
        /// Gets the all Characters for currently-loaded characters, referenced by
        /// EntitySO as key
        /// </summary>
        public Dictionary<EntitySO, Character> Characters
        {
            get => characters;
            set => characters = value;
        }

        private Dictionary<EntitySO, ActorConfig> actorConfigStatus = new Dictionary<EntitySO, ActorConfig>();

        public Dictionary<EntitySO, ActorConfig> ActorConfigStatus
        {
            get => actorConfigStatus;
            set => actorConfigStatus = value;
        }

        private Dictionary<EntitySO, CharacterConfigSettingsSO> actorCustomConfig = new Dictionary<EntitySO, CharacterConfigSettingsSO>();

        public Dictionary<EntitySO, CharacterConfigSettingsSO> ActorCustomConfig
        {
            get => actorCustomConfig;
            set => actorCustomConfig = value;
        }

        /// <summary>
        /// Not rebuilt by SaveableToActorList; when saving, only its leader's GUID is written.
        /// </summary>
        private PlayableCharacters playableCharacters = new PlayableCharacters();

        public PlayableCharacters PlayableCharacters
        {
            get => playableCharacters;
            set => playableCharacters = value;
        }

        private Dictionary<EntitySO, Vector3> entityPosition = new Dictionary<EntitySO, Vector3>();

        public Dictionary<EntitySO, Vector3> EntityPosition
        {
            get => entityPosition;
            set => entityPosition = value;
        }

        private Dictionary<EntitySO, Quaternion> entityRotation = new Dictionary<EntitySO, Quaternion>();

        public Dictionary<EntitySO, Quaternion> EntityRotation
        {
            get => entityRotation;
            set => entityRotation = value;
        }
        
        /// <summary>
        /// Caches entity orientation for all registered entities in this instance
        /// </summary>
        void CacheEntityOrientation()
        {
            // Both caches are cleared first, so an entity that has no transform to read also loses
            // its previous orientation.
            entityPosition.Clear();
            entityRotation.Clear();
            
            foreach(KeyValuePair<EntitySO, GameObject> pair in entities)
            {
                // The position source defaults to the EntitySO's Root object. A Character with an
                // Animator overrides it with the Animator's GameObject.
                GameObject root = pair.Key.Root;
                Character entityCharacter = null;
                if (Characters.TryGetValue(pair.Key, out entityCharacter) && entityCharacter != null)
                {
                    var targetGameObject = entityCharacter?.Animator?.transform.gameObject;
                    root = targetGameObject != null? targetGameObject : root;
                }

                // With neither a Root nor an Animator object, the entity gets no cached
                // orientation, and GetOrientation returns false for it.
                if(null != root)
                {
                    entityPosition[pair.Key] = root.transform.position;
                    entityRotation[pair.Key] = root.transform.rotation;
                }
            }
        }
        
        /// <summary>
        /// Gets the cached orientation of the requested entity. Updated on load and save
        /// </summary>
        /// <param name="entity">The entity to lookup</param>
        /// <param name="position">The lookup entity's Position</param>
        /// <param name="rotation">The lookup entity's Rotation</param>
        /// <returns></returns>
        public bool GetOrientation(EntitySO entity, out Vector3 position, out Quaternion rotation)
        {
            // Get entity Position
            bool success = true;
            // The non-short-circuit &= runs both lookups, so both out parameters are always
            // assigned. For example, a cached position with no rotation returns false, with
            // rotation left as the default Quaternion.
            success &= entityPosition.TryGetValue(entity, out position);
            // Get entity rotation
            success &= entityRotation.TryGetValue(entity, out rotation);
            // return status result
            return success;
        }

        /// <summary>
        /// Load level data from local storage (as JSON)
        /// </summary>
        public static ActorListData Load(EntityID id)
        {
            // Stays null when no JSON exists for the id, so callers must handle a null result.
            SaveableActorListData data = null;
            ActorListData levelData = null;
            // Load LevelData from JSON
            string jsonLevelData = null;
            // Will return false if data not found for entity
            if(Singleton<fenlarix.rip.savedata.SaveDataManager>.Instance.GetJsonData(id.Guid, out jsonLevelData))
            {
                // Convert Json back to serialized data
                data = JsonUtility.FromJson<SaveableActorListData>(jsonLevelData);
                // Convert serialized data to outputlevelData
                levelData = SaveableActorListData.SaveableToActorList(data);
            }

            return levelData;
        }
        
        /// <summary>
        /// Save serializable data portion of this instance to storage
        /// </summary>
        public void Save(EntityID id)
        {
            // The orientation caches must be refreshed from live transforms before conversion, or
            // stale positions and rotations would be saved.
            CacheEntityOrientation();
            
            // This assignment comes before conversion, so the JSON holds id.GuidAsString.
            guidAsString = id.GuidAsString;
            // Cache our serializable values
            SaveableActorListData data = SaveableActorListData.ActorListToSaveable(this);
           
            // The JSON is stored under id.Guid, the same key Load passes to GetJsonData.
            string jsonDataString = JsonUtility.ToJson(data);
            Singleton<fenlarix.rip.savedata.SaveDataManager>.Instance.AddJsonData(id.Guid, jsonDataString, false);
        }
        
    }
}
