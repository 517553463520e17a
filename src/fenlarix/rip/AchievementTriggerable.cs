/*
 * When triggered, either reports a stat change or unlocks an achievement through
 * AchievementTracker, chosen by isStat; an empty tag makes the trigger report failure without
 * calling the tracker.
 */
using UnityEngine;

namespace fenlarix.rip {
	public class AchievementTriggerable : MonoBehaviour, ITriggerable {
		[SerializeField]
		private string achievementTag;

		[SerializeField]
		private bool isStat;

		[SerializeField]
		private int value;

		bool ITriggerable.OnTrigger() {
			return UpdateAchievement();
		}

		private bool UpdateAchievement() {
			if(string.IsNullOrEmpty(achievementTag)) {
				return false;
			}

			if(isStat) {
				AchievementTracker.UpdateStat(achievementTag, value);
			} else {
				AchievementTracker.UnlockAchievement(achievementTag);
			}
			return true;
		}
	}
}
