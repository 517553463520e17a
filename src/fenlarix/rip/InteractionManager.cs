/*
 * Joins the stage coordinator's scene setup and drives every Interaction and InteractableObject
 * under its GameObject, inactive ones included, through the setup phases. OnAwake collects and
 * wakes the interactables. OnInitialise collects the Interactions, builds a distinct list of their
 * assets plus every asset they reference, and loads save data for all of them. It then initialises
 * the interactables and each Interaction's dependency lists, which read the loaded completion
 * state, so loading must come first. Later phases forward to the interactables, and setup
 * completion refreshes objective callbacks and raises OnSetupCompleteEvent before they run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class InteractionManager:MonoBehaviour, ISceneSetup
    {
        public delegate void OnSetupCompleteDelegate();
        public event OnSetupCompleteDelegate OnSetupCompleteEvent;

        /// <summary>
        /// Set in OnApplicationQuit so OnDestroy skips unregistering while the application shuts
        /// down.
        /// </summary>
        private bool _applicationQuitting;
        private List<Interaction> _interactions = new List<Interaction>();
        private List<InteractableObject> _interactableObjectList = new List<InteractableObject>();
        private List<InteractionSO> _interactionSOList = new List<InteractionSO>();

        public IEnumerable<Interaction> Interactions
        {
            get
            {
                return _interactions;
            }
        }

        SceneSetupPriority ISceneSetup.Priority
        {
            get
            {
                return SceneSetupPriority.Default;
            }
        }

        void ISceneSetup.Register()
        {
            Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
        }

        void ISceneSetup.Unregister()
        {
            if (Singleton<StageCoordinator>.Instance)
            {
                Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
            }
        }

        void ISceneSetup.OnSceneBeacon()
        {
        }

        void ISceneSetup.OnAwake()
        {
            Singleton<StageCoordinator>.Instance.NotifyStillLoading("InteractionManager, OnAwake", false);
			_interactableObjectList.Clear();
			// The true argument includes inactive children, so disabled objects are still woken
			// and initialised.
			_interactableObjectList.AddRange(GetComponentsInChildren<InteractableObject>(true));
			for (int index = 0; index < _interactableObjectList.Count; index++)
			{
				_interactableObjectList[index].OnAwake();
			}
        }

        void ISceneSetup.OnInitialise()
        {
            Singleton<StageCoordinator>.Instance.NotifyStillLoading("InteractionManager, OnInitialise", false);
            // grab all interaction objects
            _interactions.Clear();
            _interactions.AddRange(GetComponentsInChildren<Interaction>(true));

            _interactionSOList.Clear();
            foreach (var interaction in _interactions)
            {
                if (interaction.InteractionSo == null)
                {
                    // Interactions without an asset are logged and left out of the asset list, but
                    // stay in the Interactions list.
                    Debug.Log("No SO referenced in Interaction (" + interaction.name + ") - check setup!");
                    continue;
                }

                if (interaction.InteractionSo.Interaction != interaction)
                {

                }

                _interactionSOList.AddUnique(interaction.InteractionSo);
                // Referenced assets are added too, so dependencies owned by other managers also
                // have their save data loaded before completion checks.
                _interactionSOList.AddUnique(interaction.InteractionSo.GetReferencedSOList());
            }

            LoadInteractionSaveData(_interactionSOList);
            
            for (int index = 0; index < _interactableObjectList.Count; index++)
			{
				_interactableObjectList[index].OnInitialise();
			}

            // Runs after the interactables initialise and after save data is loaded, because each
            // wrapper reads IsComplete on its dependencies here.
            InitialiseInteractionReferenceLists();
        }

        void ISceneSetup.OnStart()
        {
			for (int index = 0; index < _interactableObjectList.Count; index++)
			{
				_interactableObjectList[index].OnStart();
			}
        }

        void ISceneSetup.OnSceneSetupComplete()
        {
            // Objective callbacks are refreshed before OnSetupCompleteEvent fires and before the
            // interactables are notified.
            Singleton<ObjectiveGraph>.Instance.RefreshTaskCallbacks();
            
            if (OnSetupCompleteEvent != null)
            {
                OnSetupCompleteEvent();
            }

			for (int index = 0; index < _interactableObjectList.Count; index++)
			{
				_interactableObjectList[index].OnSceneSetupComplete();
			}
        }

        void Awake()
        {
            ((ISceneSetup)this).Register();
        }

        void OnDestroy()
        {
            if(!_applicationQuitting)
                ((ISceneSetup)this).Unregister();
        }

        void OnApplicationQuit()
        {
            _applicationQuitting = true;
        }

        /// <summary>
        /// The interaction must have an asset, which is dereferenced to set its back-reference.
        /// Neither save data nor dependency lists are set up here.
        /// </summary>
        public void Add(Interaction interaction)
        {
            if (null == interaction)
            {
                return;
            }

            _interactions.AddUnique(interaction);
            _interactionSOList.AddUnique(interaction.InteractionSo);
            interaction.InteractionSo.Interaction = interaction;
        }

        public void Remove(Interaction interaction)
        {
            if (null == interaction)
            {
                return;
            }

            _interactions.Remove(interaction);
            // The asset's back-reference to the interaction is left in place.
            _interactionSOList.Remove(interaction.InteractionSo);
        }

        /// <summary>
        /// Assets linked to a wrapper load through it so the wrapper's counter is refreshed too;
        /// unlinked assets only reload their own record.
        /// </summary>
        public static void LoadInteractionSaveData(IEnumerable<InteractionSO> interactionSOs)
        {
            foreach (var interactionSO in interactionSOs)
            {
                if (interactionSO.Interaction == null)
                {
                    interactionSO.Load();
                }
                else
                {
                    interactionSO.Interaction.LoadSaveData();
                }
            }
        }

        public void InitialiseInteractionReferenceLists()
        {
            Singleton<StageCoordinator>.Instance.NotifyStillLoading("InteractionManager, InitialiseInteractionReferenceLists", false);
           
            // Iterate once more to grab all prerequisite and inhibition lists
            foreach (var interaction in _interactions)
            {
                interaction.InitialiseInteractionReferenceLists();
            }
        }
    }
}
