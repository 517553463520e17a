using System;
using UnityEngine;

namespace fenlarix.rip
{
	// Token: 0x0200122B RID: 4651
	[Obsolete("LevelTransition is deprecated, use LevelTransitionAdditive instead!")]
	[RequireComponent(typeof(InteractableObject))]
	public sealed class LevelTransition : MonoBehaviour, IInteraction
	{
		// Token: 0x17001B74 RID: 7028
		// (get) Token: 0x0600917C RID: 37244 RVA: 0x0003FB06 File Offset: 0x0003DD06
		Interaction IInteraction.Wrapper
		{
			// Interaction wrapper created in Awake by InteractionHelpers; serialized but hidden in
			// the Inspector.
			get
			{
				return this.wrapper;
			}
			set
			{
				this.wrapper = value;
			}
		}

		// Token: 0x17001B75 RID: 7029
		// (get) Token: 0x0600917F RID: 37247 RVA: 0x00040AC1 File Offset: 0x0003ECC1
		InteractionTrigger IInteraction.TriggerType
		{
			get
			{
				// Always reports StartOnTargetReached, so the CheckStart calls for other triggers
				// are expected to fail.
				return InteractionTrigger.StartOnTargetReached;
			}
		}

		// Token: 0x17001B76 RID: 7030
		// (get) Token: 0x06009180 RID: 37248 RVA: 0x0003DA42 File Offset: 0x0003BC42
		bool IInteraction.BlockingMovement
		{
			get
			{
				return false;
			}
		}

		// Token: 0x17001B77 RID: 7031
		// (get) Token: 0x06009181 RID: 37249 RVA: 0x00002B0D File Offset: 0x00000D0D
		bool IInteraction.Active
		{
			// Always active, so the trigger can fire every time it is reached.
			get
			{
				return true;
			}
		}

		// Token: 0x17001B78 RID: 7032
		// (get) Token: 0x06009182 RID: 37250 RVA: 0x0003DA42 File Offset: 0x0003BC42
		bool IInteraction.Running
		{
			get
			{
				return false;
			}
		}

		// Token: 0x140000EB RID: 235
		// (add) Token: 0x06009183 RID: 37251 RVA: 0x000043D9 File Offset: 0x000025D9
		// (remove) Token: 0x06009184 RID: 37252 RVA: 0x000043E2 File Offset: 0x000025E2
		public event InteractionStarted OnInteractionStarted;

		// Token: 0x140000EC RID: 236
		// (add) Token: 0x06009185 RID: 37253 RVA: 0x0004044C File Offset: 0x0003E64C
		// (remove) Token: 0x06009186 RID: 37254 RVA: 0x000043E2 File Offset: 0x000025E2
		public event InteractionEnded OnInteractionEnded
		{
			// Add and remove do nothing, so subscribers to this event are never called.
			add
			{
			}
			remove
			{
			}
		}

		// Token: 0x140000ED RID: 237
		// (add) Token: 0x06009187 RID: 37255 RVA: 0x000043E2 File Offset: 0x000025E2
		// (remove) Token: 0x06009188 RID: 37256 RVA: 0x000043E2 File Offset: 0x000025E2
		public event InteractionExited OnInteractionExited
		{
			add
			{
			}
			remove
			{
			}
		}

		// Token: 0x06009189 RID: 37257 RVA: 0x00040AC6 File Offset: 0x0003ECC6
		bool IInteraction.OnTargetReached(GameObject other)
		{
			// CheckStart must pass before StartInteraction runs, so only a matching trigger starts
			// the load.
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTargetReached) && this.StartInteraction();
		}

		// Token: 0x0600918A RID: 37258 RVA: 0x00040AD9 File Offset: 0x0003ECD9
		bool IInteraction.OnTriggerEnter(GameObject other)
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTouch) && this.StartInteraction();
		}

		// Token: 0x0600918B RID: 37259 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnTriggerExit(GameObject other)
		{
		}

		// Token: 0x0600918C RID: 37260 RVA: 0x00040AEC File Offset: 0x0003ECEC
		bool IInteraction.OnUISelect()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI) && this.StartInteraction();
		}

		// Token: 0x0600918D RID: 37261 RVA: 0x00040AFF File Offset: 0x0003ECFF
		bool IInteraction.OnAutoStart()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart) && this.StartInteraction();
		}

		// Token: 0x0600918E RID: 37262 RVA: 0x00040B12 File Offset: 0x0003ED12
		bool IInteraction.OnStartOnly()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly) && this.StartInteraction();
		}

		// Token: 0x0600918F RID: 37263 RVA: 0x00040B25 File Offset: 0x0003ED25
		bool IInteraction.OnCustomStart()
		{
			return InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart) && this.StartInteraction();
		}

		// Token: 0x06009190 RID: 37264 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnAggregateStart(IInteraction aggregate)
		{
		}

		// Token: 0x06009191 RID: 37265 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnAggregateEnd(IInteraction aggregate)
		{
		}

		// Token: 0x06009192 RID: 37266 RVA: 0x000043E2 File Offset: 0x000025E2
		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
		{
		}

		// Token: 0x06009195 RID: 37269 RVA: 0x000043E2 File Offset: 0x000025E2
		private void Awake()
		{
			// Wrapper must exist before anything reads IInteraction.Wrapper.
			InteractionHelpers.CreateInteractionWrapper(this);
		}

		// Token: 0x06009196 RID: 37270 RVA: 0x0008775C File Offset: 0x0008595C
		public void OnAwake()
		{
		}

		// Token: 0x06009197 RID: 37271 RVA: 0x0008775C File Offset: 0x0008595C
		public void OnInitialise()
		{
		}

		// Token: 0x06009198 RID: 37272 RVA: 0x0008775C File Offset: 0x0008595C
		public void OnStart()
		{
		}

		// Token: 0x06009199 RID: 37273 RVA: 0x00087760 File Offset: 0x00085960
		private bool StartInteraction()
		{
			// Expects a SceneLoader in the loaded scenes; the result is used without a null check.
			SceneLoader sceneLoader = UnityEngine.Object.FindObjectOfType<SceneLoader>();
			sceneLoader.InitiateLoadOfNextLevel(this.LevelToLoad);
			// HUD exit follows the load request, and listeners hear of the start only after both.
			Singleton<HUD>.Instance.OnSceneExit();
			if (this.OnInteractionStarted != null)
			{
				this.OnInteractionStarted(this);
			}
			return true;
		}

		// Token: 0x04007F1D RID: 32541
		public ELevel LevelToLoad;

		// Token: 0x04007F1E RID: 32542
		[SerializeField]
		[HideInInspector]
		private Interaction wrapper;
	}
}
