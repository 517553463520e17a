/*
 * Holds a spawn-point collection and passes it to SpawnCharacters whenever Collection is assigned
 * or RefreshCharacterSpawns runs. Two static helpers support spawning: GetEntity reads the entity
 * asset from a prefab, and Spiral yields ground offsets around an origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class CharacterTestSpawnAll : MonoBehaviour, ICollectionHandler<SpawnPointCollectionSO, SpawnPointData>
	{
		SpawnPointCollectionSO spawnPointCollectionSO = null;
		public SpawnPointCollectionSO Collection
		{
			get { return spawnPointCollectionSO; }
			set
			{
				spawnPointCollectionSO = value;
				SpawnCharacters(spawnPointCollectionSO);
			}
		}

		public SpawnPointCollectionSO RefreshCharacterSpawns()
		{
			spawnPointCollectionSO = FindCharacters();
			SpawnCharacters(spawnPointCollectionSO);
			return spawnPointCollectionSO;
		}
		public SpawnPointCollectionSO ClearCharacterSpawns()
		{
			return spawnPointCollectionSO;
		}


		SpawnPointCollectionSO FindCharacters()
		{
			return null;
		}

		/// <summary>
		/// Searches the prefab and its children, inactive ones included, for an Entity. Returns
		/// null for a null prefab or when no Entity is found.
		/// </summary>
		static EntitySO GetEntity(GameObject prefab)
		{
			if (null == prefab)
				return null;

			var character = prefab.GetComponentInChildren<Entity>(true);
			return character ? character.so : null;
		}


		/// <summary>
		/// Walks a square spiral outward, turning left after each segment. The segment length grows
		/// after every second turn. With offset 1 the first points are (1,0,0), (1,0,1), (0,0,1),
		/// (-1,0,1), (-1,0,0), (-1,0,-1). The origin itself is never yielded.
		/// </summary>
		static IEnumerable<Vector3> Spiral(int count, float offset)
		{
			int di = 1;
			int dj = 0;
			int segment_length = 1;

			int i = 0;
			int j = 0;
			int segment_passed = 0;
			for (int k = 0; k < count; ++k)
			{
				i += di;
				j += dj;
				++segment_passed;
				if (segment_passed == segment_length)
				{
					segment_passed = 0;
					int buffer = di;
					// Rotates the step direction (di,dj) by 90°, e.g. (1,0) to (0,1) and then to
					// (-1,0).
					di = -dj;
					dj = buffer;
					if (dj == 0)
					{
						++segment_length;
					}
				}
				yield return new Vector3(i * offset, 0, j * offset);
			}
		}


		void SpawnCharacters(SpawnPointCollectionSO spawnPointCollectionSO)
		{
		}
	}
}
