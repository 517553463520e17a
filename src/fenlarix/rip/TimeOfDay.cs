/*
 * Keeps, for each time-of-day asset, the spawn point collections and trigger lists to use, and
 * applies them during scene setup. Awake indexes the serialized collection into a dictionary keyed
 * by the asset. OnInitialise reads the coordinator's current value and calls UpdateTimeOfDay. On a
 * change or on the first call, that clears the markers of spawn points the new entry no longer
 * uses and sets a pending flag. OnStart then runs ApplyTimeOfDay, which consumes the flag to fire
 * start triggers, audio state, spawn markers and entities, and end triggers.
 */
namespace fenlarix.rip
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Equality and hashing use only the timeOfDay asset; the three lists play no part.
	/// </summary>
	[Serializable]
	public sealed class TimeOfDayData : IData<TimeOfDayData>, IEquatable<TimeOfDayData>
	{
		public TimeOfDaySO timeOfDay;
		public List<SpawnPointCollectionSO> spawnPoints = new List<SpawnPointCollectionSO>();
		public List<MonoBehaviour> triggerEventsOnStart = new List<MonoBehaviour>();
		public List<MonoBehaviour> triggerEventsOnEnd = new List<MonoBehaviour>();

		public static bool operator ==(TimeOfDayData obj1, TimeOfDayData obj2)
		{
			if(ReferenceEquals(obj1, obj2))
			{
				return true;
			}

			if(ReferenceEquals(obj1, null))
			{
				return false;
			}

			if(ReferenceEquals(obj2, null))
			{
				return false;
			}

			return obj1.timeOfDay == obj2.timeOfDay;
		}

		public static bool operator !=(TimeOfDayData obj1, TimeOfDayData obj2)
		{
			return !(obj1 == obj2);
		}

		public override int GetHashCode()
		{
			return timeOfDay.GetHashCode();
		}

		public bool Equals(TimeOfDayData other)
		{
			return timeOfDay == other.timeOfDay;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj))
			{
				return false;
			}

			if(ReferenceEquals(this, obj))
			{
				return true;
			}

			// The type check comes first so an unrelated object never reaches the cast.
			return obj.GetType() == GetType() && Equals((TimeOfDayData)obj);
		}
	}

	public sealed class TimeOfDay : MonoBehaviour, ISceneSetup
	{
		[SerializeField] private TimeOfDaySO currentTimeOfDay;
		[SerializeField] private TimeOfDaySO lastKnownTimeOfDay;
		private bool sceneSetupDone;
		private bool applicationQuitting;
		private bool timeOfDayNeedsApplying;

		/// <summary>
		/// Maps each asset to its entry and is rebuilt from collection in every Awake.
		/// </summary>
		private readonly Dictionary<TimeOfDaySO, TimeOfDayData> data = new Dictionary<TimeOfDaySO, TimeOfDayData>();

		[SerializeField] private List<TimeOfDayData> collection = new List<TimeOfDayData>();
		/// <summary>
		/// Lets the first UpdateTimeOfDay proceed even when lastKnownTimeOfDay, restored by
		/// serialization, already equals the current value.
		/// </summary>
		private bool firstInitialisation = true;

		public void UpdateTimeOfDay(bool debug = false)
		{
			var instance = StageCoordinator.Instance;

			if(instance)
			{
				currentTimeOfDay = instance.TimeOfDay;
			}

			// With no value from the coordinator, the first entry in collection acts as the
			// default.
			if(!currentTimeOfDay && collection.Count > 0)
			{
				currentTimeOfDay = collection[0].timeOfDay;
			}

			// return silently when we haven't selected a valid time of day
			if(null == currentTimeOfDay || (lastKnownTimeOfDay == currentTimeOfDay && !firstInitialisation))
			{
				return;
			}

			// An asset with no entry changes nothing, not even lastKnownTimeOfDay, so a later call
			// retries the transition.
			if(!data.TryGetValue(currentTimeOfDay, out var timeOfDayData))
			{
				return;
			}

			// Example: moving from an entry with spawn sets A and B to one with B and C clears
			// only A's markers.
			if(lastKnownTimeOfDay && data.TryGetValue(lastKnownTimeOfDay, out var previousTimeOfDayData))
			{
				foreach(var spawnPointCollectionSO in previousTimeOfDayData.spawnPoints)
				{
					// only clear markers if the next time of day is not referencing the spawn point
					if(!timeOfDayData.spawnPoints.Contains(spawnPointCollectionSO))
					{
						spawnPointCollectionSO?.SpawnPoint?.ClearMarkers();
					}
				}
			}

			// real ToD transitions must be applied on the next StageSetup
			timeOfDayNeedsApplying = true;
			firstInitialisation = false;
			lastKnownTimeOfDay = currentTimeOfDay;
		}

		private void ApplyTimeOfDay()
		{
			if(!timeOfDayNeedsApplying)
			{
				return;
			}

			// The flag is cleared before the lookup, so one pending update is consumed at most
			// once even when the lookup fails.
			timeOfDayNeedsApplying = false;

			// exit silently when we haven't selected a valid time of day
			if(!currentTimeOfDay || !data.TryGetValue(currentTimeOfDay, out var timeOfDayData))
			{
				return;
			}

			Triggerable.TriggerEvents(timeOfDayData.triggerEventsOnStart);

			currentTimeOfDay.ApplyAudioState();

			foreach(var spawnPointCollectionSO in timeOfDayData.spawnPoints)
			{
				var spawnPoint = spawnPointCollectionSO?.SpawnPoint;

				// Collections whose SpawnPoint is missing are skipped.
				if(spawnPoint)
				{
					spawnPoint.InitialiseMarkers();
					spawnPoint.SummonEntities();
				}
			}

			Triggerable.TriggerEvents(timeOfDayData.triggerEventsOnEnd);
		}

		private void Reset()
		{
			// When the component is reset in the editor, it moves the object to the world origin
			// with no rotation.
			transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
		}

		#region ISceneSetup

		SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.PreTimeOfDay;

		void ISceneSetup.Register()
		{
			StageCoordinator.Instance?.RegisterSceneSetupInterface(this);
		}

		void ISceneSetup.Unregister()
		{
			StageCoordinator.Instance?.UnregisterSceneSetupInterface(this);
		}

		void ISceneSetup.OnSceneBeacon() { }
		void ISceneSetup.OnAwake() { }

		void ISceneSetup.OnInitialise()
		{
			// This may be null when there is no coordinator; UpdateTimeOfDay then falls back to
			// collection.
			currentTimeOfDay = StageCoordinator.Instance?.TimeOfDay;

			UpdateTimeOfDay();
		}

		void ISceneSetup.OnStart()
		{
			ApplyTimeOfDay();
		}

		void ISceneSetup.OnSceneSetupComplete()
		{
			sceneSetupDone = true;
		}

		#endregion

		#region Lifetime Functions

		private void Awake()
		{
			// Registers only in play mode and only before setup has completed.
			if(!sceneSetupDone && Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}

			data.Clear();

			foreach(var timeOfDayData in collection)
			{
				// Dictionary.Add throws on a repeated asset, so each entry needs a distinct
				// timeOfDay.
				data.Add(timeOfDayData.timeOfDay, timeOfDayData);
			}
		}

		private void OnDestroy()
		{
			// Unregisters only in play mode, and not once the application is quitting.
			if(!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		private void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

		#endregion
	}
}
