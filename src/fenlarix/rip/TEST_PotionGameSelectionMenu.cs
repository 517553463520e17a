/*
 * Test menu that writes potion-game settings into the TEST_PotionGameSettingsSingleton instance
 * and mirrors them on sliders and labels. SetConfig applies one of six presets, then
 * UpdateSettingsDisplay pushes the singleton's values into the sliders and calls each Update
 * method. Those methods convert slider positions back into settings and store them in the
 * singleton, so sliders and settings stay in step in both directions. StartGame loads a scene
 * chosen by number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace fenlarix.rip
{
public class TEST_PotionGameSelectionMenu : MonoBehaviour
{
    public Slider SynesthesiaSlider;
    public Text SynesthesiaSliderLabel;

    public Slider MaxPotencySlider;
    public Text MaxPotencySliderLabel;

    public Slider StartPotencySlider;
    public Text StartPotencySliderLabel;

    public Slider RecipeDescriptionSlider;
    public Text RecipeDescriptionSliderLabel;

    public Slider RecipeStepsSlider;
    public Text RecipeStepsSliderLabel;

    void Start()
    {
        // Opening with preset 1 puts the sliders and singleton in a known state before the user
        // touches anything.
        SetConfig(1);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Any number outside 1..6 changes no setting, but the display is still refreshed from the
    /// singleton; presets 5 and 6 set identical values.
    /// </summary>
    public void SetConfig(int configVersion)
    {
        switch (configVersion)
        {
            case 1:
                {
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = ShowSynesthesia.Off;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = 1;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = 1;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = TargetRecipeDescriptionSettings.On;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = TargetRecipeStepsSettings.FillInBlanks;
                }
                break;
            case 2:
                {
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = ShowSynesthesia.FloatOverIndividualCompound;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = 2;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = 2;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = TargetRecipeDescriptionSettings.On;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = TargetRecipeStepsSettings.Off;
                }
                break;
            case 3:
                {
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = ShowSynesthesia.FloatOverIndividualCompound;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = 3;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = 3;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = TargetRecipeDescriptionSettings.Off;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = TargetRecipeStepsSettings.Off;
                }
                break;
            case 4:
                {
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = ShowSynesthesia.FloatOverIndividualCompound;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = 4;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = 4;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = TargetRecipeDescriptionSettings.Off;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = TargetRecipeStepsSettings.Off;
                }
                break;
            case 5:
                {
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = ShowSynesthesia.FloatOverIndividualCompound;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = 4;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = 4;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = TargetRecipeDescriptionSettings.On;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = TargetRecipeStepsSettings.FillInBlanks;
                }
                break;
            case 6:
                {
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = ShowSynesthesia.FloatOverIndividualCompound;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = 4;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = 4;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = TargetRecipeDescriptionSettings.On;
                    Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = TargetRecipeStepsSettings.FillInBlanks;
                }
                break;
        }

        UpdateSettingsDisplay();
    }

    void UpdateSettingsDisplay()
    {
        // Arrays for conversion from int to enum values.
        ShowSynesthesia[] sArray = (ShowSynesthesia[])System.Enum.GetValues(typeof(ShowSynesthesia));
        // Slider positions are cast straight to enum values, so each enum is expected to number
        // its members from 0 with no gaps; each slider's top is the member count minus one.
        TargetRecipeDescriptionSettings[] rdArray = (TargetRecipeDescriptionSettings[])System.Enum.GetValues(typeof(TargetRecipeDescriptionSettings));
        TargetRecipeStepsSettings[] rsArray = (TargetRecipeStepsSettings[])System.Enum.GetValues(typeof(TargetRecipeStepsSettings));

        if (SynesthesiaSlider != null)
        {
            SynesthesiaSlider.maxValue = sArray.Length - 1;
            SynesthesiaSlider.value = (int)Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting;
            // Called directly because assigning an unchanged value does not raise the slider's
            // change event, and the label still needs its text.
            UpdateSynesthesia();
        }

        // Max goes before start: UpdateMaxPotencyClass caps the start slider's maxValue first, so
        // preset 2 gives a start slider limited to 2 before its value is set.
        if (MaxPotencySlider != null)
        {
            MaxPotencySlider.value = Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass;
            UpdateMaxPotencyClass();
        }

        if (StartPotencySlider != null)
        {
            StartPotencySlider.value = Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass;
            UpdateStartingPotencyClass();
        }

        if (RecipeDescriptionSlider != null)
        {
            RecipeDescriptionSlider.maxValue = rdArray.Length - 1;
            RecipeDescriptionSlider.value = (int)Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc;
            UpdateRecipeDescription();
        }

        if (RecipeStepsSlider != null)
        {
            RecipeStepsSlider.maxValue = rsArray.Length - 1;
            RecipeStepsSlider.value = (int)Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps;
            UpdateRecipeSteps();
        }
    }

    /// <summary>
    /// Only 1, 5 and 6 name a scene; for every other number sceneName stays empty and the check
    /// below skips loading.
    /// </summary>
    public void StartGame(int gameToStart)
    {
        string sceneName = string.Empty;

        switch(gameToStart)
        {
            case 1:
                { 
                    sceneName = "potionTest_quick";
                }
                break;
            case 2:
                {
                    sceneName = string.Empty;
                }
                break;
            case 3:
                {
                    sceneName = string.Empty;
                }
                break;
            case 4:
                {
                    sceneName = string.Empty;
                }
                break;
            case 5:
                {
                    sceneName = "potionTest_quick";
                }
                break;
            case 6:
                {
                    sceneName = "potionTest";
                }
                break;
        }

        if(!string.IsNullOrEmpty(sceneName))
            SceneManager.LoadScene(sceneName);
    }

    public void UpdateSynesthesia()
    {
        if (SynesthesiaSlider != null && SynesthesiaSliderLabel != null)
        {
            // The (int) cast drops any fraction, so a whole-number slider maps exactly onto an
            // enum member.
            ShowSynesthesia sVal = (ShowSynesthesia)(int)SynesthesiaSlider.value;
            SynesthesiaSliderLabel.text = sVal.ToString();
            Singleton<TEST_PotionGameSettingsSingleton>.Instance.synesthesiaDisplaySetting = sVal;
        }
    }

    /// <summary>
    /// Keeps the start class at or below the max: lowering max from 4 to 2 while start is 3 sets
    /// the start slider's limit and value to 2.
    /// </summary>
    public void UpdateMaxPotencyClass()
    {
        if (MaxPotencySlider != null && MaxPotencySliderLabel != null)
        {
            MaxPotencySliderLabel.text = MaxPotencySlider.value.ToString();
        }

        // The max value reaches the singleton only inside this block, so a start slider must be
        // assigned, and with it MaxPotencySlider, whose value is read here.
        if (StartPotencySlider)
        {
            StartPotencySlider.maxValue = MaxPotencySlider.value;
            if (StartPotencySlider.value > MaxPotencySlider.value) { StartPotencySlider.value = MaxPotencySlider.value; }

            Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass = (int)MaxPotencySlider.value;
        }
    }

    public void UpdateStartingPotencyClass()
    {
        if (StartPotencySlider != null && StartPotencySliderLabel != null)
        {
            StartPotencySliderLabel.text = StartPotencySlider.value.ToString();
        }

        // Runs outside the null check, so StartPotencySlider must be assigned whenever this is
        // called.
        Singleton<TEST_PotionGameSettingsSingleton>.Instance.startingPotencyClass = (int)StartPotencySlider.value;
    }

    public void UpdateRecipeDescription()
    {
        if (RecipeDescriptionSlider != null && RecipeDescriptionSliderLabel != null)
        {
            // Same truncating cast as for synesthesia; the label shows the enum member's name.
            TargetRecipeDescriptionSettings v = (TargetRecipeDescriptionSettings)(int)RecipeDescriptionSlider.value;
            RecipeDescriptionSliderLabel.text = v.ToString();
            Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc = v;
        }
    }

    public void UpdateRecipeSteps()
    {
        if (RecipeStepsSlider != null && RecipeStepsSliderLabel != null)
        {
            TargetRecipeStepsSettings v = (TargetRecipeStepsSettings)(int)RecipeStepsSlider.value;
            RecipeStepsSliderLabel.text = v.ToString();
            Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps = v;
        }
    }

}
}
