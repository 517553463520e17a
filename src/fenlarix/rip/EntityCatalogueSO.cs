/*
 * Maps GUID strings to assets and back for five asset kinds, so that saved data can hold GUIDs and
 * find the assets again later. Each kind has a public serialized list of GUID/asset entries and
 * private dictionaries built from it by a SetUp method. A lookup method calls that SetUp the first
 * time it finds its map null. Entities get a GUID-to-entry map alone, while character configs,
 * animator controllers, chapters and times of day also get an asset-to-GUID map for the reverse
 * direction. Once built, the maps do not follow later edits to the lists until the matching SetUp
 * method is called again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Houses the GameplayEntitySOs and their GUIDs for indexing.
    /// This allows deserialisation of data without the need to reference the SOs directly in code.
    /// E.g: when loading a SceneData asset, only the GUIDs are serialized.
    /// The GUIDs are then used to index the EntityCatalogue containing the entity SO assets.
    /// </summary>
    [System.Serializable]
    public sealed class EntityCatalogueData
    {
        /// <summary>
        /// GuidAsString is the dictionary key; entries that share a key collapse to the later one
        /// when the map is built.
        /// </summary>
        [SerializeField]
        public string GuidAsString;
        [SerializeField]
        public EntitySO entitySO;
    }

    [System.Serializable]
    public sealed class CharacterConfigSettingsCatalogueData
    {
        [SerializeField]
        public string GuidAsString;
        [SerializeField]
        public CharacterConfigSettingsSO characterConfigSettingsSO;
        /// <summary>
        /// name is not read by any lookup in this file.
        /// </summary>
        [SerializeField]
        public string name;
    }

    [System.Serializable]
    public sealed class RuntimeAnimatorControllerData
    {
        [SerializeField]
        public string GuidAsString;
        [SerializeField]
        public RuntimeAnimatorController controller;
        [SerializeField]
        public string name;
    }

    [System.Serializable]
    public sealed class ChapterDataSOData
    {
        [SerializeField]
        public string GuidAsString;
        [SerializeField]
        public ChapterDataSO chapter;
        [SerializeField]
        public string name;
    }

    [System.Serializable]
    public sealed class TimeOfDaySOData
    {
        [SerializeField]
        public string GuidAsString;
        [SerializeField]
        public TimeOfDaySO timeOfDay;
        [SerializeField]
        public string name;
    }

    [CreateAssetMenu(fileName = "EntityCatalogueSO", menuName = "Scriptable Objects/Entity/EntityCatalogueSO", order = 1)]
    public sealed class EntityCatalogueSO : ScriptableObject
    {
        //serialized for catalogue window
        [SerializeField]
        public List<EntityCatalogueData> entitySOList = new List<EntityCatalogueData>();
        [SerializeField]
        public List<CharacterConfigSettingsCatalogueData> characterConfigList = new List<CharacterConfigSettingsCatalogueData>();
        [SerializeField]
        public List<RuntimeAnimatorControllerData> runtimeAnimatorControllerList = new List<RuntimeAnimatorControllerData>();
        [SerializeField]
        public List<ChapterDataSOData> chapterList = new List<ChapterDataSOData>();
        [SerializeField]
        public List<TimeOfDaySOData> timeOfDayList = new List<TimeOfDaySOData>();

        //runtime refs for quick access
        Dictionary<string, EntityCatalogueData> entities;
        /// <summary>
        /// Each forward map and its reverse map are built together by one SetUp method, so a
        /// reverse lookup checks the forward map for null and then uses both.
        /// </summary>
        Dictionary<string, CharacterConfigSettingsCatalogueData> characterConfigs;
        Dictionary<CharacterConfigSettingsSO, string> characterConfigGUIDs;
        Dictionary<string, RuntimeAnimatorControllerData> runtimeAnimatorControllers;
        Dictionary<RuntimeAnimatorController, string> runtimeAnimatorControllerGUIDs;
        Dictionary<string, ChapterDataSOData> chapters;
        Dictionary<ChapterDataSO, string> chapterGUIDs;
        Dictionary<string, TimeOfDaySOData> timeOfDaySOs;
        Dictionary<TimeOfDaySO, string> timeOfDayGUIDs;
        /// <summary>
        /// These count list entries, so duplicate GUIDs and entries with no asset are still
        /// counted.
        /// </summary>
        public int NumEntities { get { return entitySOList.Count; } }
        public int NumCharacterConfigSettingsSOs { get { return characterConfigList.Count; } }
        public int NumAnimatorControllers { get { return runtimeAnimatorControllerList.Count; } }

        public int NumChapters { get { return chapterList.Count; } }
        public int NumTimeOfDay { get { return timeOfDayList.Count; } }
        /// <summary>
        /// Rebuilds the map from scratch, so calling it again picks up edits to entitySOList. When
        /// two entries share a GUID, for example two entries under "a", the second replaces the
        /// first. Every entry and its GuidAsString must be non-null, because the entry is
        /// dereferenced and a null key makes the Dictionary indexer throw ArgumentNullException.
        /// </summary>
        public void SetUpEntities()
        {
            entities = new Dictionary<string, EntityCatalogueData>();
            // A null list leaves an empty map, so later lookups miss and log an error.
            if (entitySOList != null)
            {
                for (int i = 0; i < entitySOList.Count; i++)
                {
                    entities[entitySOList[i].GuidAsString] = entitySOList[i];
                }
            }
        }

        /// <summary>
        /// Builds both directions in one pass. An entry that has a GUID but no asset still goes
        /// into the forward map, where a lookup finds it and returns false without logging.
        /// </summary>
        public void SetUpCharacterConfigs()
        {
            characterConfigs = new Dictionary<string, CharacterConfigSettingsCatalogueData>();
            characterConfigGUIDs = new Dictionary<CharacterConfigSettingsSO, string>();
            if(characterConfigList != null)
            {
                for(int i = 0; i < characterConfigList.Count; i++)
                {
                    characterConfigs[characterConfigList[i].GuidAsString] = characterConfigList[i];
                    // Keyed by asset reference; an entry with no asset is left out of this map, and one
                    // asset listed under two GUIDs keeps the last GUID.
                    if (characterConfigList[i].characterConfigSettingsSO != null)
                    {
                        characterConfigGUIDs[characterConfigList[i].characterConfigSettingsSO] = characterConfigList[i].GuidAsString;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same two-map pattern as the character configs: the forward map holds every
        /// entry, and the reverse map holds only entries that have a controller.
        /// </summary>
        public void SetUpRunTimeAnimatorControllers()
        {
            runtimeAnimatorControllers = new Dictionary<string, RuntimeAnimatorControllerData>();
            runtimeAnimatorControllerGUIDs = new Dictionary<RuntimeAnimatorController, string>();
            if (runtimeAnimatorControllerList != null)
            {
                for (int i = 0; i < runtimeAnimatorControllerList.Count; i++)
                {
                    runtimeAnimatorControllers[runtimeAnimatorControllerList[i].GuidAsString] = runtimeAnimatorControllerList[i];
                    if (runtimeAnimatorControllerList[i].controller != null)
                    {
                        runtimeAnimatorControllerGUIDs[runtimeAnimatorControllerList[i].controller] = runtimeAnimatorControllerList[i].GuidAsString;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same two-map pattern; both maps are replaced, not merged, on each call.
        /// </summary>
        public void SetUpChapters()
        {
            chapters = new Dictionary<string, ChapterDataSOData>();
            chapterGUIDs = new Dictionary<ChapterDataSO, string>();
            if (chapterList != null)
            {
                for (int i = 0; i < chapterList.Count; i++)
                {
                    chapters[chapterList[i].GuidAsString] = chapterList[i];
                    if (chapterList[i].chapter != null)
                    {
                        chapterGUIDs[chapterList[i].chapter] = chapterList[i].GuidAsString;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same two-map pattern for times of day.
        /// </summary>
        public void SetUpTimeOfDay()
        {
            timeOfDaySOs = new Dictionary<string, TimeOfDaySOData>();
            timeOfDayGUIDs = new Dictionary<TimeOfDaySO, string>();
            if (timeOfDayList != null)
            {
                for (int i = 0; i < timeOfDayList.Count; i++)
                {
                    timeOfDaySOs[timeOfDayList[i].GuidAsString] = timeOfDayList[i];
                    if (timeOfDayList[i].timeOfDay != null)
                    {
                        timeOfDayGUIDs[timeOfDayList[i].timeOfDay] = timeOfDayList[i].GuidAsString;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the GUID is in the map and its entry holds an asset. A null or
        /// empty GUID returns false without logging, and an unknown GUID logs an error. A known
        /// GUID whose entitySO is null returns false with no log. so is null on every false return.
        /// </summary>
        public bool GetEntitySO(string guid, out EntitySO so)
        {
            so = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }
            if (entities == null)
            {
                // Built lazily on first use; afterwards, only an explicit SetUpEntities call
                // rebuilds it.
                SetUpEntities();
            }
            // TryGetValue also succeeds for an entry with no asset, which is why the return value
            // comes from so and not from this test.
            if (entities.TryGetValue(guid, out EntityCatalogueData entity))
            {
                so = entity.entitySO;
            }
            else
            {
                Debug.LogErrorFormat("No Entity with guid {0} in the EntityCatalogue!", guid);
            }
            return so != null;
        }

        /// <summary>
        /// Uses the same result rules as GetEntitySO, over the character config forward map.
        /// </summary>
        public bool GetCharacterConfigSettingsSO(string guid, out CharacterConfigSettingsSO so)
        {
            so = null;
            if(string.IsNullOrEmpty(guid))
            {
                return false;
            }
            if(characterConfigs == null)
            {
                SetUpCharacterConfigs();
            }
            if(characterConfigs.TryGetValue(guid, out CharacterConfigSettingsCatalogueData data))
            {
                so = data.characterConfigSettingsSO;
            }
            else
            {
                Debug.LogErrorFormat("No CharacterConfigSettingsSO with guid {0} in the EntityCatalogue!", guid);
            }
            return so != null;
        }

        /// <summary>
        /// Looks up the GUID by asset reference. A null asset returns false without logging. An
        /// asset that is not listed, or is listed only with an empty GUID, logs an error and
        /// returns false. On a miss, TryGetValue sets guid to null, so callers get null instead of
        /// the string.Empty set first, while the null-input path leaves string.Empty.
        /// </summary>
        public bool GetCharacterConfigSettingsSOGUID(CharacterConfigSettingsSO inCCSSO, out string guid)
        {
            guid = string.Empty;
            bool result = false;
            if (inCCSSO == null)
            {
                return false;
            }
            if(characterConfigs == null)
            {
                SetUpCharacterConfigs();
            }
            // Matching is against the asset object itself, so a different asset with the same
            // contents is not found.
            result = characterConfigGUIDs.TryGetValue(inCCSSO, out guid);
            result = result && !string.IsNullOrEmpty(guid);
            if (!result)
            {
                Debug.LogErrorFormat("No guid for CharacterCongigSettingsSO '{0}' found in the EntityCatalogue!", inCCSSO.name);
            }
            return result;
        }

        /// <summary>
        /// Uses the same rules as GetEntitySO: a blank GUID, an unknown GUID (logged) or an entry
        /// without a controller all give false and a null out value.
        /// </summary>
        public bool GetRuntimeAnimatorController(string guid, out RuntimeAnimatorController inController)
        {
            inController = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }
            if (runtimeAnimatorControllers == null)
            {
                SetUpRunTimeAnimatorControllers();
            }
            if (runtimeAnimatorControllers.TryGetValue(guid, out RuntimeAnimatorControllerData data))
            {
                inController = data.controller;
            }
            else
            {
                Debug.LogErrorFormat("No RuntimeAnimatorController with guid {0} in the EntityCatalogue!", guid);
            }
            return inController != null;
        }

        /// <summary>
        /// Uses the same rules as GetCharacterConfigSettingsSOGUID, including guid ending up null
        /// on a miss.
        /// </summary>
        public bool GetRuntimeAnimatorControllerGUID(RuntimeAnimatorController inController, out string guid)
        {
            guid = string.Empty;
            bool result = false;
            if (inController == null)
            {
                return false;
            }
            if (runtimeAnimatorControllers == null)
            {
                SetUpRunTimeAnimatorControllers();
            }
            result = runtimeAnimatorControllerGUIDs.TryGetValue(inController, out guid);
            result = result && !string.IsNullOrEmpty(guid);
            if (!result)
            {
                Debug.LogErrorFormat("No guid for RuntimeAnimatorController '{0}' found in the EntityCatalogue!", inController.name);
            }
            return result;
        }

        /// <summary>
        /// Uses the same forward-lookup rules, over the chapter map.
        /// </summary>
        public bool GetChapterDataSO(string guid, out ChapterDataSO other)
        {
            other = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }
            if (chapters == null)
            {
                SetUpChapters();
            }
            if (chapters.TryGetValue(guid, out ChapterDataSOData data))
            {
                other = data.chapter;
            }
            else
            {
                Debug.LogErrorFormat("No ChapterDataSO with guid {0} in the EntityCatalogue!", guid);
            }
            return other != null;
        }

        /// <summary>
        /// Uses the same reverse-lookup rules; other is the chapter whose GUID is wanted.
        /// </summary>
        public bool GetChapterDataSOGUID(ChapterDataSO other, out string guid)
        {
            guid = string.Empty;
            bool result = false;
            if (other == null)
            {
                return false;
            }
            if (chapters == null)
            {
                SetUpChapters();
            }
            result = chapterGUIDs.TryGetValue(other, out guid);
            result = result && !string.IsNullOrEmpty(guid);
            if (!result)
            {
                Debug.LogErrorFormat("No guid for ChapterDataSO '{0}' found in the EntityCatalogue!", other.name);
            }
            return result;
        }

        /// <summary>
        /// Uses the same forward-lookup rules, over the time-of-day map.
        /// </summary>
        public bool GetTimeOfDaySO(string guid, out TimeOfDaySO inController)
        {
            inController = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }
            if (timeOfDaySOs == null)
            {
                SetUpTimeOfDay();
            }
            if (timeOfDaySOs.TryGetValue(guid, out TimeOfDaySOData data))
            {
                inController = data.timeOfDay;
            }
            else
            {
                Debug.LogErrorFormat("No TimeOfDaySO with guid {0} in the EntityCatalogue!", guid);
            }
            return inController != null;
        }

        /// <summary>
        /// Uses the same reverse-lookup rules, over the time-of-day reverse map.
        /// </summary>
        public bool GetTimeOfDaySOGUID(TimeOfDaySO inController, out string guid)
        {
            guid = string.Empty;
            bool result = false;
            if (inController == null)
            {
                return false;
            }
            if (timeOfDaySOs == null)
            {
                SetUpTimeOfDay();
            }
            result = timeOfDayGUIDs.TryGetValue(inController, out guid);
            result = result && !string.IsNullOrEmpty(guid);
            if (!result)
            {
                Debug.LogErrorFormat("No guid for TimeOfDaySO '{0}' found in the EntityCatalogue!", inController.name);
            }
            return result;
        }
    }
}
