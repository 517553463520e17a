/*
 * A persistent singleton that, during scene setup driven by StageCoordinator, summons entities at
 * a spawn point. It uses the named point if one is set, else the last point used, else the first
 * default-eligible point that has markers. It registers as an ISceneSetup in Awake while playing.
 * OnSceneBeacon arms it, OnAwake activates only when armed, and OnSceneSetupComplete disarms it,
 * so activation happens only in a setup pass that received a beacon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Extensions;

namespace fenlarix.rip
{
    public sealed class SpawnOnSceneLoadActivator : Singleton<SpawnOnSceneLoadActivator>, ISceneSetup
    {
        /// <summary>
        /// Never cleared after use, so the same name is tried on later loads until it is set again.
        /// </summary>
        string spawnPointToActivate = string.Empty;
        SpawnPoint lastUsedSpawnPoint = null;

        /// <summary>
        /// Set in OnApplicationQuit, which Unity calls before objects are destroyed, so
        /// unregistering is skipped during quit.
        /// </summary>
        bool applicationQuitting = false;

        /// <summary>
        /// Set the name of the spawn point to activate on the next scene load.
        /// </summary>
        public string SpawnPointName { set { spawnPointToActivate = value; } }

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Persist = true;
        }

        #region ISceneSetup

        bool activateOnThisSetup = false;

        SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.SpawnPoints; } }

        void ISceneSetup.Register()
        {
            StageCoordinator.Instance.RegisterSceneSetupInterface(this);
        }

        void ISceneSetup.Unregister()
        {
            if (StageCoordinator.Instance)
            {
                StageCoordinator.Instance.UnregisterSceneSetupInterface(this);
            }
        }

        void ISceneSetup.OnSceneBeacon()
        {
            activateOnThisSetup = true;
        }

        void ISceneSetup.OnAwake()
        {
            if (activateOnThisSetup)
            {
                ActivateSpawnPoint(); //get the spawn positions before others start loading their positions from save data
            }
        }

        void ISceneSetup.OnInitialise()
        {
        }

        void ISceneSetup.OnStart()
        {
        }

        void ISceneSetup.OnSceneSetupComplete()
        {
            activateOnThisSetup = false;
        }
        #endregion


        void Awake()
        {
            if (Application.isPlaying)
            {
                ((ISceneSetup)this).Register();
            }
        }

        protected override void OnDestroy()
        {
            if (!applicationQuitting && Application.isPlaying)
            {
                ((ISceneSetup)this).Unregister();
            }
            base.OnDestroy();
        }

        void OnApplicationQuit()
        {
            applicationQuitting = true;
        }

        void ActivateSpawnPoint()
        {
            Debug.LogFormat("Post-load process: Activating Spawn Point '{0}'.", spawnPointToActivate);

            GameObject spawnPointGameObject = null;
            SpawnPoint spawnPoint = null;

            if (!string.IsNullOrEmpty(spawnPointToActivate))
            {
                // GameObject.Find returns active objects only, so an inactive or misnamed point
                // falls through to the fallbacks.
                spawnPointGameObject = GameObject.Find(spawnPointToActivate);
                if (spawnPointGameObject)
                {
                    spawnPoint = spawnPointGameObject.GetComponent<SpawnPoint>();
                }
            }
            // Unity objects test false once destroyed, so a last-used point from an unloaded scene
            // drops through to the default search.
            if (!spawnPoint && lastUsedSpawnPoint) //if we have a spawn point we last used
            {
                spawnPoint = lastUsedSpawnPoint; //assign it
            }

            // try default spawn points
            if (!spawnPoint)
            {
                Debug.Log("Warning: No spawn point specified for this level load. This could adversely affect gameplay!");

                List<SpawnPoint> allSpawns = new List<SpawnPoint>();
                allSpawns.AddRange(UnityEngine.Object.FindObjectsOfType<SpawnPoint>());

                // Eligible points without markers log an error and the search continues; if none
                // qualifies, nothing is summoned.
                foreach (SpawnPoint ss in allSpawns)
                {
                    if (!ss.ConsiderForDefaultSpawn)
                    {
                        continue;
                    }

                    // pick the first spawn point with markers
                    if (ss.HasMarkers)
                    {
                        spawnPoint = ss;
                        break;
                    }

                    Debug.LogError("In danger of loading a spawn point with no markers! (" + ss.gameObject.scene.name + "):" + ss.name);
                }
            }

            if (spawnPoint)
            {
                // Runs only when a point was found: it is remembered as the fallback, entities are
                // summoned, and the actor lists are rebuilt.
                lastUsedSpawnPoint = spawnPoint;
                spawnPoint.SummonEntities();
                ActorList.Instance.RebuildActorLists();
            }
        }
    }
}
