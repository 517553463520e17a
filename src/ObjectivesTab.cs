/*
 * Instantiates the serialized page prefab on Awake, parents it under this object's RectTransform,
 * then zeroes its offsets and sets unit scale so its edges sit on its anchors.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ObjectivesTab : MonoBehaviour
{
    [SerializeField]
    private GameObject _menuAndContentPrefab = null;

    private RectTransform _rootRect = null;

    private void Awake()
    {
        GameObject objectivesPageGO = Instantiate(_menuAndContentPrefab);

        _rootRect = GetComponent<RectTransform>();
        RectTransform rectTransform = objectivesPageGO.GetComponent<RectTransform>();
        rectTransform.SetParent(_rootRect);
        rectTransform.offsetMin = rectTransform.offsetMax = Vector2.zero;

        rectTransform.localScale = Vector2.one;
    }
}
