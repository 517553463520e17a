using System;
using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>
	/// Holds exactly four effect strengths; an array of another length is resized to four, keeping
	/// the leading values.
	/// </summary>
	[Serializable]
	public class Potency 
	{
	    // A  positive effect means you increase the total contribution. 
		public Potency(params int[] potencies) { VerifyEffectsList();
															 for(int i = 0; i < potencies.Length; i++)
															 {
																 if (i < this.effects.Length)
																	 this.effects[i] += potencies[i];
															 } }

		public int[] Effects => effects;
		public int Multiplier => emitterMultiplier;
		public int Count => effects.Length;

		public void Copy(Potency template)
		{
			// Copies only the overlapping indices; extra template entries are skipped and missing
			// ones leave this unchanged.
			for (var i = 0; i < template.Effects.Length; i++)
			{
				if (i < this.effects.Length)
					this.effects[i] = template.Effects[i];
			}
		}

		public void SetEffectVal(ePotencyEffects effect, int val)
		{
			VerifyEffectsList();
			effects[(int) effect] = val;
		}

		// Adds the two potency effects together 
		public void Combine(Potency inPotency, bool floorToZero = false)
		{
			VerifyEffectsList();

			// For every effect, add it to the total potency given. i.e. the two match up in the potency effects array
			for(int i = 0; i < inPotency.Effects.Length; i++)
			{
				if (i < this.effects.Length)
				{
					this.effects[i] += inPotency.Effects[i];

					if (floorToZero)
					{
						this.effects[i] = Mathf.Max(0, this.effects[i]);
					}
				}
			}
		}

		/// <summary>
		/// Only the first inPotency.Effects.Length entries are compared; a shorter target can match
		/// a longer potency.
		/// </summary>
		public bool IsAMatch(Potency inPotency)
		{
			for(int i = 0; i < inPotency.Effects.Length; i++)
			{
				if (i >= this.effects.Length || this.effects[i] != inPotency.Effects[i])
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Returns the absolute distance summed over effects; pointsOver sums only where the target
		/// exceeds this. For this {3,1} and target {1,4}: total 5, pointsOver 3.
		/// </summary>
		public int NumPointsOffMatch(Potency inPotency, ref int pointsOver)
		{
			int total = 0;
			pointsOver = 0;

            for (int i = 0; i < inPotency.Effects.Length; i++)
            {
				if (i < this.effects.Length)
				{
					total += Mathf.Abs(this.effects[i] - inPotency.Effects[i]);

					pointsOver += Mathf.Max(0, inPotency.Effects[i] - effects[i]);
				}
			}

			return total;
		}

		// This function will always have to calculate it relative to 'this'. So, if you want the target - this, then the function will have to be called from the target. If you want this - target, then the function will have to be called from this.
		public Potency GetDifferential(Potency inPotency)
		{
			Potency newPotency = new Potency();

			for(int i = 0; i < inPotency.Effects.Length; i++)
			{
				// Indexes effects by the input's length, so an input longer than this potency
				// would throw.
				newPotency.Effects[i] = effects[i] - inPotency.Effects[i];
			}

			return newPotency;
		}

		public int GetSumTotalPotency()
		{
			int total = 0;
			for (int i = 0; i < this.effects.Length; i++)
				total += this.effects[i];

			return total;
		}

		/// <summary>
		/// Rebuilds effects at length four when deserialized data left it null or a different size.
		/// </summary>
		private void VerifyEffectsList()
		{
			var tempEffects = this.effects;

			if (this.effects == null || this.effects.Length != 4)
			{
				tempEffects = new int[4];
			}

			if (this.effects != null && this.effects.Length != 4)
			{
				// Filter the results to match the structure of the new effects list
				for (int i = 0; i < this.effects.Length; i++)
				{
					if (i < tempEffects.Length)
					{
						tempEffects[i] = this.effects[i];
					}
				}
			}

			this.effects = tempEffects;
		}

		public static int[] GetEmptyPotencyField()
		{
			int[] newField = new int[4];
			return newField;
		}

		[SerializeField]
		private int[] effects = new int[4];

		[SerializeField]
		private int emitterMultiplier = 1;
	}

}
