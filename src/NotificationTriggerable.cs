using UnityEngine;

/// <summary>
/// This global-namespace class is separate from fenlarix.rip.NotificationTriggerable. It implements no
/// ITriggerable and does nothing.
/// </summary>
public class NotificationTriggerable : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
