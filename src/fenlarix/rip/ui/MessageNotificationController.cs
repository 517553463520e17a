/*
 * Shows title-and-body notifications one at a time through a sliding animator and queues the rest
 * in arrival order. A message is shown at once only when none is in flight and notifications are
 * enabled. Showing one sets currentMessage, fills both texts, opens the animator and posts a show
 * sound. When the open animation ends, a coroutine waits the configured delay and closes it. When
 * the close ends, currentMessage is cleared so the next queued message can show. HUD events stop
 * and resume the animator, and Update also drains the queue whenever showing is allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{

    [Serializable]
    public sealed class MessageNotificationData
    {
        // the title being displayed.
        public string title;

        // The body being displayed.
        public string body;
    }

    [RequireComponent(typeof(NotificationSlideAnimator))]
    public sealed class MessageNotificationController : MonoBehaviour
    {
        [SerializeField]
        private Text _messageTitleText = null;

        [SerializeField]
        private Text _messageBodyText = null;

        [SerializeField]
        private SlideNotificationAnimDataSO animData;

        private NotificationSlideAnimator notificationSlideAnimator;

        private List<MessageNotificationData> pendingMessages = new List<MessageNotificationData>();

        private MessageNotificationData currentMessage;

        [SerializeField]
        private bool isDisabled = false;

        /// <summary>
        /// Read from the ScriptableObject on each use, so animData must be assigned before a
        /// message first reaches its show-complete step.
        /// </summary>
        private float HideNotificationDelay => animData.HideNotificationDelay;

        /// <summary>
        /// A message counts as in flight from DisplayNotification until the hide animation
        /// completes, not just while it is on screen.
        /// </summary>
        private bool Busy => (currentMessage != null);

        private bool Disabled => isDisabled;

        private bool CanShowNotification => (!Busy && !Disabled);

        private bool PendingNotification => (pendingMessages.Count > 0);

        private void Awake()
        {
            notificationSlideAnimator = GetComponentInChildren<NotificationSlideAnimator>();

            // Subscribing here needs the HUD singleton to exist before this component's Awake
            // runs.
            Singleton<HUD>.Instance.OnNotificationsEnabled += OnNotificationsEnabled;
            Singleton<HUD>.Instance.OnNotificationsDisabled += OnNotificationsDisabled;

            notificationSlideAnimator.OnDialogueOpened += OnSlideAnimShowComplete;
            notificationSlideAnimator.OnDialogueClosed += OnSlideAnimHideComplete;

            // Only the title is reset to the placeholder; the body text keeps whatever it had.
            ClearNotification();
        }

        private void OnNotificationsEnabled()
        {
            isDisabled = false;

            notificationSlideAnimator.Resume();

            // A message that was interrupted by disabling is shown again; its text is still in the
            // fields, so only the animator is reopened.
            if(currentMessage != null)
            {
                if(currentMessage != null)
                {
                    Show();
                }
            }
        }

        private void OnNotificationsDisabled()
        {
            isDisabled = true;

            notificationSlideAnimator.Stop();
        }

        public void ClearNotification()
        {
            _messageTitleText.text = "No Messages";
        }

        public void DisplayNewNotification(string inTitle, string inBody)
        {
            MessageNotificationData toDisplay = new MessageNotificationData
            {
                title = inTitle,
                body = inBody
            };

            // Example: two calls in the same frame; the first is shown and sets currentMessage, so
            // the second goes to the queue.
            if(!CanShowNotification)
            {
                QueuePendingNotification(toDisplay);
            }
            else
            {
                DisplayNotification(toDisplay);
            }

        }

        void DisplayNotification(MessageNotificationData msg)
        {
            UpdateNotification(msg);

            ((IDialogueGUI)notificationSlideAnimator).ShowDialogue();

            AkSoundEngine.PostEvent(AkEventId.PLAY_HUD_NOTIFICATION_SHOW, gameObject);
        }

        private void UpdateNotification(MessageNotificationData msg)
        {
            currentMessage = msg;

            if (msg == null)
            {
                ClearNotification();
                return;
            }

            _messageTitleText.text = msg.title;
            _messageBodyText.text = msg.body;
        }

        private void QueuePendingNotification(MessageNotificationData msg)
        {
            // This compares references, and DisplayNewNotification always builds a new object, so
            // two messages with identical text are both queued.
            if(currentMessage == msg)
            {
                return;
            }
            pendingMessages.Add(msg);
        }

        private void ShowPendingNotification()
        {
            // Callers first check PendingNotification, so the list is not empty here; entries are
            // taken from the front.
            MessageNotificationData pending = pendingMessages[0];
            pendingMessages.RemoveAt(0);

            // A null entry is dropped with an error, and the next one waits for the following
            // Update.
            if(pending == null)
            {
                Debug.LogError("Pending task not found in pending notifications");
                return;
            }

            DisplayNotification(pending);
        }

        private void OnSlideAnimShowComplete()
        {
            // One delay coroutine is started for each completed open, and it closes whatever
            // message is current when it finishes.
            StartCoroutine(HideNotificationAfterDelay());
        }

        void OnSlideAnimHideComplete()
        {
            // Clearing this is what ends Busy and lets the queue advance.
            currentMessage = null;

            if(CanShowNotification && PendingNotification)
            {
                ShowPendingNotification();
            }
        }

        private void Show()
        {
            ((IDialogueGUI)notificationSlideAnimator).ShowDialogue();
        }

        private IEnumerator HideNotificationAfterDelay()
        {
            yield return new WaitForSeconds(HideNotificationDelay);

            // Closing here makes the animator later raise OnDialogueClosed, which leads to
            // OnSlideAnimHideComplete.
            Hide();

            AkSoundEngine.PostEvent(AkEventId.PLAY_HUD_NOTIFICATION_HIDE, this.gameObject);
        }

        public void Hide()
        {
            ((IDialogueGUI)notificationSlideAnimator).HideDialogue();
        }

        private void Update()
        {
            // Polling covers the case where messages queued up while disabled and nothing was in
            // flight to trigger a hide-complete when notifications came back on.
            if(CanShowNotification && PendingNotification)
            {
                ShowPendingNotification();
            }
        }
    }
}
