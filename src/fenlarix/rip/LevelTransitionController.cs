using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>
	/// Scene-setup hook that wakes every ILevelTransitionComponent on this object, once per scene
	/// load.
	/// </summary>
	public sealed class LevelTransitionController : MonoBehaviour, ISceneSetup
	{
        private List<ILevelTransitionComponent> _levelTransitionComponents;
		// Prevents rerunning awake, init, etc if scene beacon returns false (is a scene transition in progress)
		private bool sceneSetupDone = false;
		// prevent from registering onDestroy when editor is shutting down
		// so that we don't end up with a ghost instance in the settings asset object
		private bool applicationQuitting = false;

		SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.Default; } }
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
			sceneSetupDone = false;
		}

		void ISceneSetup.OnAwake()
		{
			if (sceneSetupDone)
			{
				return;
			}

			// Components are gathered here, not in Awake, so ones added before the setup sequence
			// are included.
			OnAwake();
		}

		void ISceneSetup.OnInitialise()
		{
			if (sceneSetupDone)
			{
				return;
			}
		}

		void ISceneSetup.OnStart()
		{
			if (sceneSetupDone)
			{
				return;
			}
		}

		void ISceneSetup.OnSceneSetupComplete()
		{
			if (sceneSetupDone)
			{
				return;
			}
			// Unregisters after the first completion, so the component runs only for the load it
			// was registered in.
			sceneSetupDone = true;
			((ISceneSetup)this).Unregister();
		}
		private void Awake()
		{
			if (Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}

		void OnDestroy()
		{
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

        private void OnAwake()
        {
            _levelTransitionComponents = new List<ILevelTransitionComponent>(GetComponents<ILevelTransitionComponent>());
            for (int i = 0; i < _levelTransitionComponents.Count; i++)
            {
                _levelTransitionComponents[i].OnAwake();
            }
        }
	}
}
