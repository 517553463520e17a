/*
 * Models potion ingredients as a Potency of integer effect values, optionally seeded from a
 * PotionIngredientDataSO asset. Ingredient methods pass mixing, matching and scoring on to that
 * Potency. Several of them first rebuild a null potency from the asset through ResetPotency.
 * ComplexIngredient adds fixed classification values and a list of scored mixer pairs, which it
 * keeps ordered by score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace fenlarix.rip
{
	[Serializable]
	public class Ingredient
	{
		[SerializeField]
		protected PotionIngredientDataSO data;

		/// <summary>
		/// The current effect values. Add changes them, so they can drift from the asset's base
		/// values until ResetPotency restores them.
		/// </summary>
		protected Potency _potency;

		#region Constructors
		// Ingredient constructor
		public Ingredient()
		{
			_potency = new Potency();
		}

		public Ingredient(PotionIngredientDataSO inData)
		{
			this.data = inData;

			this._potency = new Potency(this.data.PotencyEffects);
		}
		

		// For equality
		public Ingredient(Ingredient template)
		{
			this.data = template.data;
			_potency = new Potency();
			// Copy writes values into this new Potency's own array, so later Add calls on either
			// ingredient leave the other untouched.
			_potency.Copy(template.Potency);
		}
		public Ingredient(Potency inPotency)
		{ 
			_potency = new Potency();
			_potency.Copy(inPotency);
		}
		#endregion


		#region Variables
		public PotionIngredientDataSO Data => this.data;
		public virtual string Name => this.data != null ? this.data.IngredientName : "Unknown Ingredient";
		public Potency Potency => _potency;
		public Sprite Icon => data.Icon;
		#endregion

		/// <summary>
		/// Unity's bool conversion treats a missing or destroyed asset as false. In that case the
		/// potency becomes all zeros.
		/// </summary>
		public void ResetPotency()
		{
			if (data)
				SetPotency(data.PotencyEffects);
			else 
				_potency = new Potency();
		}

		public void SetPotency(params int[] potencies) 
		{
			_potency = new Potency(potencies);
		}

		public void Add(Potency potency)
		{
			if(_potency == null)
			{
				ResetPotency();
			}

			// Min 0.0
			_potency.Combine(potency, true);
		}

		public void Add(Ingredient ingredient)
		{
			Add(ingredient.Potency);
		}

		/// <summary>
		/// Returns true only if every effect slot present in the comparison holds an equal value
		/// here.
		/// </summary>
		public bool IsAMatch(Ingredient comparison)
		{
			if(_potency == null)
			{
				ResetPotency();
			}

			return _potency.IsAMatch(comparison.Potency);
		}

		/// <summary>
		/// Returns the summed absolute difference, and sets pointsOver to how far the comparison
		/// exceeds this ingredient. Example: this {3,1,0,0} against {1,2,0,0} gives 3, with
		/// pointsOver 1.
		/// </summary>
		public int NumPointsOffMatch(Ingredient comparison, ref int pointsOver)
		{
			if(_potency == null)
			{
				ResetPotency();
			}

			return _potency.NumPointsOffMatch(comparison.Potency, ref pointsOver);
		}

		/// <summary>
		/// Each resulting effect is this ingredient's value minus the comparison's.
		/// </summary>
		public Potency GetPotencyDifferential(Ingredient comparison)
		{
			return _potency.GetDifferential(comparison.Potency);		
		}

		public int GetSumTotalPotency()
		{
			if(_potency == null){
				ResetPotency();
			}	

			return _potency.GetSumTotalPotency();	
		}

		/// <summary>
		/// Unity's integer Random.Range excludes max, so min -1 and max 2 draws from -1 to 1. The
		/// loop redraws until at least one value is positive, which rejects sets like {0,-1,0,0}.
		/// The result has no asset, so its Name is "Unknown Ingredient".
		/// </summary>
		public static Ingredient GenerateRandomIngredient(int numActives, int min, int max)
		{
			List<int> newActives = null;
			bool viable = false;
			while(!viable)
			{
				newActives = new List<int>();

				for(int i = 0; i < numActives; i++)
				{
					newActives.Add(Random.Range(min, max));
				}

				bool containsNonZero = false;
				bool containsPositiveNumber = false;
				foreach(int active in newActives)
				{
					if (active != 0)
						containsNonZero = true;
					if(active > 0)
						containsPositiveNumber = true;
				}

				// A positive value is always non-zero, so the second flag alone decides this.
				if (containsNonZero && containsPositiveNumber)
					viable = true;
			}

			Ingredient newIng = new Ingredient(new Potency(newActives.ToArray()));

			return newIng;
		}
	}

	public class ComplexIngredient : Ingredient
	{  	
		private int uid;

		private IngredientIndex index = IngredientIndex.RuinedSolution;
		private bool viableIngredient = true;
		private IngredientClass classification = IngredientClass.Common;
		private IngredientType type = IngredientType.Booster;
		private int potenctyClass = 1;

		private List<CompoundPair> mixerPairs = new List<CompoundPair>();
		private string name;

		#region Constructors 
		public ComplexIngredient(ComplexIngredient template)
		{
			this.data = template.data;
			index = template.Index;
			viableIngredient = template.IsViableIngredient;
			classification = template.Classification;

			type = template.Type;
			potenctyClass = template.PotencyClass;

			_potency = new Potency();
			_potency.Copy(template.Potency);
		}

		public ComplexIngredient(string inName)
		{
			_potency = new Potency();
		}

		public ComplexIngredient(IngredientIndex inIndex, string inName, IngredientClass inClassification, IngredientType inType, int inPotencyClass, Potency inPotency, bool viable = true)
		{
			this.index = inIndex;
			this.name = inName;
			// Keeps the caller's Potency object itself, so later Add calls here also change the
			// object the caller holds.
			_potency = inPotency;
			this.viableIngredient = viable;
			this.classification = inClassification;
			this.type = inType;
			this.potenctyClass = inPotencyClass;
		}

		public ComplexIngredient(string inName, Potency inPotency)
		{
			_potency = inPotency;
			this.index = IngredientIndex.RuinedSolution;
			this.viableIngredient = true;
			this.classification = IngredientClass.Common;
			this.type = IngredientType.Booster;
			this.potenctyClass = 1;
		}
		#endregion
		#region Variables
		/// <summary>
		/// A null name falls back to the asset's name, or to "Unknown Ingredient" when there is no
		/// asset.
		/// </summary>
		public override string Name => name ?? base.Name;
		public IngredientType Type => type;
		public IngredientIndex Index => index;
		public int PotencyClass => potenctyClass;
		public bool IsViableIngredient => viableIngredient;
		public IngredientClass Classification => classification;

		public int UID { get => uid; set => uid = value; }
		public List<CompoundPair> MixerPairs => mixerPairs;
		#endregion

		/// <summary>
		/// After adding, the list is replaced by a new one ordered by descending score. Equal
		/// scores keep insertion order, because OrderByDescending is stable. A list fetched earlier
		/// through MixerPairs no longer sees later additions.
		/// </summary>
		public void AddMixerPair(int a, int b, int score)
		{
			CompoundPair newMixerPair = new CompoundPair(a, b, score);
			mixerPairs.AddUnique(newMixerPair);
			// sort the array by highest score in descending order
            mixerPairs = mixerPairs.OrderByDescending(mp => mp.complexityScore).ToList();
		}
	}

	/// <summary>
	/// Links two mixer ids with the complexity score used to rank them.
	/// </summary>
	public class CompoundPair
	{
		public int mixerA_id;
		public int mixerB_id;
		public int complexityScore;

		public CompoundPair()
		{
			mixerA_id = 0;
            mixerB_id = 0;
            complexityScore = 0;
		}

		public CompoundPair(int a, int b, int score)
		{
			mixerA_id = a;
			mixerB_id = b;
			complexityScore = score;
		}
	}
}
