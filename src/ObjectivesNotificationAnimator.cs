using UnityEngine;

/// <summary>
/// This behaviour carries no state or logic.
/// </summary>
public sealed class ObjectivesNotificationAnimator : MonoBehaviour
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
