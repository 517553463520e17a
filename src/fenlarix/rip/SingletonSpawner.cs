using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Spawns all singletons in advance for a deterministic lifecycle.
    /// Each singleton has a reference to make sure it's not stripped out on reference.
    /// </summary>
    public sealed class SingletonSpawner : MonoBehaviour
    {
        /// <summary>
        /// Reading each Instance creates that singleton now, in this order, instead of on first use
        /// elsewhere.
        /// </summary>
        void Awake()
        {
            StageCoordinator.Instance.NotifyStillLoading("SingletonSpawner, Awake", false);
            SteamPlatform sp = SteamPlatform.Instance;
            StageCoordinator sc = StageCoordinator.Instance;
            ActorList al = ActorList.Instance;
            CharacterListShadowRefresher clsr = CharacterListShadowRefresher.Instance;
            SceneLoaderAdditive bl = SceneLoaderAdditive.Instance;
            HUD h = HUD.Instance;
            SpawnOnSceneLoadActivator soa = SpawnOnSceneLoadActivator.Instance;
            EntityCatalogue ec = EntityCatalogue.Instance;
            AchievementTracker ac = AchievementTracker.Instance;
        }
    }
}
