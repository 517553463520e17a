/*
 * Objective asset that groups TaskSO assets and drives the HUD objective notification.
 * RegisterTasksCallbacks maps each new task's runtime Task to its asset and subscribes to that
 * task's start and end events. Those events then show, clear or hide the notification. Active and
 * Complete combine the tasks' states and write the result into data, so Load or Clear must run
 * before reading them or calling Save.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "Objective", menuName = "Scriptable Objects/Gameplay/Objective", order = 1)]
    public sealed class ObjectiveSO : ScriptableObject, IEntityID
    {
        [SerializeField] private EntityID id = new EntityID();
        [SerializeField] private ObjectiveUI ui;
        [SerializeField] private TaskSO[] tasks;
        
        private ObjectiveData data;
        /// <summary>
        /// Keyed by runtime Task, so a Task can map to only one TaskSO here.
        /// </summary>
        private Dictionary<Task, TaskSO> taskSO_LUT = new Dictionary<Task, TaskSO>();

        

        public void DeleteAllTasks()
        {
            // Only empties the lookup. Afterwards OnTaskStarted ignores every task, NewTask
            // returns false and NewObjective returns true, until RegisterTasksCallbacks runs
            // again.
            taskSO_LUT.Clear();
        }

        public void RegisterTasksCallbacks()
        {
            Task task = null;

            foreach (TaskSO taskSO in Tasks)
            {
                task = taskSO.Task;

                // Tasks whose interaction cannot be resolved are logged and skipped.
                if (task == null)
                {
                    Debug.LogErrorFormat("taskSO {0} has no Task object. NOTE: Kit has temporarily hijacked the Objectives manager to load auto-triggering chapter-load notification interactions. If you can still see this message, chances are he hasn't checked in the final code yet.", taskSO.name) ;
                    continue;
                }

                // Only tasks still new and not complete are tracked. A task already in the lookup
                // is skipped, so repeated calls do not subscribe it twice while it remains there.
                if (taskSO.New)
                {
                    if(taskSO_LUT.ContainsKey(task))
                    {
                        continue;
                    }

                    taskSO_LUT.Add(task, taskSO);
                    task.OnInteractionStarted += OnTaskStarted;
                    task.OnInteractionEnded += OnTaskEnded;
                }
            }
        }

        public void OnTaskStarted(IInteraction taskInteraction)
        {
            Task task = taskInteraction as Task;

            if (task == null)
            {
                Debug.LogError("This callback should only be registered with a Task interaction");
                return;
            }

            // Untracked tasks return here without unsubscribing.
            if(!taskSO_LUT.ContainsKey(task))
            {
                return;
            }
            
            // display a new notification when obj content updates - even if not new objective
            if (NewTask(task))
                Singleton<HUD>.Instance.ObjectivesNotificationController.DisplayNewNotification(this, task);
            else
                Singleton<HUD>.Instance.ObjectivesNotificationController.ClearNotification();

            // Unsubscribes after the first handled start, so each tracked task updates the
            // notification at most once on start.
            task.OnInteractionStarted -= OnTaskStarted;
        }

        public void OnTaskEnded(IInteraction taskInteraction)
        {
            Task task = taskInteraction as Task;

            if (task == null)
            {
                Debug.LogError("This callback should only be registered with a Task interaction");
                return;
            }

            // Unsubscribes before updating the HUD, so each task's end is handled once.
            task.OnInteractionEnded -= OnTaskEnded;
            
            // hide the notification if no more tasks left
            if (!Active)
                Singleton<HUD>.Instance.ObjectivesNotificationController.Hide();

            // update the notification with new valid content
            Singleton<HUD>.Instance.ObjectivesNotificationController.DisplayNewNotification(this, task);
        }

        public bool Active
        {
            get
            {
                bool active = false;

                // True if any task is active. An empty array gives false.
                foreach(TaskSO task in tasks)
                {
                    active |= task.Active;
                }

                data.Active = active;

                return active;
            }
        }

        public bool Complete
        {
            get
            {
                bool complete = true;

                // True only if every task is complete. An empty array gives true.
                foreach(TaskSO task in tasks)
                {
                    complete &= task.Complete;
                }

                data.Complete = complete;

                return complete;
            }
        }
        
        /// <summary>
        /// Checks of flag against *ALL* tasks stored in obj
        /// </summary>
        public bool NewObjective
        {
            get
            {
                // iterate through subtasks
                foreach (KeyValuePair<Task, TaskSO> kvp in taskSO_LUT)
                {
                    if (!kvp.Value.New)
                        return false;
                }
                return true;
            }
        }

        public bool NewTask(Task task)
        {
            TaskSO taskSO;

            if(taskSO_LUT.TryGetValue(task, out taskSO))
            {
                return taskSO.New;
            }

            return false;
        }

        public EntityID Id => id;
        /// <summary>
        /// Shows the completed text only when loaded data marks the objective complete. Null data
        /// falls back to the to-do text.
        /// </summary>
        public string Description => (data != null && data.Complete) ? ui.completedDescription : ui.todoDescription;
        public ObjectiveUI UIData {
            get => ui;
            set => ui = value;
        }
        public TaskSO[] Tasks {
            get => tasks;
            set => tasks = value;
        }

        public TaskSO ActiveTask
        {
            get
            {
                // Returns the first active task in array order, or null if none is active.
                foreach (TaskSO t in tasks)
                {
                    if (t.Active)
                    {
                        return t;
                    }
                }

                return null;
            }
        }

        private void OnEnable()
        {
        }

        public void Load()
        {
            data = ObjectiveData.Load(id);
        }

        public void Save()
        {
            // Requires data from Load or Clear.
            data.Save(id);
        }

        public void Clear()
        {
            // Starts from fresh, unsaved objective data.
            data = new ObjectiveData();
        }

    }
}
