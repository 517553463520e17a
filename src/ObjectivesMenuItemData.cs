using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This behaviour carries no state or logic.
/// </summary>
public sealed class ObjectivesMenuItemData : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
