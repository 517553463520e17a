/*
 * Trigger response that sets or pops the stage coordinator's time of day, returning false when it
 * cannot act.
 */
namespace fenlarix.rip
{
	using UnityEngine;

	public sealed class TimeOfDayTriggerable : MonoBehaviour, ITriggerable
	{
		[SerializeField] private TimeOfDaySO timeOfDay;
		
		[Tooltip("By default time of day update will be applied on next level load. Set to true to trigger time of day transition immediately.")]
		[SerializeField] private bool applyOnTrigger;
		[SerializeField] private bool pushState;
		[SerializeField] private bool popState;

		#region ITriggerable

		bool ITriggerable.OnTrigger()
		{
			// An asset is required only for setting; popping ignores it.
			if (!timeOfDay && !popState)
			{
				return false;
			}

			var instance = StageCoordinator.Instance;

			if (!instance)
			{
				return false;
			}

			// popState wins over pushState when both are set.
			if(!popState)
			{				
				instance.SetTimeOfDay(timeOfDay, applyOnTrigger, pushState);
			}
			else
			{
				instance.PopTimeOfDay(applyOnTrigger);
			}
			
			return true;
		}

		#endregion
	}
}
