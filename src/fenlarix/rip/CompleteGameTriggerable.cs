/*
 * Marks the game as complete in GameState when triggered, always reporting success.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class CompleteGameTriggerable : MonoBehaviour, ITriggerable {
		bool ITriggerable.OnTrigger() {
			return CompleteGame();
		}

		public bool CompleteGame() {
			GameState.GameComplete = true;
			return true;
		}
	}
}
