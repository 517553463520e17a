/*
 * Time-of-day asset whose ApplyAudioState fires the AkState component on its assigned prefab, when
 * both the prefab and the component exist.
 */
namespace fenlarix.rip
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "TimeOfDaySO", menuName = "Scriptable Objects/Scene/Time of Day", order = 1)]
	public sealed class TimeOfDaySO : ScriptableObject
	{
		[SerializeField] private GameObject AkTimeOfDayPrefab;

		public void ApplyAudioState()
		{

			if(AkTimeOfDayPrefab)
			{
				var akState = AkTimeOfDayPrefab.GetComponent<AkState>();
				akState?.HandleEvent(null);
			}
		}
	}
}
