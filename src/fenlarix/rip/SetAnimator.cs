/*
 * Applies a set of animator controllers to characters when triggered. Each collection entry names
 * a character type and a controller; the matching character in the actor list gets its own copy of
 * that controller, and its config records the controller's GUID. Entries with missing data are
 * skipped, and every path returns true.
 */
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class SetAnimator : MonoBehaviour, ITriggerable, ICollectionHandler<AnimatorCollectionSO, AnimatorData>
	{
		[SerializeField] private AnimatorCollectionSO collection;
		public AnimatorCollectionSO Collection
		{
			get => collection;
			set
			{
				collection = value;
			}
		}

		bool TriggerSetAnimator()
		{
			if (null == Collection)
			{
				return true;
			}

			foreach (var data in Collection.Items)
			{
				SetRuntimeController(data, this.gameObject);
			}
			return true;
		}

		public static bool SetRuntimeController(AnimatorData data, GameObject context)
		{
			if (!data.Entity)
			{
				return true;
			}

			var character = Singleton<ActorList>.Instance.GetCharacterOfType(data.Entity);
			if (!character)
			{
				return true;
			}

			var animator = character.Animator;
			if (!animator)
			{
				return true;
			}

			// A fresh copy on each call keeps each character's controller apart from the shared
			// asset; a null controller clears it and stores an empty GUID.
			animator.runtimeAnimatorController = null == data.Controller ? null : Object.Instantiate(data.Controller);
			character.CharacterConfig.runtimeAnimatorControllerGUID = null == data.Controller ? string.Empty : Singleton<EntityCatalogue>.Instance.GetRuntimeAnimatorControllerGUID(data.Controller);
			return true;
		}

		/// <summary>
		/// used by the 'exit' system in a Trigger which will call this on trigger exit
		/// </summary>
		/// <returns></returns>
		bool ITriggerable.OnTrigger()
		{
			return TriggerSetAnimator();
		}
	}
}
