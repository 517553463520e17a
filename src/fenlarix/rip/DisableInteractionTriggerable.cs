/*
 * Disables the Interaction component of each listed InteractionSO when triggered; null entries and
 * ones without an Interaction are skipped, and the result is always true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
	public sealed class DisableInteractionTriggerable : MonoBehaviour, ITriggerable {

		[SerializeField]
		private List<InteractionSO> interactionsToDisable = new List<InteractionSO>();

		bool ITriggerable.OnTrigger() {
			return DisableInteractions();
		}

		public bool DisableInteractions() {
			foreach(InteractionSO interactionSO in interactionsToDisable) {
				if(interactionSO && interactionSO.Interaction) {
					interactionSO.Interaction.enabled = false;
				}
			}
			return true;
		}
	}
}
