using fenlarix.rip.ui;
using Slate;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// By implementing ISceneSetup, this provides additional scene setup after the ActorLists are populated.
    /// The primary purpose of this component is to lock the cutscene controlled actors so they won't respond to player stimuli.
    /// </summary>
    public class SlateActorEntitySOFixup : MonoBehaviour, ISceneSetup
    {
        SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.Default;
        void ISceneSetup.Register() => Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
        void ISceneSetup.Unregister()
        {
            if (Singleton<StageCoordinator>.Instance)
            {
                Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
            }
        }
        void ISceneSetup.OnSceneBeacon() { }
        void ISceneSetup.OnAwake() { }
        void ISceneSetup.OnInitialise() => Initialise();
        void ISceneSetup.OnStart() { }
        /// <summary>
        /// Only the scene setup registration ends here. The cutscene start and stop handlers stay
        /// subscribed.
        /// </summary>
        void ISceneSetup.OnSceneSetupComplete() => ((ISceneSetup)this).Unregister();

        /// <summary>
        /// When Awake occurs, if we're actually running within Unity, register with the StageCoordinator's aggregate scene setup phases
        /// </summary>
        private void Awake()
        {
            // In edit mode Awake does not register, so no setup phases run.
            if (Application.isPlaying)
            {
                ((ISceneSetup)this).Register();
            }
        }

        private uint cachedHUDConfig;
        private bool HUDCached;
        private uint cutsceneHUDElementsToHide = 40u;

        private bool applicationQuitting;

        /// <summary>
        /// When destroyed during play, unregister from the StageCoordinator unless the application is quitting.
        /// </summary>
        private void OnDestroy()
        {
            // Unregistering is skipped while the application quits, because the coordinator may
            // already be gone.
            if (!applicationQuitting && Application.isPlaying)
            {
                ((ISceneSetup)this).Unregister();
            }
        }

        /// <summary>
        /// Unity callback on application quit
        /// </summary>
        private void OnApplicationQuit()
        {
            applicationQuitting = true;
        }

        /// <summary>
        /// used to initialise content related to SlateActorEntitySOFixup
        /// </summary>
        private void Initialise()
        {
            
            Cutscene cutscene = transform.GetComponent<Cutscene>();
            if (cutscene)
            {
                // Removing the handler before adding it keeps a repeated Initialise from
                // subscribing twice.
                cutscene.OnStart -= OnCutsceneStart;
                cutscene.OnStart += OnCutsceneStart;

                cutscene.OnStop -= OnCutsceneStop;
                cutscene.OnStop += OnCutsceneStop;
            }

            //Touch all actor groups so their actor references are resolved before cutscene playback.
            TouchAllActors();
        }

        /// <summary>
        /// Accesses the actor of every actor group of the cutscene.
        /// </summary>
        private void TouchAllActors()
        {
            Cutscene cutscene = transform.GetComponent<Cutscene>();
            if (cutscene)
            {
                IEnumerable<ActorGroup> collection = cutscene.groups.OfType<ActorGroup>();
                foreach (ActorGroup actorGroup in collection)
                {
                    GameObject gameObject = actorGroup.actor;
                }
            }
        }

        /// <summary>
        /// When the cutscene starts, make placements and other tweaks related to the specific configured cutscene actors
        /// </summary>
        public void OnCutsceneStart()
        {
            ConfigureActors();
            ConfigureHUD();
        }

        /// <summary>
        /// When the cutscene stops, unlock the cutscene actors and restore the HUD
        /// </summary>
        public void OnCutsceneStop()
        {
            ResetActorConfigurations();
            RestoreHUD();
        }


        /// <summary>
        /// At the start of cutscene execution, actors are locked in their ActorList character configurations and placed in cutscene space
        /// </summary>
        public void ConfigureActors()
        {
            Cutscene cutscene = transform.GetComponent<Cutscene>();
            if (cutscene)
            {
                IEnumerable<ActorGroup> collection = cutscene.groups.OfType<ActorGroup>();
                ActorList actorList = ActorList.Instance;
                foreach (ActorGroup actorGroup in collection)
                {
                    EntitySO entitySO = actorGroup.actorESO;
                    // Only actors whose EntitySO resolves to a character in the ActorList are
                    // hidden and locked. Other groups are still aligned and placed.
                    if (entitySO && actorList.GetCharacterOfType(entitySO))
                    {
                        actorGroup.HideActor(true);
                        actorList.UpdateActorCharacterConfig(entitySO, ActorConfig.Cutscene, CharacterConfig.Action.Lock, false);
                    }

                    GameObject gameObject = actorGroup.actor;
                    if (null != gameObject)
                    {
                        // Alignment must run before placement, so the group's location is taken
                        // from the actor's pose before the actor is moved into cutscene space.
                        actorGroup.AlignLocationWithActor(actorGroup.actor.transform);
                    }

                    // A missing actor passes null here, which makes placement return false and do
                    // nothing.
                    this.PlaceCharacterInCutsceneSpace(actorGroup, null != gameObject ? gameObject.transform : null);
                }

                // The leader is picked once, after every group has been processed.
                actorList.EstablishLeader();
            }
        }

        /// <summary>
        /// Cutscene actors should not impact gameplay behaviors after this cutscene
        /// </summary>
        public void ResetActorConfigurations()
        {
            Cutscene cutscene = transform.GetComponent<Cutscene>();
            if (cutscene)
            {
                IEnumerable<ActorGroup> collection = cutscene.groups.OfType<ActorGroup>();
                ActorList actorList = ActorList.Instance;
                foreach (ActorGroup actorGroup in collection)
                {
                    GameObject actorAttachment = actorGroup.actor;
                    // Groups with no actor are skipped. Unlocking tries the entity's SO first and
                    // falls back to the Character component.
                    if (null == actorAttachment)
                    {
                        continue;
                    }
                    Entity entity = actorAttachment.GetComponent<Entity>();
                    if (entity && entity.so)
                    {
                        actorList.UpdateActorCharacterConfig(entity.so, ActorConfig.Cutscene, CharacterConfig.Action.Unlock, false);
                    }
                    else
                    {
                        Character character = actorAttachment.GetComponent<Character>();
                        if (character)
                        {
                            actorList.UpdateActorCharacterConfig(character, ActorConfig.Cutscene, CharacterConfig.Action.Unlock, false);
                        }
                    }
                }

                // The leader is picked again only after every lock from this cutscene has been
                // released.
                actorList.EstablishLeader();
            }
        }

        /// <summary>
        /// At the start of a cutscene, move the actor to the cutscene placement and teleport it there
        /// </summary>
        private bool PlaceCharacterInCutsceneSpace(ActorGroup group, Transform actor)
        {
            if (null == actor || null == group)
            {
                return false;
            }

            //Cutscene placement transform
            Cutscene cutscene = transform.GetComponent<Cutscene>();
            // When the actor has no parent, the actor itself takes the cutscene's position and
            // rotation.
            Transform regulatorTransform = actor.transform.parent;
            if (!regulatorTransform)
            {
                regulatorTransform = actor.transform;
            }

            regulatorTransform.position = cutscene.transform.position;
            regulatorTransform.rotation = cutscene.transform.rotation;
            TeleportInteraction.TeleportObject(actor.transform.gameObject, Vector3.zero, Quaternion.identity);

            return true;
        }

        /// <summary>
        /// Hide HUD elements but cache the original HUD configuration for later restoration
        /// </summary>
        private void ConfigureHUD()
        {
            // Only the first start after a restore caches the HUD state. Without this guard, a
            // second start would cache the cutscene's own hidden bits and the restore would leave
            // them hidden.
            if (!this.HUDCached)
            {
                this.cachedHUDConfig = UIElementsConfig.Instance.CurrentlyHiddenUIElements;
                this.HUDCached = true;
            }

            UIElementsConfig.Instance.HideUIElement(this.cutsceneHUDElementsToHide, this.gameObject, false);
        }

        /// <summary>
        /// Restore the cached HUD via show all bits that were cached as hidden
        /// </summary>
        private void RestoreHUD()
        {
            // Inverting the cached mask shows every bit that was visible before the cutscene and
            // leaves the earlier hidden bits alone. With 4 cached and 40 (bits 3 and 5) hidden for
            // the cutscene, ~4 re-shows bits 3 and 5 while bit 2 stays hidden.
            uint showBits = ~this.cachedHUDConfig;
            UIElementsConfig.Instance.ShowUIElement(showBits, this.gameObject, false);
            // Clearing the flag makes the next cutscene start take a fresh snapshot.
            this.HUDCached = false;
        }

    }
}
