/*
 * Parents configured items to bones of a character's animator and can later unparent them. Each
 * item resolves lazily from its EntitySO or a direct reference, and each bone is found by a Unity
 * humanoid bone, by a named transform, or by a left/right hand choice that tries the humanoid hand
 * first and then a named hand transform. The component registers with the StageCoordinator in
 * Awake. The coordinator's OnStart call runs Initialise, which attaches the startup items once,
 * and setup completion unregisters the component. Triggers and the public methods then attach or
 * detach all items, or single items by name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace fenlarix.rip
{
	/// <summary>
	/// rigs an object to a character
	/// </summary>
	public sealed class RigAttachPoints : MonoBehaviour, ISceneSetup, ITriggerable
	{
		/// <summary>
		/// Serialized settings for one item: what to attach, which bone to look up and how, the
		/// local offset and rotation under that bone, and optional animator changes to apply on
		/// attach.
		/// </summary>
		[System.Serializable]
		public sealed class RigAttachment
		{
			[SerializeField] 
			private GameObject item;
			[SerializeField] 
			private EntitySO itemSO;

            GameObject itemToAttach;

            public GameObject Item
            {
				get
                {
					// Resolution runs once and is then cached, trying the EntitySO's Root first,
					// then a new instance from itemSO, then the directly assigned item; the Unity
					// null check means a destroyed cached object is resolved again.
					if(itemToAttach == null)
                    {
						itemToAttach = itemSO?.Root;
						if (null == itemToAttach)
                        {
							itemToAttach = itemSO?.Instantiate(null);
						}
						if(null == itemToAttach)
                        {
							itemToAttach = item;
						}
					}
					return itemToAttach;
				}
			}

			public bool HasItemSO { get => itemSO != null; }

			[SerializeField]
			public string animState = string.Empty;
			[SerializeField]
			public RuntimeAnimatorController controller;
			[SerializeField]
			public BoneLookupType boneLookupMethod;
			[SerializeField]
			public BoneToAttachTo boneToAttachTo = BoneToAttachTo.TalvozaBoneRightHand;
			[SerializeField]
			public HumanBodyBones HumanBodyBoneToAttachTo = HumanBodyBones.RightHand;
			[SerializeField]
			public string nameOfBoneToAttachTo = string.Empty;
			[SerializeField]
			public Vector3 offsetPosition = Vector3.zero;
			[SerializeField]
			public Vector3 rotation = Vector3.zero;
			/// <summary>
			/// Only entries with this set are attached by Initialise; AttachAll ignores it.
			/// </summary>
			[SerializeField]
			public bool attachAtStartup = true;
		}

		[SerializeField] private EntitySO entity;
		[SerializeField]
		private List<RigAttachment> attachments = new List<RigAttachment>();
		public List<RigAttachment> Attachments => attachments;


		private Animator rigAnimator;
		private bool initialised = false;
		[SerializeField] private TriggerableBehaviour behaviourOnTrigger;
		/// <summary>
		/// Serialized but hidden; holds the current applied state that OnTrigger sets or flips.
		/// </summary>
		[SerializeField, HideInInspector] private bool attachmentsApplied;
		/// <summary>
		/// When set, DetachAll also deactivates each item.
		/// </summary>
		[SerializeField] private bool deactivateOnDetach;

		public enum BoneLookupType
		{
			TalvozaBone = 0,
			UnityHumanoidSkeleton = 1,
			BoneName = 2,
		}

		public enum BoneToAttachTo
		{
			TalvozaBoneLeftHand = 0,
			TalvozaBoneRightHand = 1,
		}

		SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.Default;
		void ISceneSetup.Register()
		{
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}

		void ISceneSetup.Unregister()
		{
			// Unity's boolean test on Instance fails for a missing or destroyed coordinator, which
			// skips the call.
			if (Singleton<StageCoordinator>.Instance)
			{
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		void ISceneSetup.OnSceneBeacon() { }
		void ISceneSetup.OnAwake() { }
		void ISceneSetup.OnInitialise() { }
		void ISceneSetup.OnStart()
		{
			Initialise();
		}

		void ISceneSetup.OnSceneSetupComplete()
		{
			((ISceneSetup)this).Unregister();
		}

		private void Awake()
		{
			if (Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}

		private void OnDestroy()
		{
			// Skipped once OnApplicationQuit has run, so quitting does not call into the
			// coordinator.
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		bool applicationQuitting = false;
		void OnApplicationQuit()
		{
			this.applicationQuitting = true;
		}

		Animator Animator
		{
			get
			{
				// The search runs again whenever the cached animator is missing or destroyed, so
				// each use after a failed search retries it.
				if(!rigAnimator)
				{
					FindAnimator();
				}
				return rigAnimator;
			}
		}

		void Initialise()
		{
			// An inactive component returns without setting initialised, so a later call retries
			// the startup attachments.
			if (!isActiveAndEnabled)
			{
				return;
			}

			if (initialised)
			{
				return;
			}

			foreach (RigAttachment rigs in attachments)
			{
				if(rigs.attachAtStartup)
				{
					Attach(rigs);
				}
			}

			initialised = true;
		}

		void FindAnimator()
		{
			// Lookup order is the animator of the ActorList character matching entity, then the
			// first Animator under this object; failures are logged rather than thrown, and
			// rigAnimator can stay null.
			Character character = null;
			if(null != entity)
            {
				character = Singleton<ActorList>.Instance.GetCharacterOfType(entity);
			}		
			if (character)
			{
				rigAnimator = character.Animator;
				if (rigAnimator == null)
				{
					var msg = string.Format("RigAttachPoints '{0}': Found character of type '{1}' in the character list but it doesn't have an animator. Falling back to animator attached to current game object (if there is one)", this.name, entity.name);
					OutputLog(msg);
				}
			}
			else
			{
				var msg = string.Format("RigAttachPoints '{0}': couldn't find required character of type '{1}' in the character list.", this.name, null != entity ? entity.name : string.Empty);
				OutputLog(msg);
			}
			
			if (rigAnimator == null)
			{
				rigAnimator = GetComponentInChildren<Animator>();
			}

			if (rigAnimator == null)
			{
				var msg = string.Format("No animator specified or attached to this character. RigAttachPoints aborting...");
				OutputLog(msg, true);
				return;
			}
		}

		Transform GetBoneTransform(RigAttachment ra)
		{
			Transform bone = null;

			// Any lookup method other than the first two falls through to the name search.
			if (ra.boneLookupMethod == BoneLookupType.TalvozaBone)
			{
				bone = GetBoneTransformFromTalvozaBone(ra.boneToAttachTo);
			}
			else if (ra.boneLookupMethod == BoneLookupType.UnityHumanoidSkeleton)
			{
				bone = GetBoneTransformFromHumanBodyBone(ra.HumanBodyBoneToAttachTo);
			}
			else
			{
				bone = GetBoneTransformFromBoneName(ra.nameOfBoneToAttachTo);
			}
			return bone;
		}

		Transform GetBoneTransformFromTalvozaBone(BoneToAttachTo attachPoint)
		{
			Transform bone = null;
			if (attachPoint == BoneToAttachTo.TalvozaBoneLeftHand)
			{
				bone = GetBoneTransformFromHumanBodyBone(HumanBodyBones.LeftHand);
			}
			else if (attachPoint == BoneToAttachTo.TalvozaBoneRightHand)
			{
				bone = GetBoneTransformFromHumanBodyBone(HumanBodyBones.RightHand);
			}

			if (bone == null) //chara anim doesn't seem to use the right hand bone, so let's find the bone transform manually!
			{
				// The fallback searches the animator's hierarchy by name, so the hands only need
				// to exist as named transforms.
				string boneName = string.Empty;
				if (attachPoint == BoneToAttachTo.TalvozaBoneLeftHand)
				{
					boneName = "Human_LeftHand";
				}
				else if (attachPoint == BoneToAttachTo.TalvozaBoneRightHand)
				{
					boneName = "Human_RightHand";
				}

				if (string.IsNullOrEmpty(boneName) == false) //bone names set?
				{
					bone = GetBoneTransformFromBoneName(boneName);
				}
			}

			if (bone == null)
			{
				var msg = string.Format("no bone found for {0}.", name);
				OutputLog(msg, true);
			}
			return bone;
		}

		Transform GetBoneTransformFromHumanBodyBone(HumanBodyBones attachPoint)
		{
			Transform bone = null;

			// Reading Animator may run FindAnimator; with no animator this logs and returns null.
			if (Animator)
			{
				bone = Animator.GetBoneTransform(attachPoint);
			}
			else
			{
				var msg = string.Format("Attempting to find a rig bone, but {0} has no animator!", name);
				OutputLog(msg, true);
			}
			return bone;
		}

		Transform GetBoneTransformFromBoneName(string attachPoint)
		{
			// DeepFind starts from the animator's transform; with no animator the ?. chain yields
			// null.
			Transform bone = Animator?.transform.DeepFind(attachPoint);
			if(null == bone)
            {
				var msg = string.Format("No transform named {0} found on gameObject {1}", attachPoint, Animator?.gameObject.name);
				OutputLog(msg, true);
			}

			return bone;
		}

		void Attach(GameObject objectToAttach)
		{
			bool success = false;
			// Every entry whose resolved Item is this object is attached, so duplicates all run;
			// reading Item may first resolve or create each entry's object.
			foreach (RigAttachment ra in attachments)
			{
				if (ra.Item == objectToAttach)
				{
					success = true;
					Attach(ra);
				}
			}

			if (!success)
			{
				var msg = string.Format("RigAttachPoints '{0}': Attempting to attach an object to a rig bone but object '{1}' isn't in the attachments list.", name, objectToAttach.name);
				OutputLog(msg, true);
			}
		}

		bool Attach(RigAttachment ra)
		{
			if (null == ra || null == ra.Item)
			{
				return false;
			}

			Transform bone = GetBoneTransform(ra);
			if (bone)
			{
				var msg = string.Format("RigAttachPoints '{0}': Attaching '{1}', to '{2}' !", name, ra.Item.name, bone.transform.name);
				OutputLog(msg);
				// Parenting happens before the local offset and rotation are set, so both are
				// measured from the bone.
				ra.Item.transform.SetParent(bone.transform);
				ra.Item.transform.localPosition = ra.offsetPosition;
				ra.Item.transform.localEulerAngles = ra.rotation;
				// If the attached item has an animator, trigger it
				TriggerAnim(ra);
				return true;
			}
			else
			{
				var msg = string.Format("RigAttachPoints '{0}' attempted to attach object '{1}' to entity '{2}' the requested bone cannot be found!", name, ra?.Item?.name, Animator?.name);
				OutputLog(msg, true);
			}
			return false;
		}

		void TriggerAnim(RigAttachment ra)
		{		
			Animator attachAnimator = ra.Item.GetComponentInChildren<Animator>();
			if (attachAnimator)
			{
				// The controller is swapped before the trigger is set, so the trigger goes to the
				// new controller.
				if (ra.controller)
				{
					attachAnimator.runtimeAnimatorController = ra.controller;
				}
				if (false == string.IsNullOrEmpty(ra.animState) && null != ra.Item)
				{
					attachAnimator.SetTrigger(ra.animState);
				}
			}
		}

		bool Detach(RigAttachment ra)
		{
			if (null == ra || null == ra.Item)
			{
				return false;
			}

			Transform bone = GetBoneTransform(ra);
			if (bone)
			{
				// Only an item currently parented to this entry's bone is unparented; a found bone
				// still counts as success when the item is elsewhere.
				if (bone == ra.Item.transform.parent)
				{
					Detach(ra.Item);
				} // else, this ra is on a different bone
				return true;
			}
			else
			{
				var msg = string.Format("RigAttachPoints '{0}': Attempting to detach an object from a rig bone but the requested bone '{1}' cannot be found!", name, ra.boneToAttachTo.ToString());
				OutputLog(msg, true);
			}
			return false;
		}

		void Detach(GameObject objectToRemove)
		{
			// Reads the current parent's name, so the object must already have a parent;
			// Detach(RigAttachment) calls this only after checking that.
			var msg = string.Format("RigAttachPoints '{0}': Detaching '{1}', from '{2}' !", name, objectToRemove.name, objectToRemove.transform.parent.name);
			OutputLog(msg);
			objectToRemove.transform.SetParent(null);
		}

		RigAttachment GetAttachmentFromObjectName(string name)
		{
			foreach (RigAttachment ra in attachments)
			{
				// Reading Item resolves each entry in turn, which can create its object from
				// itemSO before the name is compared; the first name match is returned.
				if (!ra.Item) { continue; }
				if( ra.Item.name == name)
				{
					return ra;
				}
			}
			return null;
		}

		public void AttachAll()
		{
			Initialise();
			// Attaches every entry regardless of attachAtStartup, after Initialise may already
			// have attached the startup ones; attaching again just re-parents the item and resets
			// its offset.
			foreach (RigAttachment ra in attachments)
			{
				Attach(ra);
				// Activate it
				if (ra.Item)
				{
					// Items are activated even when attaching failed.
					ra.Item.SetActive(true);
				}
			}
			attachmentsApplied = true;
		}

		public void DetachAll()
		{
			Initialise();
			foreach (RigAttachment ra in attachments)
			{
				Detach(ra);
				// Deactivate it
				if (deactivateOnDetach && ra.Item)
				{
					ra.Item.SetActive(false);
				}
			}
			attachmentsApplied = false;
		}

		public void Attach(string objectName )	//with animation
		{
			Initialise();
			// An unknown name gives a null entry, which Attach(RigAttachment) rejects by returning
			// false.
			if( false == Attach(GetAttachmentFromObjectName(objectName)))
			{
				var msg = string.Format("RigAttachPoints '{0}': Attempting to attach an object but the specified item '{1}' is not in our attachments list.", name, objectName);
				OutputLog(msg, true);
			}
		}

		public void Detach(string objectName )	//without animation
		{
			Initialise();
			if( false == Detach(GetAttachmentFromObjectName( objectName )))
			{
				var msg = string.Format("RigAttachPoints '{0}': Attempting to detach an object but the specified item '{1}' is not in our attachments list.", name, objectName);
				OutputLog(msg );
			}
		}

		void OutputLog(string msg, bool makeAssert = false)
		{
			var logMsg = string.Format("{0}, {1}: {2}", gameObject.scene.name, gameObject.name, msg);
			if (!makeAssert) { Debug.Log(logMsg); }
		}

		#region interface implementations
		/// <summary>
		/// used by the 'exit' system in a Trigger which will call this on trigger exit
		/// </summary>
		/// <returns></returns>
		bool ITriggerable.OnTrigger()
		{
            // The stored flag is updated first and then enforced, so Toggle turns an applied state
            // into DetachAll and the reverse; an unmatched value leaves the flag unchanged and
            // re-applies it.
            switch (behaviourOnTrigger)
            {
				case TriggerableBehaviour.ApplyAttachmentSettings:
					attachmentsApplied = true;
					break;
				case TriggerableBehaviour.RemoveAttachmentSettings:
					attachmentsApplied = false;
					break;
				case TriggerableBehaviour.ToggleAttachmentSettings:
					attachmentsApplied = !attachmentsApplied;
					break;
			}
			if (attachmentsApplied)
			{
				AttachAll();
			}
			else
			{
				DetachAll();
			}
			return true;
		}
		#endregion

		[System.Serializable]
		public enum TriggerableBehaviour
		{
			ApplyAttachmentSettings,
			RemoveAttachmentSettings,
			ToggleAttachmentSettings,
		}
	}
}
