/*
 * Shows a sliding notification naming an objective and one of its tasks, one at a time.
 * DisplayNewNotification maps the incoming Task to its TaskSO, drops unmatched or duplicate tasks,
 * and either shows it at once or queues it while another task is current or notifications are
 * disabled. When the slide-in finishes, a coroutine waits the configured delay and slides it out,
 * and the slide-out completion clears currentTask and shows the next queued task. Update also
 * drains the queue whenever the controller is free and reshows the top active task on Tab.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [RequireComponent(typeof(NotificationSlideAnimator))]
    public sealed class ObjectivesNotificationController : MonoBehaviour
    {
        [SerializeField]
        private Text _objectiveTitleText;

        [SerializeField]
        private SlideNotificationAnimDataSO animData = null;
        private float HideNotificationDelay { get { return animData.HideNotificationDelay; } }

        private NotificationSlideAnimator notificationSlideAnimator = null;
        private TaskSO currentTask = null;
        /// <summary>
        /// Busy from the moment UpdateNotification stores a task until the slide-out animation
        /// reports completion.
        /// </summary>
        private bool Busy { get { return currentTask != null; } }

        [SerializeField]
        private bool isDisabled = false;
        private bool Disabled { get { return isDisabled; } }

        private bool CanShowNotification { get { return !Busy && !Disabled; } }

        /// <summary>
        /// Two views of the queue: per-objective lists, used to find a task's objective, and
        /// pendingTasks, which keeps arrival order for showing.
        /// </summary>
        private Dictionary<ObjectiveSO, List<TaskSO>> pendingNotifications = new Dictionary<ObjectiveSO, List<TaskSO>>();
        private List<TaskSO> pendingTasks = new List<TaskSO>();

        /// <summary>
        /// Only checks the queue while a task is current; with no current task it always returns
        /// false.
        /// </summary>
        private bool IsDuplicateTask(TaskSO task)
        {
            if (null == currentTask)
            {
                return false;
            }

            if (task == currentTask)
            {
                return true;
            }

            return pendingTasks.Contains(task);
        }

        private bool PendingNotification { get { return pendingTasks.Count > 0; } }

        private void Awake()
        {
            notificationSlideAnimator = GetComponentInChildren<NotificationSlideAnimator>();

            Singleton<HUD>.Instance.OnNotificationsEnabled += OnNotificationsEnabled;
            Singleton<HUD>.Instance.OnNotificationsDisabled += OnNotificationsDisabled;

            notificationSlideAnimator.OnDialogueOpened += OnSlideAnimShowComplete;
            notificationSlideAnimator.OnDialogueClosed += OnSlideAnimHideComplete;
            ClearNotification();
        }

        /// <summary>
        /// Ignored with no current task; otherwise asks the HUD's data loader to select the current
        /// task's objective and opens the objectives view.
        /// </summary>
        public void OnClick()
        {
            if (currentTask == null)
            {
                return;
            }

            AkSoundEngine.PostEvent(AkEventId.PLAY_HUD_NOTIFICATION_SELECT, gameObject);

            var objectivesSceneManager = Singleton<HUD>.Instance;
            var loader = objectivesSceneManager.ObjectivesDataLoader;
            loader.SelectObjectiveForTask(currentTask);
            objectivesSceneManager.ShowObjectives();
        }

        /// <summary>
        /// Only when a task is current is the text refreshed to the graph's top displayable task
        /// and reshown; if the graph has none, currentTask becomes null and nothing is shown.
        /// </summary>
        private void OnNotificationsEnabled()
        {
            isDisabled = false;
            notificationSlideAnimator.Resume();

            if (currentTask != null)
            {
                GetTopTask();
                if (currentTask != null)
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
            _objectiveTitleText.text = "No Current Objectives";
        }

        public void DisplayNewNotification(ObjectiveSO objectiveSO, Task task)
        {
            if (objectiveSO == null)
            {
                Debug.LogError("Null objective passed in!");
                return;
            }

            if (task == null)
            {
                Debug.LogError("Null task passed in!");
                return;
            }

            // This can return null when the task is not among the objective's tasks, and such a
            // task is not shown.
            TaskSO taskSo = GetTaskSoFromObjectiveSoAndTask(objectiveSO, task);
            if (taskSo == null)
            {
                return;
            }

            if (IsDuplicateTask(taskSo))
            {
                return;
            }

            if (!CanShowNotification)
            {
                QueuePendingNotification(objectiveSO, taskSo);
                return;
            }

            DisplayNotification(objectiveSO, taskSo);
        }
        
        /// <summary>
        /// A hidden task is neither shown nor stored, so currentTask stays unchanged and the queue
        /// can move on.
        /// </summary>
        private void DisplayNotification(ObjectiveSO objective, TaskSO task)
        {
            if (task.IsHidden) return;
            
            UpdateNotification(objective, task);
            ((IDialogueGUI)notificationSlideAnimator).ShowDialogue();
            AkSoundEngine.PostEvent(AkEventId.PLAY_HUD_NOTIFICATION_SHOW, gameObject);
        }

        /// <summary>
        /// A hidden task returns before currentTask is set; a null task clears both currentTask and
        /// the text.
        /// </summary>
        private void UpdateNotification(ObjectiveSO objective, TaskSO task)
        {
            if (task != null && task.IsHidden) return;
            
            currentTask = task;

            if (task == null)
            {
                ClearNotification();
                return;
            }

            // Example: objective "Find the Key" with completed task "Search the cellar" gives
            // those two titles joined by a colon and line break, then a COMPLETED! line; an empty
            // task title, or one equal to the objective's, leaves just the objective title.
            StringBuilder notificationString = new StringBuilder(objective.UIData.title, objective.UIData.title.Length + 64);

            if (null != task && !string.IsNullOrEmpty(task.UIData.title) && task.UIData.title != objective.UIData.title)
            {
                notificationString.Append(":\n");
                notificationString.Append(task.UIData.title);
            }

            if (task.Complete)
            {
                notificationString.Append("\n COMPLETED!");
            }

            _objectiveTitleText.text = notificationString.ToString();
        }

        /// <summary>
        /// Each objective's list holds a task once, but pendingTasks takes every call, so a task
        /// queued twice appears twice in arrival order.
        /// </summary>
        private void QueuePendingNotification(ObjectiveSO objective, TaskSO task)
        {
            if (currentTask == task)
            {
                return;
            }

            if (pendingNotifications.ContainsKey(objective) == false)
            {
                pendingNotifications.Add(objective, new List<TaskSO>());
            }

            pendingNotifications[objective].AddUnique(task);
            pendingTasks.Add(task);
        }

        /// <summary>
        /// Callers check PendingNotification first, since indexing an empty list throws. Takes the
        /// oldest queued task and finds its objective by scanning the per-objective lists; if none
        /// holds it, the entry is logged and dropped without showing anything.
        /// </summary>
        private void ShowPendingNotification()
        {
            TaskSO firstTask = pendingTasks[0];
            ObjectiveSO firstObjective = GetObjectiveForTask(firstTask);

            if (firstTask == null || firstObjective == null)
            {
                Debug.LogError("Pending task not found in pending notifications");
                pendingTasks.RemoveAt(0);
                return;
            }

            pendingTasks.RemoveAt(0);
            pendingNotifications[firstObjective].Remove(firstTask);

            DisplayNotification(firstObjective, firstTask);
        }

        private TaskSO GetTaskSoFromObjectiveSoAndTask(ObjectiveSO objective, Task task)
        {
            foreach (TaskSO taskSo in objective.Tasks)
            {
                // Unity's bool conversion skips null or destroyed entries; the first TaskSO
                // wrapping the task wins.
                if (taskSo && taskSo.Task == task)
                { 
                    return taskSo;
                }
            }

            return null;
        }

        private ObjectiveSO GetObjectiveForTask(TaskSO task)
        {
            foreach (KeyValuePair<ObjectiveSO, List<TaskSO>> pair in pendingNotifications)
            {
                if (pair.Value.Contains(task))
                {
                    return pair.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Each completed slide-in starts its own hide timer of HideNotificationDelay seconds from
        /// the anim data.
        /// </summary>
        private void OnSlideAnimShowComplete()
        {
            StartCoroutine(HideNotificationAfterDelay());
        }

        /// <summary>
        /// Clearing currentTask ends Busy, which lets the next queued task show here or on the next
        /// Update.
        /// </summary>
        private void OnSlideAnimHideComplete()
        {
            currentTask = null;

            if (CanShowNotification && PendingNotification)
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
            // The hide sound is posted as the slide-out begins, not when it completes.
            yield return new WaitForSeconds(HideNotificationDelay);
            Hide();
            AkSoundEngine.PostEvent(AkEventId.PLAY_HUD_NOTIFICATION_HIDE, gameObject);
        }

        public void Hide()
        {
            ((IDialogueGUI)notificationSlideAnimator).HideDialogue();
        }

        /// <summary>
        /// Tab refreshes the text to the graph's top task and slides it in without checking
        /// Disabled; queued tasks are then shown whenever the controller is free.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                GetTopTask();
                Show();
            }

            if (CanShowNotification && PendingNotification)
            {
                ShowPendingNotification();
            }
        }

        private void GetTopTask()
        {
            ObjectiveSO objectiveSO;
            TaskSO taskSO;

            // A null task from the graph clears the text and currentTask through
            // UpdateNotification.
            Singleton<ObjectiveGraph>.Instance.GetActiveDisplayableObjectiveAndTask(out objectiveSO, out taskSO);
            UpdateNotification(objectiveSO, taskSO);
        }
    }
}
