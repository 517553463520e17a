namespace fenlarix.rip
{
/// <summary>
/// Difficulty settings kept across scene loads; defaults give the highest potency class with recipe
/// help shown.
/// </summary>
public class TEST_PotionGameSettingsSingleton : Singleton<TEST_PotionGameSettingsSingleton>
{
    /// <summary>
    /// Potency classes run from 1 to 4.
    /// </summary>
    public readonly static int MinNumPotencyClasses = 1;
    public readonly static int MaxNumPotencyClasses = 4;

    // Potency form 1 to potency 4.
    public int startingPotencyClass = MaxNumPotencyClasses;

    // Maximum Potency Vial size. 1 - 4.
    public int maxPotencyClass = MaxNumPotencyClasses;

    // Which form of recipe description to use.
    public TargetRecipeDescriptionSettings recipeDesc = TargetRecipeDescriptionSettings.On;

    // Defines how recipe steps should be displayed.
    public TargetRecipeStepsSettings recipeSteps = TargetRecipeStepsSettings.FillInBlanks;

    // Defines how synesthesia information should be displayed.
    public ShowSynesthesia synesthesiaDisplaySetting = ShowSynesthesia.FloatOverIndividualCompound;

    protected override void AwakeSingleton()
    {
        base.AwakeSingleton();
        // Set after base setup so the instance survives scene changes made by the test menu.
        Persist = true;
    }
}
}
