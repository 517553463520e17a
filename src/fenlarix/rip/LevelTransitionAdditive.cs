using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fenlarix.rip
{
	// Token: 0x020009F6 RID: 2550
	[Serializable]
	public sealed class SceneLoadData
	{
		// Token: 0x04004947 RID: 18759
		public string sceneToLoad;

		// Token: 0x04004948 RID: 18760
		public bool setActiveScene;

		// Token: 0x04004949 RID: 18761
		public bool levelIsExclusive = true;

		// Token: 0x0400494A RID: 18762
		public FadeOut.FadeType fadeStyle = FadeOut.FadeType.OutToBlack;
	}
}

namespace fenlarix.rip
{
	// Token: 0x020009F8 RID: 2552
	[RequireComponent(typeof(InteractableObject))]
	[ExecuteInEditMode]
	public sealed class LevelTransitionAdditive : MonoBehaviour, IInteraction, ISceneSetup
	{
		// Token: 0x170010B6 RID: 4278
		// (get) Token: 0x06005A96 RID: 23190 RVA: 0x001A59F1 File Offset: 0x001A3BF1
		public bool RunAgainThisLoad
		{
			get
			{
				// Start-only triggers, and triggers set to run once per load, are allowed only
				// while completeThisLoad is still 0; other triggers can fire again.
				return (this.startOn != InteractionTrigger.StartOnStartOnly && !this.runOncePerLoad) || this.completeThisLoad < 1;
			}
		}

