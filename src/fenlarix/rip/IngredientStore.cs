/*
 * Builds a fixed catalog of ComplexIngredients, gives each a prime UID in catalog order, works out
 * which pairs of entries mix into which result, and then answers lookups about entries, mix
 * results, the player's discoveries and flavor text. MakeIngredients must run first, because it
 * fills primes and compoundLookUp, and the UID, mix and class queries read those. compoundLookUp
 * holds each entry under its own prime UID and each mix result under the product of its two
 * mixers' UIDs. That makes a pair look the same in either order, and the product never meets an
 * entry's own key. The known list and the two codex dictionaries record discoveries under those
 * same UIDs. Only the public add and update methods fill them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// General management class for the pool of ingredients that the player 
    /// has discovered over the course of the game. This includes functionality
    /// around adding ingredients to the known list, as well as storing
    /// the static data for all ComplexIngredients.
    /// </summary>
    public class IngredientStore
    {
        // IngredientIndex enum values => int ID mapping.
        private int viableIngredients;
        /// <summary>
        /// Ascending primes. The prime at position k is the UID given to the kth catalog entry, so
        /// GetIngredientUIDfromIndex reads a UID straight from an IngredientIndex value.
        /// </summary>
        private List<int> primes; // 100th prime == 541
        private Ingredient[] ingredientDefines;
        /// <summary>
        /// Recipe rows from BuildCompoundMixesFromAlgorithm: element 0 is the result, and elements
        /// 1 and 2 are the two mixers.
        /// </summary>
        private IngredientIndex[][] compoundMixes;
        /// <summary>
        /// Keys are either one prime UID, mapping to that entry, or the product of two distinct
        /// prime UIDs, mapping to their mix result. A product of two primes factors only one way,
        /// so 2 * 5 = 10 can only mean the first and third catalog entries. The two kinds of key
        /// therefore never clash, and the order of the mixers does not matter.
        /// </summary>
        private Hashtable compoundLookUp = new Hashtable();
        /// <summary>
        /// Holds only the catalog entries whose PotencyClass fits under the settings cap. UIDs and
        /// recipes are still built for every entry.
        /// </summary>
        private List<ComplexIngredient> _availableIngredients = new List<ComplexIngredient>();
        /// <summary>
        /// UIDs the player has discovered, kept in ascending order by AddIngredientToKnownList.
        /// </summary>
        private List<int> _knownIngredients = new List<int>();
        /// <summary>
        /// Maps an ingredient UID to the UIDs of the compounds it has been recorded as going into.
        /// </summary>
        private Dictionary<int, List<int>> ingredientCodex = new Dictionary<int, List<int>>();
        /// <summary>
        /// Maps a compound UID to its recorded mixer pairs. Each pair is keyed by the product of
        /// its two UIDs, so the same pair is stored once.
        /// </summary>
        private Dictionary<int, Dictionary<int, CompoundPair>> compoundCodex = new Dictionary<int, Dictionary<int, CompoundPair>>();

        public int NumKnownIngredients { get { return _knownIngredients.Count; } }

        /// <summary>
        /// Counts over the available list only, so entries above the settings potency cap never
        /// count here.
        /// </summary>
        public int NumViableIngredients
        {
            get
            {
                ComplexIngredient[] numViable = _availableIngredients.Where(e => e.IsViableIngredient).ToArray();
                return numViable.Length;
            }
        }

        /// <summary>
        /// Generates the base ingredients, builds the compound
        /// mix data, builds the lookup table.
        /// </summary>
        public void MakeIngredients()
        {
            // Each entry's array position must equal its IngredientIndex value. UIDs are handed
            // out by position, and the recipe loop below indexes this array with enum values cast
            // to int. Reordering entries without reordering the enum would attach UIDs and recipes
            // to the wrong ingredients.
            ComplexIngredient[] all_ingredients = new ComplexIngredient[]
            {
                #region COMMONS
                new ComplexIngredient(IngredientIndex.EssenceofPrimrose,
                    "Essence of Primrose",IngredientClass.Common, IngredientType.Primer, 1,
                    new Potency(3,0,0,1,0),true),

                new ComplexIngredient(IngredientIndex.OilofAlmond,
                    "Oil of Almond",IngredientClass.Common, IngredientType.Booster, 1, 
                    new Potency(1,1,1,1,0),true),

                new ComplexIngredient(IngredientIndex.OilofApricotKernel,
                    "Oil of Apricot Kernel",IngredientClass.Common, IngredientType.Booster, 1, 
                    new Potency(0,1,1,0,1),true),

                new ComplexIngredient(IngredientIndex.LadysMantle,
                    "Lady's Mantle",IngredientClass.Common, IngredientType.Primer, 1, 
                    new Potency(0,1,0,0,3),true),

                new ComplexIngredient(IngredientIndex.LemonVerbina,
                    "Lemon Verbina", IngredientClass.Common, IngredientType.Primer, 1, 
                    new Potency(0,0,3,0,1),true),

                new ComplexIngredient(IngredientIndex.OilofMarigold,
                    "Oil of Marigold", IngredientClass.Common, IngredientType.Primer, 2, 
                    new Potency(0,2,0,2,0),true),

                new ComplexIngredient(IngredientIndex.EssenceofLavender,
                    "Essence of Lavender", IngredientClass.Common, IngredientType.Booster, 3, 
                    new Potency(1,0,2,0,2),true),

                new ComplexIngredient(IngredientIndex.RoseHipExtract,
                    "Rose Hip Extract", IngredientClass.Common, IngredientType.Primer, 3, 
                    new Potency(0,3,1,0,0),true),

                new ComplexIngredient(IngredientIndex.LicoriceRoot,
                    "Licorice Root", IngredientClass.Common, IngredientType.Booster, 4, 
                    new Potency(1,0,0,1,1),true),

                new ComplexIngredient(IngredientIndex.CrushedBayleaf,
                    "Crushed Bayleaf", IngredientClass.Common, IngredientType.Primer, 4, 
                    new Potency(0,0,2,2,0),true),

                new ComplexIngredient(IngredientIndex.Anise,
                    "Anise", IngredientClass.Common, IngredientType.Primer, 4, 
                    new Potency(3,0,0,1,0),true),

                new ComplexIngredient(IngredientIndex.ValarianRoot,
                    "Valarian Root", IngredientClass.Common, IngredientType.Booster, 4, 
                    new Potency(0,1,2,0,1),true),
                #endregion // COMMONS

                #region UNCOMMONS
                new ComplexIngredient(IngredientIndex.WainwrightsTincture,
                    "Wainwright's Tincture", IngredientClass.Uncommon, IngredientType.Primer, 1, 
                    new Potency(0,0,3,2,0),true),

                new ComplexIngredient(IngredientIndex.StBarnabusExtract,
                    "St Barnabus Extract", IngredientClass.Uncommon, IngredientType.Booster, 1, 
                    new Potency(1,2,2,1,0),true),

                new ComplexIngredient(IngredientIndex.ElixirofConstantinople,
                    "Elixir of Constantinople", IngredientClass.Uncommon, IngredientType.Primer, 1, 
                    new Potency(0,1,1,0,3),true),

                new ComplexIngredient(IngredientIndex.BrowningSolution,
                    "Browning Solution", IngredientClass.Uncommon, IngredientType.Booster, 1, 
                    new Potency(3,0,1,0,1),true),

                new ComplexIngredient(IngredientIndex.Eupepsia,
                    "Eupepsia", IngredientClass.Uncommon, IngredientType.Primer, 2, 
                    new Potency(2,1,0,2,1),true),

                new ComplexIngredient(IngredientIndex.JohnstonsWonderfulPanacea,
                    "Johnston's Wonderful Panacea", IngredientClass.Uncommon, IngredientType.Primer, 3, 
                    new Potency(0,2,0,0,4),true),

                new ComplexIngredient(IngredientIndex.EuclidesMedicine,
                    "Euclides Medicine", IngredientClass.Uncommon, IngredientType.Booster, 4, 
                    new Potency(2,0,2,2,1),true),

                new ComplexIngredient(IngredientIndex.GoldsmithsUniversalRemedy,
                    "Goldsmith's Universal Remedy", IngredientClass.Uncommon, IngredientType.Primer, 4, 
                    new Potency(0,2,2,2,0),true),
                #endregion // UNCOMMONS

                #region RARES
                new ComplexIngredient(IngredientIndex.KellysAquaVitae,
                    "Kelly's Aqua-Vitae", IngredientClass.Rare, IngredientType.Primer, 1, 
                    new Potency(5,0,0,0,5),true),

                new ComplexIngredient(IngredientIndex.DanishCure,
                    "Danish Cure", IngredientClass.Rare, IngredientType.Booster, 1, 
                    new Potency(0,3,5,3,0),true),

                new ComplexIngredient(IngredientIndex.FathersTyrellsCatholicon,
                    "Father's Tyrell's Catholicon", IngredientClass.Rare, IngredientType.Booster, 2, 
                    new Potency(0,4,5,2,0),true),

                new ComplexIngredient(IngredientIndex.StFrancisMedicament,
                    "St Francis Medicament", IngredientClass.Rare, IngredientType.Booster, 3, 
                    new Potency(2,0,2,4,3),true),

                new ComplexIngredient(IngredientIndex.GrannyBeatonsRestorative,
                    "Granny Beaton's Restorative", IngredientClass.Rare, IngredientType.Primer, 4, 
                    new Potency(4,6,3,0,0),true),

                new ComplexIngredient(IngredientIndex.TyrociniumPharmaceticum,
                    "Tyrocinium Pharmaceticum", IngredientClass.Rare, IngredientType.Primer, 4, 
                    new Potency(2,0,0,6,2),true),
                #endregion // RARES

                #region LEGENDARIES
                new ComplexIngredient(IngredientIndex.OxenhamReplenisher,
                    "Oxenham Replenisher", IngredientClass.Legendary, IngredientType.Primer, 2, 
                    new Potency(7,3,0,0,4),true),

                new ComplexIngredient(IngredientIndex.AstaLuxCorrective,
                    "AstaLux Corrective", IngredientClass.Legendary, IngredientType.Booster, 3, 
                    new Potency(3,4,4,3,0),true),

                new ComplexIngredient(IngredientIndex.GreekFormula,
                    "Greek Formula", IngredientClass.Legendary, IngredientType.Primer, 4, 
                    new Potency(0,7,5,2,0),true),

                new ComplexIngredient(IngredientIndex.ClarkStanleysFamousLinament,
                    "Clark Stanley's Famous Linament", IngredientClass.Legendary, IngredientType.Booster, 4, 
                    new Potency(5,0,0,5,4),true),

                new ComplexIngredient(IngredientIndex.DrKaufmannsSulphurInvigorant,
                    "Dr Kaufmann's Sulphur Invigorant", IngredientClass.Legendary, IngredientType.Booster, 4, 
                    new Potency(2,0,2,4,4),true),

                #endregion // LEGENDARIES

                #region EXOTICS
                new ComplexIngredient(IngredientIndex.BertramsLiquidLeeches,
                    "Bertram's Liquid Leeches", IngredientClass.Exotic, IngredientType.Primer, 3, 
                    new Potency(9,7,2,0,1),true),

                new ComplexIngredient(IngredientIndex.MillersAntisepticMixture,
                    "Miller's Antiseptic Mixture", IngredientClass.Exotic, IngredientType.Primer, 4, 
                    new Potency(0,9,7,6,0),true),
                #endregion // EXOTICS

                #region JUNK
                new ComplexIngredient(IngredientIndex.RuinedSolution,"Ruined Solution",
                    IngredientClass.Junk, IngredientType.Booster, 0,
                    new Potency(-10,-10,-10,-10,-10), false)
                #endregion // JUNK
            };

            // generate the available ingredient list from the larger list of all ingredients in library
            foreach (ComplexIngredient ingredient in all_ingredients)
            {
                // The cap comes from the settings singleton, so that singleton must exist before
                // this runs. An entry whose PotencyClass equals the cap is kept.
                if (ingredient.PotencyClass <= TEST_PotionGameSettingsSingleton.Instance.maxPotencyClass)
                {
                    _availableIngredients.Add(ingredient);
                }
            }

            // With the 34 entries here, GeneratePrimes(34) sieves below 162 and returns 37 primes,
            // which is enough for one each. Entries then get 2, 3, 5, 7, and so on in catalog
            // order.
            int num = all_ingredients.Length;
            primes = GeneratePrimes(num);

            int primeIndex = 0;
            foreach (ComplexIngredient ingredient in all_ingredients)
            {
                // Each entry takes the next prime: Essence of Primrose gets 2, Oil of Almond 3 and
                // Oil of Apricot Kernel 5.
                ingredient.UID = primes[primeIndex++];
            }

            // Recipes are derived from every catalog entry, not only from the available ones.
            compoundMixes = BuildCompoundMixesFromAlgorithm(all_ingredients);

            foreach (ComplexIngredient ingredient in all_ingredients)
            {
                // Every entry is stored under its own prime UID before any product key is added.
                compoundLookUp.Add(ingredient.UID, ingredient);
            }

            foreach (IngredientIndex[] mixlist in compoundMixes)
            {
                // The cast enum values index the catalog array directly, which relies on the
                // position rule stated at the array.
                ComplexIngredient end = all_ingredients[(int)mixlist[0]];
                ComplexIngredient mix1 = all_ingredients[(int)mixlist[1]];
                ComplexIngredient mix2 = all_ingredients[(int)mixlist[2]];
                // The Hashtable indexer returns null for a missing key, so this fires only when
                // the product key is already taken. The message is logged before the Add below
                // reaches the same key.
                if (compoundLookUp[mix1.UID * mix2.UID] != null)
                    Debug.LogError("Duplicated potion mixture detected: " + mixlist[0].ToString() + " (mixing " + mixlist[1].ToString() + " with " + mixlist[2].ToString() + ")");
                // The key is the product of the two mixers' UIDs. Primrose (2) with Almond (3) is
                // stored under 6, and GetMixResult finds it whichever UID comes first.
                compoundLookUp.Add(mix1.UID * mix2.UID, end);
                // Sum of the two mixers' classification values, passed to the result along with
                // the pair.
                int mixClassification = (int)mix1.Classification + (int)mix2.Classification;
                // Records this recipe on the result entry itself, in addition to the lookup key
                // above.
                end.AddMixerPair(mix1.UID, mix2.UID, mixClassification);
            }
        }

        /// <summary>
        /// Fixed recipe table in the same row layout that MakeIngredients reads: the result first,
        /// then the two mixers.
        /// </summary>
        private IngredientIndex[][] BuildCompoundMixesByHand()
        {
            // 1st mention is end. The two subsequent are used
            IngredientIndex[][] compoundMixes = new IngredientIndex[][]
            {
                #region UNCOMMONS
                new IngredientIndex[] { IngredientIndex.WainwrightsTincture, IngredientIndex.OilofApricotKernel, IngredientIndex.RoseHipExtract },
                new IngredientIndex[] { IngredientIndex.WainwrightsTincture, IngredientIndex.OilofMarigold, IngredientIndex.RoseHipExtract },
                new IngredientIndex[] { IngredientIndex.WainwrightsTincture, IngredientIndex.OilofMarigold, IngredientIndex.BrowningSolution },

                new IngredientIndex[] { IngredientIndex.StBarnabusExtract, IngredientIndex.EssenceofLavender, IngredientIndex.LicoriceRoot },
                new IngredientIndex[] { IngredientIndex.StBarnabusExtract, IngredientIndex.EssenceofLavender, IngredientIndex.Anise},

                new IngredientIndex[] { IngredientIndex.ElixirofConstantinople, IngredientIndex.CrushedBayleaf, IngredientIndex.OilofApricotKernel },
                new IngredientIndex[] { IngredientIndex.ElixirofConstantinople, IngredientIndex.CrushedBayleaf, IngredientIndex.LemonVerbina },

                new IngredientIndex[] { IngredientIndex.BrowningSolution, IngredientIndex.EssenceofPrimrose, IngredientIndex.LemonVerbina },
                new IngredientIndex[] { IngredientIndex.BrowningSolution, IngredientIndex.LadysMantle, IngredientIndex.LemonVerbina },
                new IngredientIndex[] { IngredientIndex.BrowningSolution, IngredientIndex.LicoriceRoot, IngredientIndex.EuclidesMedicine },

                new IngredientIndex[] { IngredientIndex.Eupepsia, IngredientIndex.OilofAlmond, IngredientIndex.EssenceofLavender },
                new IngredientIndex[] { IngredientIndex.Eupepsia, IngredientIndex.LemonVerbina, IngredientIndex.EssenceofLavender },
                new IngredientIndex[] { IngredientIndex.Eupepsia, IngredientIndex.OilofAlmond, IngredientIndex.Anise},
                new IngredientIndex[] { IngredientIndex.Eupepsia, IngredientIndex.EssenceofPrimrose, IngredientIndex.GoldsmithsUniversalRemedy},

                new IngredientIndex[] { IngredientIndex.JohnstonsWonderfulPanacea, IngredientIndex.ValarianRoot, IngredientIndex.LadysMantle },
                new IngredientIndex[] { IngredientIndex.JohnstonsWonderfulPanacea, IngredientIndex.ValarianRoot, IngredientIndex.CrushedBayleaf },
                new IngredientIndex[] { IngredientIndex.JohnstonsWonderfulPanacea, IngredientIndex.OilofAlmond, IngredientIndex.StBarnabusExtract },



                new IngredientIndex[] { IngredientIndex.EuclidesMedicine, IngredientIndex.EssenceofPrimrose, IngredientIndex.OilofApricotKernel },
                new IngredientIndex[] { IngredientIndex.EuclidesMedicine, IngredientIndex.EssenceofPrimrose, IngredientIndex.LicoriceRoot },
                new IngredientIndex[] { IngredientIndex.EuclidesMedicine, IngredientIndex.OilofApricotKernel, IngredientIndex.JohnstonsWonderfulPanacea },

                new IngredientIndex[] { IngredientIndex.GoldsmithsUniversalRemedy, IngredientIndex.LadysMantle, IngredientIndex.OilofApricotKernel },
                new IngredientIndex[] { IngredientIndex.GoldsmithsUniversalRemedy, IngredientIndex.LadysMantle, IngredientIndex.OilofAlmond },
                new IngredientIndex[] { IngredientIndex.GoldsmithsUniversalRemedy, IngredientIndex.RoseHipExtract, IngredientIndex.StBarnabusExtract },
                #endregion // UNCOMMONS

                #region RARES
                new IngredientIndex[] { IngredientIndex.KellysAquaVitae, IngredientIndex.WainwrightsTincture, IngredientIndex.StBarnabusExtract },

                new IngredientIndex[] { IngredientIndex.DanishCure, IngredientIndex.LadysMantle, IngredientIndex.ElixirofConstantinople },
                new IngredientIndex[] { IngredientIndex.DanishCure, IngredientIndex.StBarnabusExtract, IngredientIndex.Eupepsia },

                new IngredientIndex[] { IngredientIndex.FathersTyrellsCatholicon, IngredientIndex.ElixirofConstantinople, IngredientIndex.EuclidesMedicine },
                new IngredientIndex[] { IngredientIndex.FathersTyrellsCatholicon, IngredientIndex.Eupepsia, IngredientIndex.EuclidesMedicine },

                new IngredientIndex[] { IngredientIndex.StFrancisMedicament, IngredientIndex.WainwrightsTincture, IngredientIndex.GoldsmithsUniversalRemedy },

                new IngredientIndex[] { IngredientIndex.GrannyBeatonsRestorative, IngredientIndex.WainwrightsTincture, IngredientIndex.JohnstonsWonderfulPanacea },

                new IngredientIndex[] { IngredientIndex.TyrociniumPharmaceticum, IngredientIndex.BrowningSolution, IngredientIndex.Eupepsia },
                #endregion // RARES

                #region LEGENDARIES
                new IngredientIndex[] { IngredientIndex.OxenhamReplenisher, IngredientIndex.DanishCure, IngredientIndex.FathersTyrellsCatholicon },
                new IngredientIndex[] { IngredientIndex.OxenhamReplenisher, IngredientIndex.RoseHipExtract, IngredientIndex.FathersTyrellsCatholicon },

                new IngredientIndex[] { IngredientIndex.AstaLuxCorrective, IngredientIndex.KellysAquaVitae, IngredientIndex.TyrociniumPharmaceticum },

                new IngredientIndex[] { IngredientIndex.GreekFormula, IngredientIndex.DanishCure, IngredientIndex.GrannyBeatonsRestorative },
                new IngredientIndex[] { IngredientIndex.GreekFormula, IngredientIndex.DanishCure, IngredientIndex.KellysAquaVitae },
                new IngredientIndex[] { IngredientIndex.GreekFormula, IngredientIndex.BrowningSolution, IngredientIndex.FathersTyrellsCatholicon },

                new IngredientIndex[] { IngredientIndex.ClarkStanleysFamousLinament, IngredientIndex.TyrociniumPharmaceticum, IngredientIndex.GrannyBeatonsRestorative },

                new IngredientIndex[] { IngredientIndex.DrKaufmannsSulphurInvigorant, IngredientIndex.EuclidesMedicine, IngredientIndex.StFrancisMedicament },
                #endregion // LEGENDARIES

                #region EXOTICS
                new IngredientIndex[] { IngredientIndex.BertramsLiquidLeeches, IngredientIndex.GreekFormula, IngredientIndex.TyrociniumPharmaceticum },

                new IngredientIndex[] { IngredientIndex.MillersAntisepticMixture, IngredientIndex.AstaLuxCorrective, IngredientIndex.DrKaufmannsSulphurInvigorant },
                #endregion // EXOTICS
            };

            return compoundMixes;
        }

        /// <summary>
        /// Algorithm for building the compound ingredient list out from the given
        /// array of ingredients.
        /// </summary>
        /// <param name="ingredients"> A list of ingredient primitives as a starting point.</param>
        /// <returns></returns>
        private IngredientIndex[][] BuildCompoundMixesFromAlgorithm(ComplexIngredient[] ingredients)
        {
            // Collects result-mixer-mixer rows in the order the pairs are tried.
            List<IngredientIndex[]> compoundMixList = new List<IngredientIndex[]>();

            for (int i = 0; i < ingredients.Length; i++)
            {
                // Starting j at i + 1 tries each unordered pair exactly once and never pairs an
                // entry with itself. This matches the UID-product keys, which ignore order.
                for (int j = i + 1; j < ingredients.Length; j++)
                {
                    // mixing ingredients[i] with ingredients[j]
                    ComplexIngredient m1 = ingredients[i];
                    ComplexIngredient m2 = ingredients[j];

                    // dont mix identicals
                    if (i == j)
                        continue;

                    // no boosters allowed
                    if (m1.Type == IngredientType.Booster &&
                        m2.Type == IngredientType.Booster)
                        continue;

                    // check primaries of both ingredients, see if mix succeeds
                    ComplexIngredient mixResult = FindMixResult(m1,m2,ingredients);
                    // A null result means either that the pair failed the primary check or that no
                    // candidate scored above zero. In both cases no recipe row is added.
                    if(mixResult != null)
                    {
                        // The row layout matches what MakeIngredients reads: the result, then the
                        // lower-indexed mixer, then the higher-indexed one.
                        IngredientIndex[] mixedList = new IngredientIndex[] { mixResult.Index, m1.Index, m2.Index };
                        compoundMixList.AddUnique(mixedList);
                    }
                }
            }

            // list built. Return it out.

            DEBUG_CompoundReport(compoundMixList);

            return compoundMixList.ToArray();
        }

        /// <summary>
        /// Builds one log message with every recipe row tab-separated, the total row count, and,
        /// for each IngredientIndex, how many rows produce it and how often it appears as a mixer.
        /// It changes no state.
        /// </summary>
        private void DEBUG_CompoundReport(List<IngredientIndex[]> compoundMixList)
        {
            string report = string.Empty;
            foreach (IngredientIndex[] mixlist in compoundMixList)
            {
                report += "\n";
                foreach (IngredientIndex i in mixlist)
                {
                    report += "\t";
                    report += i.ToString();
                }
            }
            report += "\n" + (compoundMixList.Count) + " compounds formed.";

            IngredientIndex[] allIndex = (IngredientIndex[])System.Enum.GetValues(typeof(IngredientIndex));
            foreach(IngredientIndex index in allIndex)
            {
                int numMade = compoundMixList.Where(c => c[0] == index).Count();
                // The two mixer columns are counted separately and summed. Rows from the algorithm
                // always hold two different mixers, so no row counts an entry twice.
                int numAsIngredient = compoundMixList.Where(c => c[1] == index).Count();
                numAsIngredient += compoundMixList.Where(c => c[2] == index).Count();
                report += ("\n" + index.ToString() + ": \t MADE: " + numMade + ". \t USED IN: " + numAsIngredient + ".");
            }

            Debug.Log(report);
        }

        /// <summary>
        /// Decides the single result of mixing two entries. The pair must first pass
        /// CheckForSuccessfulMix. Candidates are then narrowed by class range, potency cap and
        /// shared primary slots, and scored by ScoreMatch. The best positive score wins, unless
        /// that candidate ranks below either mixer.
        /// </summary>
        private ComplexIngredient FindMixResult(ComplexIngredient mixer1, ComplexIngredient mixer2,ComplexIngredient[] ingredientsList)
        {
            ComplexIngredient result = null;

            // Take mix1 and mix2s Effect tables, find their primaries
            int[] mixer1Primaries = GetPrimaryPotencies(mixer1);
            int[] mixer2Primaries = GetPrimaryPotencies(mixer2);


            // check primaries to see if mix succeeds 
            if (CheckForSuccessfulMix(mixer1Primaries, mixer2Primaries, mixer1.Potency.Effects, mixer2.Potency.Effects) == false)
            {
                // Incompatible primaries end the search before any candidate is considered.
                return null;
            }

            // find possible min/max compound class values. = min/max of mix1 and mix2 +1
            // Find potency thresholds for possible result. = The higher of mix1/mix2s Potency Values
            int minPotencyClass = (mixer1.PotencyClass > mixer2.PotencyClass) ? mixer1.PotencyClass : mixer2.PotencyClass;
            // minPotencyClass above is actually the higher of the two PotencyClass values, and it
            // caps a candidate's PotencyClass. The lower class bound starts at the lower mixer's
            // class but is raised to at least Uncommon, so a mix never produces a Common entry.
            IngredientClass minClass = (mixer1.Classification < mixer2.Classification) ? mixer1.Classification : mixer2.Classification;
            minClass = (minClass > IngredientClass.Uncommon) ? minClass : IngredientClass.Uncommon;

            // The upper bound is one enum value above the lower mixer's class, computed through
            // int arithmetic.
            IngredientClass maxClass = (IngredientClass)(Mathf.Min(((int)mixer1.Classification), ((int)mixer2.Classification)) + 1);
            // if both mixers are primers, the max cap is raised by 1 IF they have mutually exclusive primaries (ex: green potion + yellow potion
            if (mixer1.Type == IngredientType.Primer &&
                mixer2.Type == IngredientType.Primer)
            {
                // Any slot where both primers have a primary raises the cap by one step. Essence
                // of Primrose and Anise both peak in slot 0, so their cap rises.
                for(int i = 0; i < mixer1Primaries.Length; i++)
                {
                    if(mixer1Primaries[i] != 0 && mixer2Primaries[i] != 0)
                    {
                        maxClass++;
                        // Breaking after the first shared slot limits the raise to one step,
                        // however many slots are shared.
                        break;
                    }
                }
            }

            // search through library for valid candidates
            // Store result into a temp list called possibleResults
            List<ComplexIngredient> possibleResults = GetPossibleCompoundsList(ingredientsList: ingredientsList, minClass: minClass, maxClass: maxClass, potencyCap: minPotencyClass);

            // for all possibleResults: Check out their list of primaries,
            // see if one of the ingredients has a primary of 0.
            possibleResults = RemoveNonMatches(possibleResults, mixer1Primaries, mixer2Primaries);

            // remove mix1 and mix2 from possible possibleResults
            possibleResults = possibleResults.Where(c => c.Index != mixer1.Index).ToList<ComplexIngredient>();
            // Each mixer can pass the class, potency and slot filters itself. Without these two
            // filters a mixer could win as its own mix result.
            possibleResults = possibleResults.Where(c => c.Index != mixer2.Index).ToList<ComplexIngredient>();

            // Sorting by class first means the higher-class candidate wins on equal scores,
            // because only a strictly greater score replaces the current pick. OrderByDescending
            // is stable, so entries of equal class keep catalog order.
            possibleResults = possibleResults.OrderByDescending(ing => ing.Classification).ToList<ComplexIngredient>();

            // Starting at 0 means a candidate needs a positive score to be chosen. If none scores
            // above 0, the result stays null.
            float highestScore = 0;
            foreach (ComplexIngredient ing in possibleResults)
            {
                float score = ScoreMatch(ing, mixer1Primaries, mixer2Primaries, mixer1.Potency.Effects, mixer2.Potency.Effects);

                // check to see if its better than the previous best candidate
                if (score > highestScore)
                {
                    result = ing;
                    highestScore = score;
                }
            }

            // handle the disparity between the "int" max class and the IngredientClass max class
            if (result != null)
            {
                // The lower bound came from the lower mixer, so a pick can still sit below the
                // higher mixer's class. Such a pick is dropped rather than replaced by the next
                // best candidate, and the pair yields no recipe.
                if(result.Classification < mixer1.Classification || result.Classification < mixer2.Classification)
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the given PotencyEffects array, returns back an array
        /// where the only non-zero entries are in the spots where the primary Effect
        /// can be found (or nothing, if the ingredient is not a primer)
        /// </summary>
        /// <param name="ing"></param>
        /// <returns></returns>
        private int[] GetPrimaryPotencies(ComplexIngredient ing)
        {
            int[] emptyArray = Potency.GetEmptyPotencyField();
            // handle the boosters first
            if (ing.Type != IngredientType.Primer)
            {
                return emptyArray;
            }

            int maxPotency = 0;
            // The loop bound is the empty field's length, so Potency.Effects must be at least that
            // long.
            for (int i = 0; i < emptyArray.Length; i++)
            {
                emptyArray[i] = ing.Potency.Effects[i];
                maxPotency = (emptyArray[i] > maxPotency) ? emptyArray[i] : maxPotency;
            }

            // Keeps only the entries equal to the maximum, so ties all survive. Essence of
            // Primrose (3,0,0,1,0) gives (3,0,0,0,0), and Oil of Marigold (0,2,0,2,0) keeps both
            // 2s. If no effect is positive, maxPotency stays 0, negative entries become 0, and the
            // result has no primaries.
            for (int i = 0; i < emptyArray.Length; i++)
            {
                emptyArray[i] = (emptyArray[i] < maxPotency) ? 0 : emptyArray[i];
            }
            return emptyArray;
        }

        /// <summary>
        /// Keeps entries whose class lies from minClass to maxClass and whose PotencyClass is at
        /// most potencyCap, with all bounds inclusive. The two mixers can pass these filters, and
        /// FindMixResult removes them afterwards.
        /// </summary>
        private List<ComplexIngredient> GetPossibleCompoundsList(ComplexIngredient[] ingredientsList, IngredientClass minClass, IngredientClass maxClass, int potencyCap)
        {
            // find possible min/max compound class values. = min/max of mix1 and mix2 +1
            // Find potency thresholds for possible result. = The higher of mix1/mix2s Potency Values
            // search through library for valid candidates
            // Store result into a temp list called possibleResults
            List<ComplexIngredient> possibleResults = new List<ComplexIngredient>();
            foreach (ComplexIngredient compound in ingredientsList)
            {
                if (compound.Classification < minClass)
                    continue;
                if (compound.Classification > maxClass)
                    continue;
                if (compound.PotencyClass > potencyCap)
                    continue;
                possibleResults.Add(compound);
            }

            return possibleResults;
        }

        /// <summary>
        /// Keeps a candidate when any of its positive effects lands on a slot where either mixer
        /// has a primary. A candidate is added once for each such slot, so it can appear more than
        /// once. Repeats score identically, and the strict comparison in FindMixResult ignores
        /// them. If neither mixer has a primary, nothing survives.
        /// </summary>
        private List<ComplexIngredient> RemoveNonMatches(List<ComplexIngredient> ingredientsList, int[] mixer1Primaries, int[] mixer2Primaries)
        {
            // for all possibleResults: Check out their list of primaries,
            // see if one of the ingredients has a primary of 0.
            List<ComplexIngredient> possibleResults = new List<ComplexIngredient>();
            foreach (ComplexIngredient ing in ingredientsList)
            {
                for (int i = 0; i < ing.Potency.Effects.Length; ++i)
                {
                    if (ing.Potency.Effects[i] > 0)
                    {
                        // found a primary for the possible result in question
                        // see if mixer1 or mixer2 has a primary in that location. If not, move on
                        if (mixer1Primaries[i] > 0 || mixer2Primaries[i] > 0)
                        {
                            possibleResults.Add(ing);
                        }
                    }
                }
            }
            return possibleResults;
        }

        /// <summary>
        /// The mix fails unless both mixers have primary and effect arrays of equal length. Each
        /// primer also needs a positive effect in the other mixer at every one of its primary
        /// slots. Essence of Primrose (primary in slot 0) passes with Oil of Almond (1,1,1,1,0). It
        /// fails with Lady's Mantle (0,1,0,0,3), which has 0 in slot 0. Ruined Solution's -10
        /// effects fail against every primer in this catalog.
        /// </summary>
        private bool CheckForSuccessfulMix(int[] mixer1Primaries, int[] mixer2Primaries, int[] mixer1Pots, int[] mixer2Pots)
        {
            // check potencies, return if failure
            // Mix fails if a mix ingredient with a primary doesnt see an effect of its own in the other ingredient
            if (mixer1Primaries.Length != mixer1Pots.Length ||
                mixer2Primaries.Length != mixer2Pots.Length ||
                mixer1Pots.Length != mixer2Pots.Length)
            {
                return false;
            }

            // One pass checks both directions, so either mixer can cause the failure.
            for (int i = 0; i < mixer1Primaries.Length; i++)
            {
                if (mixer1Primaries[i] > 0 &&
                    mixer2Pots[i] <= 0)
                {
                    return false;
                }

                if (mixer2Primaries[i] > 0 &&
                    mixer1Pots[i] <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the two mixers' effects slot by slot, doubles every slot that is a primary of
        /// either mixer, takes the dot product with the candidate's effects, and scales by 1 + 0.5
        /// × the candidate's PotencyClass. Essence of Primrose with Oil of Almond gives
        /// (4,1,1,2,0), doubled at slot 0 to (8,1,1,2,0). Against Browning Solution (3,0,1,0,1),
        /// PotencyClass 1, the score is (24 + 1) × 1.5 = 37.5.
        /// </summary>
        private float ScoreMatch(ComplexIngredient compound, int[] mixer1Primaries, int[] mixer2Primaries, int[] mixer1Pots, int[] mixer2Pots)
        {
            float score = 0;
            // The final product is reached by multiplying the individual primaries of mixer ingredient1 + 2.
            // (with primary synergy: if its a primary of either ingredient, double the value)

            // Then multiply that by its potency class.

            // take the theoretical stat of each potency in a potion by mixing the two ingredients
            int[] statPotencies = new int[mixer1Pots.Length];
            for (int i = 0; i < statPotencies.Length; ++i)
            {
                // The mixer arrays were checked to be the same length, so the sum covers every
                // slot. Negative mixer effects lower a slot's stat, and negative candidate effects
                // subtract from the score.
                statPotencies[i] = mixer1Pots[i] + mixer2Pots[i];
            }
            // add a synergy bonus; if the stat is a primary in either ingredient, double the score
            for (int i = 0; i < statPotencies.Length; ++i)
            {
                if (mixer1Primaries[i] > 0 || mixer2Primaries[i] > 0)
                {
                    statPotencies[i] *= 2;
                }
            }

            // take the product of the stat and the given potency in the final compound
            for (int i = 0; i < statPotencies.Length; ++i)
            {
                // note the stat distinction from mixer1/2, resulting in positive and negative resultant stats
                score += (compound.Potency.Effects[i] * statPotencies[i]);
            }

            // multiply by the final compounds classification to help rank higher tiered potions higher
            score *= (1f + (compound.PotencyClass * 0.5f));
            return score;
        }

        /// <summary>
        /// Return the original Ingredient object mapped from the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Ingredient GetIngredientFromIndex(IngredientIndex index)
        {
            // An index past the end of the array returns null instead of throwing.
            if ((int)index < ingredientDefines.Length)
            {
                return ingredientDefines[(int)index];
            }
            return null;
        }

        /// <summary>
        /// Reads compoundLookUp, where an entry is stored once under its own UID and again under
        /// every recipe key that yields it. An entry therefore appears in the list once per such
        /// key. The list is empty until MakeIngredients has run.
        /// </summary>
        public List<ComplexIngredient> GetCompoundsOfClass(IngredientClass classType)
        {
            List<ComplexIngredient> compoundsList = new List<ComplexIngredient>();
            ComplexIngredient[] allCompoundsArray = new ComplexIngredient[compoundLookUp.Values.Count];
            compoundLookUp.Values.CopyTo(allCompoundsArray, 0);
            compoundsList = allCompoundsArray.Where(i => i.Classification == classType).ToList<ComplexIngredient>();
            return compoundsList;
        }

        /// <summary>
        /// Every match shares the UID, so the list holds one entry repeated: once for its own key
        /// and once per recipe that produces it. The list's length minus one is that entry's recipe
        /// count.
        /// </summary>
        public List<ComplexIngredient> GetAllMixResultsWithUID(int compoundUID)
        {
            List<ComplexIngredient> compoundsList = new List<ComplexIngredient>();
            ComplexIngredient[] allCompoundsArray = new ComplexIngredient[compoundLookUp.Values.Count];
            compoundLookUp.Values.CopyTo(allCompoundsArray, 0);
            compoundsList = allCompoundsArray.Where(i => i.UID == compoundUID).ToList<ComplexIngredient>();
            return compoundsList;
        }

        public bool IsKnownCompound(int uid)
        {
            return _knownIngredients.Contains(uid);
        }

        public bool AddIngredientToKnownList(int uid)
        {
            // Checked before the add, so the return value is true only for a first discovery. The
            // sort afterwards keeps the UIDs ascending.
            bool notKnown = !(IsKnownCompound(uid));
            // the "Unique" extension prevents duplicate entries from being added
            _knownIngredients.AddUnique(uid);
            _knownIngredients.Sort();

            return notKnown;
        }

        /// <summary>
        /// Return the UID of the next known potion in the list after the ID value provided.
        /// Has a "backwards" flag which, if true, searches the list behind instead of ahead.
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="backwards"></param>
        /// <returns></returns>
        public int GetNextUIDInKnownList(int uid, bool backwards)
        {
            // Reading element 0 throws on an empty known list, so at least one UID must be known
            // before calling.
            int result = _knownIngredients[0];
            if(uid >=0)
            {
                // IndexOf turns the UID into a position in the sorted list, or into -1 when the
                // UID is not known.
                result = _knownIngredients.IndexOf(uid);
            }
            
            if(result >=0)
            {
                // Steps one place and wraps at both ends. With known UIDs (2, 3, 7), going forward
                // from 7 moves from position 2 to 3, wraps to 0 and returns 2. Going backward from
                // 2 moves to -1, wraps to the last position and returns 7.
                result += backwards ? -1 : 1;
                result = result >= _knownIngredients.Count ? 0 : result;
                result = result < 0 ? _knownIngredients.Count-1 : result;
            }
            else
            {
                // A UID that is not in the list falls back to the first known entry.
                result = 0;
            }

            return _knownIngredients[result];
        }

        public ComplexIngredient GetIngredient(int uid)
        {
            // Accepts either kind of key: a prime UID returns that entry, and a product of two
            // UIDs returns their mix result. A missing key gives null through the as-cast.
            return (compoundLookUp[uid] as ComplexIngredient);
        }

        public ComplexIngredient GetMixResult(int mixer1uid,int mixer2uid)
        {
            // Multiplying makes the lookup independent of order: (3, 2) and (2, 3) both reach key
            // 6.
            ComplexIngredient mixResult = GetIngredient(mixer1uid*mixer2uid);
            if (mixResult == null)
            {
                // Any pair without a recipe returns Ruined Solution instead of null, found through
                // its prime UID.
                mixResult = GetIngredient(GetIngredientUIDfromIndex(IngredientIndex.RuinedSolution));
            }
                return mixResult;
        }

        /// <summary>
        /// Unlike the one-argument overload, this searches only the available list, and both
        /// potency bounds are inclusive.
        /// </summary>
        public ComplexIngredient[] GetCompoundsOfClass(IngredientClass ingClass, int minPotency, int maxPotency)
        {
            List<ComplexIngredient> availableCompoundsOfClass = new List<ComplexIngredient>();
            availableCompoundsOfClass.AddRange(_availableIngredients);
            availableCompoundsOfClass = availableCompoundsOfClass.Where(i => i.Classification == ingClass && i.PotencyClass >= minPotency && i.PotencyClass <= maxPotency).ToList<ComplexIngredient>();
            return availableCompoundsOfClass.ToArray();
        }

        public void UpdateIngredientCodex(ComplexIngredient ingredient, ComplexIngredient compound)
        {
            // Creates the list on the ingredient's first record, then adds the compound UID to it.
            if(!ingredientCodex.ContainsKey(ingredient.UID))
            {
                ingredientCodex[ingredient.UID] = new List<int>();
            }
            // made this an "AddUnique" cuz nice custom extension methods are nice.
            ingredientCodex[ingredient.UID].AddUnique(compound.UID);
        }

        public void UpdateCompoundCodex(ComplexIngredient compound, ComplexIngredient ingredient1, ComplexIngredient ingredient2)
        {
            CompoundPair newMixerPair = new CompoundPair();
            // Puts the smaller UID in mixer A and the larger in mixer B, so the same two
            // ingredients give the same pair in either argument order.
            newMixerPair.mixerA_id = (ingredient1.UID < ingredient2.UID) ? ingredient1.UID : ingredient2.UID;
            newMixerPair.mixerB_id = (ingredient2.UID > ingredient1.UID) ? ingredient2.UID : ingredient1.UID;
            // The product key, such as 3 × 5 = 15, is the same key compoundLookUp uses for this
            // pair.
            int hashKey = newMixerPair.mixerA_id * newMixerPair.mixerB_id;

            if (!compoundCodex.ContainsKey(compound.UID))
            {
                compoundCodex[compound.UID] = new Dictionary<int, CompoundPair>();
            }

            Dictionary<int, CompoundPair> mixersForCompound = compoundCodex[compound.UID];
            // The first pair recorded under a key is kept, so later calls with the same two
            // ingredients change nothing.
            if (!mixersForCompound.ContainsKey(hashKey))
            {
                mixersForCompound[hashKey] = newMixerPair;
            }
        }

        public List<CompoundPair> GetCompoundMixersList(int compoundUID)
        {
            // Returns a new list built from the dictionary's values, or an empty list for a
            // compound with nothing recorded. This code imposes no order on the pairs.
            List<CompoundPair> mixerList = new List<CompoundPair>();

            if (compoundCodex.ContainsKey(compoundUID))
            {
                Dictionary<int, CompoundPair> mixDict = compoundCodex[compoundUID];
                foreach (KeyValuePair<int, CompoundPair> pair in mixDict)
                {
                    mixerList.Add(pair.Value);
                }
            }
            return mixerList;
        }

        public List<int> GetIngredientInfo(int ingredientUID)
        {
            // Returns the stored list itself, so a caller that changes it changes the codex. An
            // unrecorded UID gets a new empty list that is not stored.
            if(ingredientCodex.ContainsKey(ingredientUID))
            {
                return ingredientCodex[ingredientUID];
            }

            return new List<int>();
        }

        #region UTILITY

        public int GetIngredientUIDfromIndex(IngredientIndex index)
        {
            // Relies on MakeIngredients having filled primes in catalog order. An index at or
            // beyond the prime count returns -1.
            if((int)index < primes.Count)
            {
                return primes[(int)index];
            }
            return -1;
        }

        private static List<int> GeneratePrimes(int numPrimes)
        {
            // Estimates how large the nth prime can be and sieves up to that bound. For the
            // catalog's 34 entries this gives 37 primes.
            int upperLimit = ApproximateNthPrime(numPrimes);
            return EratosthenesSieve(upperLimit);
        }

        private static int ApproximateNthPrime(int n)
        {
            // Computes n ln n + n ln ln n with natural logs and truncates the result. For n = 34
            // this is 119.9 + 42.9, giving 162.
            return (int)(n * Mathf.Log(n) + n * Mathf.Log(Mathf.Log(n)));
        }

        private static List<int> EratosthenesSieve(int limit)
        {
            // Returns every prime below limit in ascending order. The BitArray covers 0 to limit −
            // 1, so limit itself is never tested. A limit under 2 puts the index-1 assignment out
            // of range.
            List<int> primes = new List<int>();

            // create a boolean array "prime[0..n]" and initialize all entries in it as true. 
            // A value in prime[i] will finally be false if i is Not a prime, else true. 
            BitArray primeFlags = new BitArray(limit, true);

            // set zero and one to be false values
            primeFlags[0] = false;
            primeFlags[1] = false;

            for (int i = 0; i < limit; ++i)
            {
                if (primeFlags[i])
                {
                    primes.Add(i);
                    // Crossing out starts at i × i because smaller multiples of i were already
                    // crossed out by smaller primes. For i = 3 it marks 9, 12, 15 and so on below
                    // the limit.
                    for (int mult = i * i; mult < limit; mult += i)
                    {
                        primeFlags[mult] = false;
                    }
                }
            }
            return primes;
        }

        public string GetCompoundClassificationDescription(ComplexIngredient compound)
        {
            string desc = string.Empty;
            // Classes without a case, such as Junk, give an empty string.
            switch (compound.Classification)
            {
                case IngredientClass.Common:
                    desc += "A Common compound. \n\n Prevalent in Nature.";
                    break;
                case IngredientClass.Uncommon:
                    desc += "An Uncommon compound. \n\nMade from easily-foraged ingredients.";
                    break;
                case IngredientClass.Rare:
                    desc += "A Rare compound. \n\nUsually distilled from previously brewed solutions.";
                    break;
                case IngredientClass.Legendary:
                    desc += "A Legendary compound. \n\nThe product of the finest minds in modern medicine. A complicated recipe";
                    break;
                case IngredientClass.Exotic:
                    desc += "An Exotic compound. \n\nTruly cutting edge. This marvel is beyond the capability of most practitioners.";
                    break;
                default:
                    break;
            }

            return desc;
        }

        public string GetCompoundPotencyDescription(Ingredient compound)
        {
            string desc = string.Empty;

            // Only enum values below 4 are copied in, so only those effect slots are ever
            // described.
            Dictionary<ePotencyEffects, int> potDictionary = new Dictionary<ePotencyEffects, int>();
            ePotencyEffects[] allPot = (ePotencyEffects[])System.Enum.GetValues(typeof(ePotencyEffects));
            // exclude the very last one, which is, by (important) definition, "all", and would throw off the ordering algo
            foreach(ePotencyEffects enumType in allPot)
            {
                if ((int)enumType < 4)
                    potDictionary[enumType] = compound.Potency.Effects[(int)enumType];
            }

            // Strongest effect first. OrderByDescending keeps enum order among equal values, so
            // ties are described in slot order.
            IOrderedEnumerable<KeyValuePair<ePotencyEffects, int>> orderedDict = potDictionary.OrderByDescending(p => p.Value);
            foreach (KeyValuePair<ePotencyEffects, int> pair in orderedDict)
            {
                // Zero and negative values produce no sentence, so Ruined Solution's all -10
                // effects give an empty string.
                if (pair.Value > 0)
                {
                    string cleanNameString = pair.Key.ToString();
                    // Thresholds are checked from the top down, so each value gets exactly one
                    // sentence. A value of 5 fails the 7 check and gets the strong-concentration
                    // line, while 1 gets the faint-whiff line.
                    if (pair.Value >= 7)
                    {
                        desc += (cleanNameString + " is an overwhelmingly powerful component of this solution.\n");
                    }
                    else if (pair.Value >= 5)
                    {
                        desc += ("There is a strong concentration of " + cleanNameString + ".\n");
                    }
                    else if (pair.Value >= 3)
                    {
                        desc += (cleanNameString + " factors in very noticably.\n");
                    }
                    else if (pair.Value >= 2)
                    {
                        desc += ("There is a detectable note of " + cleanNameString + " present.\n");
                    }
                    else if (pair.Value >= 1)
                    {
                        desc += ("I can catch a faint whiff of " + cleanNameString + ".\n");
                    }
                }
            }
            return desc;
        }

        public string GetCompoundTraceIngredientDescription(ComplexIngredient compound)
        {
            string desc = string.Empty;

            string[] intro = new string[] 
            {
            "In-depth analysis indicated ",
            "When replicating the formula, I decided on ",
            "A recent article in The Lancet suggested ",
            "I was surprised to find "
            };

            string[] ending = new string[] 
            {
                " featuring prominently in this concoction.",
                " as one of the key ingredients in this solution."
            };

            List<CompoundPair> ingredientsList = compound.MixerPairs;
            // An entry with no recorded mixer pairs gets an empty string.
            if (ingredientsList.Count > 0)
            {
                // UnityEngine.Random.Range with int arguments excludes the upper bound, so every
                // index drawn here is in range.
                CompoundPair pair = ingredientsList[(Random.Range(0, ingredientsList.Count))];
                // Range(0, 2) returns 0 or 1, which gives each side of the pair an even chance.
                int tracedIngredientUID = (Random.Range(0, 2) == 0) ? pair.mixerA_id : pair.mixerB_id;
                // Resolves the prime UID through compoundLookUp, which requires MakeIngredients to
                // have run.
                Ingredient tracedIngredient = GetIngredient(tracedIngredientUID);

                // One random opening and one random closing wrap the traced ingredient's name.
                desc += intro[Random.Range(0, intro.Length)];
                desc += tracedIngredient.Name;
                desc += ending[Random.Range(0, ending.Length)];
            }

            return desc;
        }

        public string GetCompoundTypeDescription(ComplexIngredient compound)
        {
            string desc = string.Empty;

            string[] primerType = new string[]
            {
                "To be used as an active Primer."
            };

            string[] boosterType = new string[]
            {
                "To be used as an Enhancing ingredient."
            };

            // Each phrase list holds a single phrase, so Range(0, 1) always picks it. Types other
            // than Primer and Booster give an empty string.
            switch (compound.Type)
            {
                case IngredientType.Primer:
                    desc += (primerType[Random.Range(0, primerType.Length)]);
                    break;
                case IngredientType.Booster:
                    desc += (boosterType[Random.Range(0, boosterType.Length)]);
                    break;
                default:
                    break;
            }

            return desc;
        }

        #endregion UTILITY

    }
}
