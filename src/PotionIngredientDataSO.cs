/*
 * Editor-made asset holding one potion ingredient's name, icon and potency values for mini-game
 * code.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PotionIngredientData", menuName = "Scriptable Objects/Mini Games/Potion Ingredient Data",
    order = 2)]
public sealed class PotionIngredientDataSO : ScriptableObject
{
    [SerializeField] private Sprite icon;
    [SerializeField] private string ingredientName = string.Empty;

    /// <summary>
    /// Starts as four zeros; the getter hands out this same array, not a copy.
    /// </summary>
    [SerializeField] private int[] potencyEffects = new int[4];

    public string IngredientName => ingredientName;
    public Sprite Icon => icon;
    public int[] PotencyEffects => potencyEffects;
}