		// Token: 0x06005A98 RID: 23192 RVA: 0x001A5A1A File Offset: 0x001A3C1A
		private void Awake()
		{
			// ExecuteInEditMode means Awake also runs in the editor; registering only in play mode
			// keeps edit-time instances out of StageCoordinator.
			InteractionHelpers.CreateInteractionWrapper(this);
			if (Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}

		// Token: 0x06005AA0 RID: 23200 RVA: 0x000043E2 File Offset: 0x000025E2
		public void OnAwake()
		{
		}

		// Token: 0x06005AA1 RID: 23201 RVA: 0x000043E2 File Offset: 0x000025E2
		public void OnInitialise()
		{
		}

		// Token: 0x06005AA2 RID: 23202 RVA: 0x000043E2 File Offset: 0x000025E2
		public void OnStart()
		{
		}

		// Token: 0x170010B7 RID: 4279
		// (get) Token: 0x06005AAC RID: 23212 RVA: 0x000428E3 File Offset: 0x00040AE3
		// (set) Token: 0x06005AAD RID: 23213 RVA: 0x000428EB File Offset: 0x00040AEB
		Interaction IInteraction.Wrapper
		{
			get
			{
				return this.wrapper;
			}
			set
			{
				this.wrapper = value;
			}
		}

		// Token: 0x170010B8 RID: 4280
		// (get) Token: 0x06005AAE RID: 23214 RVA: 0x001A629F File Offset: 0x001A449F
		InteractionTrigger IInteraction.TriggerType
		{
			get
			{
				return this.startOn;
			}
		}

		// Token: 0x170010B9 RID: 4281
		// (get) Token: 0x06005AAF RID: 23215 RVA: 0x0003DA42 File Offset: 0x0003BC42
		bool IInteraction.BlockingMovement
		{
			get
			{
				return false;
			}
		}

		// Token: 0x170010BA RID: 4282
		// (get) Token: 0x06005AB0 RID: 23216 RVA: 0x00002B0D File Offset: 0x00000D0D
		bool IInteraction.Active
		{
			get
			{
				return true;
			}
		}

		// Token: 0x170010BB RID: 4283
		// (get) Token: 0x06005AB1 RID: 23217 RVA: 0x001A62A7 File Offset: 0x001A44A7
		bool IInteraction.Running
		{
			get
			{
				return this.isRunning;
			}
		}

		// Token: 0x140000F2 RID: 242
		// (add) Token: 0x06005AB2 RID: 23218 RVA: 0x001A62B0 File Offset: 0x001A44B0
		// (remove) Token: 0x06005AB3 RID: 23219 RVA: 0x001A62E8 File Offset: 0x001A44E8
		public event InteractionStarted OnInteractionStarted;

		// Token: 0x140000F3 RID: 243
		// (add) Token: 0x06005AB4 RID: 23220 RVA: 0x001A6320 File Offset: 0x001A4520
		// (remove) Token: 0x06005AB5 RID: 23221 RVA: 0x001A6358 File Offset: 0x001A4558
		public event InteractionEnded OnInteractionEnded;

		// Token: 0x140000F4 RID: 244
		// (add) Token: 0x06005AB6 RID: 23222 RVA: 0x000043E2 File Offset: 0x000025E2
		// (remove) Token: 0x06005AB7 RID: 23223 RVA: 0x000043E2 File Offset: 0x000025E2
		public event InteractionExited OnInteractionExited
		{
			add
			{
			}
			remove
			{
			}
		}

		// Token: 0x06005AB8 RID: 23224 RVA: 0x001A6390 File Offset: 0x001A4590
		public void TriggerSpecificSceneLoad(string levelToLoad, bool levelExclusive, FadeOut.FadeType fadeStyle)
		{
			// Direct load that skips RunAgainThisLoad and scenesToLoad, using only the given scene
			// and this trigger's spawn point.
			this.isRunning = true;
			Singleton<SceneLoaderAdditive>.Instance.RequestSceneLoad(levelToLoad, this.spawnPointToUse, levelExclusive, fadeStyle);
		}

		// Token: 0x06005AB9 RID: 23225 RVA: 0x001A63AC File Offset: 0x001A45AC
		private bool StartInteraction()
		{
			if (!this.RunAgainThisLoad)
			{
				return false;
			}
			// Marked running before CheckLoadedStatus, which returns true at once when not running
			// and so would skip TriggerSceneLoad.
			this.isRunning = true;
			if (!this.CheckLoadedStatus())
			{
				this.TriggerSceneLoad();
			}
			if (this.OnInteractionStarted != null)
			{
				this.OnInteractionStarted(this);
			}
			// Normally true, but false if TriggerSceneLoad ended the interaction straight away
			// because a scene was exclusive.
			return this.isRunning;
		}

		// Token: 0x06005ABA RID: 23226 RVA: 0x001A63FC File Offset: 0x001A45FC
		private void InteractionEnded()
		{
			// Guards against counting a completion twice, e.g. from the delayed Invoke and an
			// exclusive load.
			if (!this.isRunning)
			{
				return;
			}
			// Raises completeThisLoad from 0, which blocks start-only and once-per-load triggers
			// for the rest of this load.
			this.completeThisLoad++;
			this.isRunning = false;
			if (this.OnInteractionEnded != null)
			{
				this.OnInteractionEnded(this);
			}
		}

		// Token: 0x06005ABB RID: 23227 RVA: 0x001A6430 File Offset: 0x001A4630
		public void TriggerSceneLoad()
		{
			SceneLoaderAdditive instance = Singleton<SceneLoaderAdditive>.Instance;
			bool flag = false;
			// Entries with no scene name are skipped for loading but still count toward the
			// exclusive flag.
			foreach (SceneLoadData data in this.scenesToLoad)
			{
				if (!string.IsNullOrEmpty(data.sceneToLoad))
				{
					instance.RequestSceneLoad(data, this.spawnPointToUse);
				}
				flag |= data.levelIsExclusive;
			}
			// With any exclusive scene, the interaction ends now rather than waiting to see the
			// scenes loaded.
			if (flag)
			{
				this.InteractionEnded();
			}
		}

		// Token: 0x06005ABC RID: 23228 RVA: 0x001A6488 File Offset: 0x001A4688
		private bool CheckLoadedStatus()
		{
			bool flag = true;
			// When not running there is nothing to wait for, so this counts as loaded.
			if (!((IInteraction)this).Running)
			{
				return flag;
			}
			foreach (SceneLoadData sceneLoadData in this.scenesToLoad)
			{
				if (!string.IsNullOrEmpty(sceneLoadData.sceneToLoad))
				{
					Scene sceneByName = SceneManager.GetSceneByName(sceneLoadData.sceneToLoad);
					// Every named scene must be loaded; with no named scenes the result stays
					// true.
					flag &= sceneByName.isLoaded;
				}
			}
			if (flag)
			{
				// InteractionEnded is called by name, so renaming that method breaks this call
				// silently. The 0.016 s delay is about one frame at 60 fps.
				base.Invoke("InteractionEnded", 0.016f);
			}
			return flag;
		}

		// Token: 0x06005ABD RID: 23229 RVA: 0x001A64FA File Offset: 0x001A46FA
		bool IInteraction.OnTargetReached(GameObject other)
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTargetReached) && this.StartInteraction();
		}

