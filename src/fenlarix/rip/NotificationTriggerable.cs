/*
 * When triggered, shows a HUD notification with the serialised title and body. It reports failure
 * only when both strings are null or empty, so either one alone may be blank.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public class NotificationTriggerable : MonoBehaviour, ITriggerable
    {
        [SerializeField] private string titleText;
        [SerializeField] private string bodyText;

        bool FireNotification()
        {
            if (string.IsNullOrEmpty(this.titleText) && string.IsNullOrEmpty(this.bodyText))
                return false;

            Singleton<HUD>.Instance.MessageNotificationController.DisplayNewNotification(titleText, bodyText);

            return true;
        }
        bool ITriggerable.OnTrigger()
        {
            return this.FireNotification();
        }
    }
}
