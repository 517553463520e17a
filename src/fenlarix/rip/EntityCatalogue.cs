/*
 * Keeps one persistent EntityCatalogue that loads the EntityCatalogueSO asset named
 * "EntityCatalogueSO" from Resources when the singleton wakes, substituting a new empty instance
 * if the asset is absent. The Get wrappers translate between GUID strings and assets (entities,
 * character config settings, animator controllers, chapter data, times of day) by forwarding to
 * out-parameter lookups on that catalogue. Each wrapper reloads the catalogue first if it has
 * become null, so lookups still work if called before AwakeSingleton or after Data was cleared.
 */
using UnityEngine;

namespace fenlarix.rip {
    /// <summary>
    /// Singleton class that holds the entity catalogue
    /// </summary>
    public sealed class EntityCatalogue : Singleton<EntityCatalogue> {
        /// <summary>
        /// Assigning null here is tolerated: the next lookup reloads the asset from Resources.
        /// </summary>
        public EntityCatalogueSO Data { get { return cataloguedata; } set { cataloguedata = value; } }
        private EntityCatalogueSO cataloguedata;

        protected override void AwakeSingleton() {
            base.AwakeSingleton();
            // Persist is set after the base wake-up has run and before the catalogue is loaded.
            Singleton<EntityCatalogue>.Persist = true;
            LoadCatalogue(out cataloguedata);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }

        public static void LoadCatalogue(out EntityCatalogueSO cataloguedata) {
            // Load catalouge
            cataloguedata = Resources.Load<EntityCatalogueSO>("EntityCatalogueSO");
            // The fallback keeps cataloguedata non-null, so later lookups run against an empty
            // catalogue rather than reloading on every call.
            if (!cataloguedata) cataloguedata = new EntityCatalogueSO();
        }

        #region Get Wrapper Functions
        public EntitySO GetEntitySO(string guid) {
            // A null or empty GUID returns null without touching the catalogue; every GUID-keyed
            // wrapper below follows the same rule.
            if (string.IsNullOrEmpty(guid)) return null;
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            EntitySO result = null;
            // Because the parameter is out, the catalogue always assigns result when it is called;
            // the preset null survives only if the ?. skips the call.
            cataloguedata?.GetEntitySO(guid, out result);
            return result;
        }

        public CharacterConfigSettingsSO GetCharacterConfigSettingsSO(string guid) {
            if(string.IsNullOrEmpty(guid)) return null;
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            CharacterConfigSettingsSO result = null;
            cataloguedata?.GetCharacterConfigSettingsSO(guid, out result);
            return result;
        }

        /// <summary>
        /// The asset-to-GUID wrappers do not check their argument; a null asset is passed straight
        /// on to the catalogue lookup.
        /// </summary>
        public string GetCharacterConfigSettingsSOGUID(CharacterConfigSettingsSO so) {
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            string result = string.Empty;
            cataloguedata?.GetCharacterConfigSettingsSOGUID(so, out result);
            return result;
        }

        public RuntimeAnimatorController GetRuntimeAnimatorController(string guid) {
            if (string.IsNullOrEmpty(guid)) return null;
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            RuntimeAnimatorController result = null;
            cataloguedata?.GetRuntimeAnimatorController(guid, out result);
            return result;
        }

        public string GetRuntimeAnimatorControllerGUID(RuntimeAnimatorController rac) {
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            string result = string.Empty;
            cataloguedata?.GetRuntimeAnimatorControllerGUID(rac, out result);
            return result;
        }

        public ChapterDataSO GetChapterDataSO(string guid) {
            if (string.IsNullOrEmpty(guid)) return null;
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            ChapterDataSO result = null;
            cataloguedata?.GetChapterDataSO(guid, out result);
            return result;
        }

        /// <summary>
        /// This overload takes an asset and returns that chapter's GUID string; string.Empty is
        /// returned only if the lookup is skipped.
        /// </summary>
        public string GetChapterDataSO(ChapterDataSO so) {
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            string result = string.Empty;
            cataloguedata?.GetChapterDataSOGUID(so, out result);
            return result;
        }

        public TimeOfDaySO GetTimeOfDaySO(string guid) {
            if (string.IsNullOrEmpty(guid)) return null;
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            TimeOfDaySO result = null;
            cataloguedata?.GetTimeOfDaySO(guid, out result);
            return result;
        }

        public string GetTimeOfDaySO(TimeOfDaySO so) {
            if (null == cataloguedata) LoadCatalogue(out cataloguedata);
            string result = string.Empty;
            cataloguedata?.GetTimeOfDaySOGUID(so, out result);
            return result;
        }
        #endregion
    }
}