		// Token: 0x06005ABE RID: 23230 RVA: 0x001A6510 File Offset: 0x001A4710
		bool IInteraction.OnTriggerEnter(GameObject other)
		{
			// Touch starts skip CheckStart and RunAgainThisLoad; only the leader character can
			// fire, and never while a load is running.
			if (this.isRunning)
			{
				return false;
			}
			Character componentInParent = other.GetComponentInParent<Character>();
			if (componentInParent)
			{
				Character leader = Singleton<ActorList>.Instance.Leader;
				if (leader && leader == componentInParent)
				{
					this.isRunning = true;
					this.TriggerSceneLoad();
					return true;
				}
			}
			return false;
		}

		// Token: 0x06005ABF RID: 23231 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnTriggerExit(GameObject other)
		{
		}

		// Token: 0x06005AC0 RID: 23232 RVA: 0x001A6555 File Offset: 0x001A4755
		bool IInteraction.OnUISelect()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI) && this.StartInteraction();
		}

		// Token: 0x06005AC1 RID: 23233 RVA: 0x001A6568 File Offset: 0x001A4768
		bool IInteraction.OnAutoStart()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart) && this.StartInteraction();
		}

		// Token: 0x06005AC2 RID: 23234 RVA: 0x001A657B File Offset: 0x001A477B
		bool IInteraction.OnStartOnly()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly) && this.StartInteraction();
		}

		// Token: 0x06005AC3 RID: 23235 RVA: 0x001A658E File Offset: 0x001A478E
		bool IInteraction.OnCustomStart()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart) && this.StartInteraction();
		}

		// Token: 0x06005AC4 RID: 23236 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnAggregateStart(IInteraction aggregate)
		{
		}

		// Token: 0x06005AC5 RID: 23237 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnAggregateEnd(IInteraction aggregate)
		{
		}

		// Token: 0x06005AC6 RID: 23238 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
		{
		}

		// Token: 0x170010BC RID: 4284
		// (get) Token: 0x06005AC8 RID: 23240 RVA: 0x0003DA42 File Offset: 0x0003BC42
		SceneSetupPriority ISceneSetup.Priority
		{
			get
			{
				return SceneSetupPriority.Default;
			}
		}

		// Token: 0x06005AC9 RID: 23241 RVA: 0x001A65A1 File Offset: 0x001A47A1
		void ISceneSetup.Register()
		{
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}

		// Token: 0x06005ACA RID: 23242 RVA: 0x001A65AE File Offset: 0x001A47AE
		void ISceneSetup.Unregister()
		{
			if (Singleton<StageCoordinator>.Instance)
			{
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		// Token: 0x06005ACB RID: 23243 RVA: 0x000043E2 File Offset: 0x000025E2
		void ISceneSetup.OnSceneBeacon()
		{
		}

		// Token: 0x06005ACC RID: 23244 RVA: 0x000043E2 File Offset: 0x000025E2
		void ISceneSetup.OnAwake()
		{
		}

		// Token: 0x06005ACD RID: 23245 RVA: 0x000043E2 File Offset: 0x000025E2
		void ISceneSetup.OnInitialise()
		{
		}

		// Token: 0x06005ACE RID: 23246 RVA: 0x000043E2 File Offset: 0x000025E2
		void ISceneSetup.OnStart()
		{
		}

		// Token: 0x06005ACF RID: 23247 RVA: 0x001A6457 File Offset: 0x001A4657
		void ISceneSetup.OnSceneSetupComplete()
		{
			// Once a scene is set up, a transition left running from before is ended when its
			// scenes report loaded.
			this.CheckLoadedStatus();
		}

		// Token: 0x06005AD1 RID: 23249 RVA: 0x001A65E0 File Offset: 0x001A47E0
		private void OnDestroy()
		{
			// Skips unregistering during quit and in edit mode, where the StageCoordinator
			// singleton may be gone or was never used.
			if (!this.applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		// Token: 0x06005AD3 RID: 23251 RVA: 0x001A65FF File Offset: 0x001A47FF
		private void OnApplicationQuit()
		{
			this.applicationQuitting = true;
		}

		// Token: 0x04004959 RID: 18777
		public string spawnPointToUse;

		// Token: 0x0400495A RID: 18778
		public SceneLoadData[] scenesToLoad;

		// Token: 0x0400495F RID: 18783
		[SerializeField]
		[HideInInspector]
		private Interaction wrapper;

		// Token: 0x04004960 RID: 18784
		private int completeThisLoad;

		// Token: 0x04004961 RID: 18785
		[SerializeField]
		private bool runOncePerLoad;

		// Token: 0x04004962 RID: 18786
		public InteractionTrigger startOn;

		// Token: 0x04004963 RID: 18787
		private bool isRunning;

		// Token: 0x04004964 RID: 18788
		private bool applicationQuitting;
	}
}
