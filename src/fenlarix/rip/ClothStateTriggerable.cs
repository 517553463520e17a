/*
 * Turns cloth simulation on or off for the character matching entity, through its locomotion
 * component. The result is true once the character is found, even if it has no locomotion; a
 * missing entity or character gives false.
 */
using UnityEngine;

namespace fenlarix.rip {
	using Object = UnityEngine.Object;

	public sealed class ClothStateTriggerable : MonoBehaviour, ITriggerable {
		[SerializeField]
		private EntitySO entity;

		[SerializeField]
		private bool enableCloth = true;

		bool ITriggerable.OnTrigger() {
			return EnableCloth(enableCloth);
		}

		public bool EnableCloth(bool enable) {
			if(null != entity) {
				Character character = Singleton<ActorList>.Instance.GetCharacterOfType(entity);
				if(character) {
					LocomotionSimpleAgent locomotion = character.Locomotion;
					if (locomotion) {
						// toggle cloth in the locomotion class
						locomotion.EnableClothSimulation(enable);
					}
					return true;
				}
			}
			return false;
		}
	}
}
