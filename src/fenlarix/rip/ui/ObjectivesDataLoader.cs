/*
 * Builds the objectives menu from the ObjectiveGraph singleton: one menu item per objective, with
 * a child item for each task that is not hidden. Descriptions are chosen by completion, and task
 * events are wired so the menu re-sorts and items update as tasks start, end or become active.
 * Initialise must run first to fetch the ObjectivesMenu from the HUD and take its controller, and
 * LoadObjectiveData calls it when needed. Each load clears both lookup tables and unhooks the
 * task-complete handlers recorded by the previous load before rebuilding. The tables, keyed by
 * Task, let later event handlers and SelectObjectiveForTask find the item for a task.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
    using TaskMenuItemLUTKey = Task;
    using TaskMenuItemLUTValue = TaskMenuItem;

    using ObjectiveMenuItemLUTKey = Task;
    using ObjectiveMenuItemLUTValue = ObjectivesMenuItem;

    public sealed class ObjectivesDataLoader : MonoBehaviour
    {
        /* Inspector */

        [SerializeField]
        private GameObject objectiveMenuItemPrefab;

        [SerializeField]
        private GameObject taskMenuItemPrefab;

        /* Private */

        private ExpandableMenuController menu;

        [SerializeField]
        private ChapterDataSO chapterDataSo;

        private ObjectivesMenu objectivesMenu;

        private bool isInitialised;

        /// <summary>
        /// Holds only tasks that were not complete at load time. OnTaskBecameActive and
        /// OnInteractionEnded ignore any task missing from it.
        /// </summary>
        private Dictionary<TaskMenuItemLUTKey, TaskMenuItemLUTValue> _taskMenuItem_LUT = new Dictionary<TaskMenuItemLUTKey, TaskMenuItemLUTValue>();
        /// <summary>
        /// Holds tasks that were neither active nor complete at load time, mapped to their
        /// objective's item, so that objective can be enabled and selected when the task activates.
        /// </summary>
        private Dictionary<ObjectiveMenuItemLUTKey, ObjectiveMenuItemLUTValue> _objectiveMenuItem_LUT = new Dictionary<ObjectiveMenuItemLUTKey, ObjectiveMenuItemLUTValue>();
        /// <summary>
        /// Each load creates new task items, and unsubscribing needs the exact item instance that
        /// was subscribed. So each task and item pair is recorded here and unhooked at the start of
        /// the next load.
        /// </summary>
        private List<KeyValuePair<Task, TaskMenuItem>> _taskCompleteHandlers = new List<KeyValuePair<Task, TaskMenuItem>>();

        /* Public */

        public ObjectivesMenu ObjectivesMenu
        {
            get => objectivesMenu;
        }

        /* MonoBehaviour */

        private void Awake()
        {
            // Replaced by the ObjectivesMenu's Controller once Initialise runs.
            menu = GetComponent<ExpandableMenuController>();
        }

        private void Start()
        {
            LoadObjectiveData();
        }

        /* Public */

        public void Initialise()
        {
            // Runs only once; later calls keep the menu and controller fetched the first time.
            if (isInitialised)
                return;
            objectivesMenu = Singleton<HUD>.Instance.InventoryScreen.Inventory.ObjectivesMenu;
            menu = objectivesMenu.Controller;
            isInitialised = true;
        }

        public void LoadObjectiveData()
        {
            if (!isInitialised)
                Initialise();

            // Removes the previous items before rebuilding so that repeated loads do not stack
            // duplicate entries.
            ObjectivesMenu.RemoveMenuItems();
            _taskMenuItem_LUT.Clear();
            _objectiveMenuItem_LUT.Clear();
            foreach (KeyValuePair<Task, TaskMenuItem> pair in _taskCompleteHandlers)
                pair.Key.OnInteractionEnded -= pair.Value.OnTaskComplete;
            _taskCompleteHandlers.Clear();

            // Iterates over an array snapshot of the objectives.
            ObjectiveSO[] objectiveList = Singleton<ObjectiveGraph>.Instance.Objectives.ToArray();
            GameObject menuItemPrefab;
            GameObject subMenuItemPrefab;
            ObjectivesMenuItem objectiveMenuItem;
            TaskMenuItem taskMenuItem;

            List<IExpandableMenuItem> taskMenuItemList = new List<IExpandableMenuItem>();

            foreach (ObjectiveSO objective in objectiveList)
            {
                //navigate through each task list
                taskMenuItemList.Clear();
                // Every objective gets a new prefab instance. Its description is written through
                // its BrowserContentData cast to ObjectivesBrowserContentData.
                menuItemPrefab = Instantiate(objectiveMenuItemPrefab);

                objectiveMenuItem = menuItemPrefab.GetComponent<ObjectivesMenuItem>();
                objectiveMenuItem.SetText(objective.UIData.title);
                objectiveMenuItem.ObjectiveSO = objective;

                if (objective.Complete)
                {
                    ((ObjectivesBrowserContentData)objectiveMenuItem.BrowserContentData).Description = objective.UIData.completedDescription;
                }
                else
                {
                    ((ObjectivesBrowserContentData)objectiveMenuItem.BrowserContentData).Description = objective.UIData.todoDescription;
                }

                foreach (TaskSO task in objective.Tasks)
                {
                    // Hidden tasks get no menu item and no event wiring.
                    if (task.IsHidden)
                        continue;
                    
                    subMenuItemPrefab = Instantiate(taskMenuItemPrefab);
                    subMenuItemPrefab.name = $"TaskMenuItem ({task.name})";

                    taskMenuItem = subMenuItemPrefab.GetComponent<TaskMenuItem>();
                    taskMenuItem.SetText(task.UIData.title);
                    taskMenuItem.SetCompletedDescription(task.UIData.completedDescription);
                    taskMenuItem.SetNewItem(task.New);
                    taskMenuItem.OnTaskSelectedCallback += task.OnTaskSelected;

                    // Handlers are removed before being added so repeated loads keep one call
                    // per task event.
                    task.Task.OnInteractionStarted           -= this.ObjectivesMenu.OnObjectiveUpdated;
                    task.Task.OnInteractionStarted           += this.ObjectivesMenu.OnObjectiveUpdated;
                    // Remove-then-add would not work here because the item is new on each load, so
                    // the pair is recorded in _taskCompleteHandlers instead.
                    task.Task.OnInteractionEnded             += taskMenuItem.OnTaskComplete;
                    _taskCompleteHandlers.Add(new KeyValuePair<Task, TaskMenuItem>(task.Task, taskMenuItem));

                    taskMenuItemList.Add(taskMenuItem);

                    task.Task.OnInteractionEnded -= this.ObjectivesMenu.OnObjectiveUpdated;
                    task.Task.OnInteractionEnded += this.ObjectivesMenu.OnObjectiveUpdated;
                    task.Task.OnInteractionEnded -= OnInteractionEnded;
                    task.Task.OnInteractionEnded += OnInteractionEnded;

                    // A completed task is shown inactive and unlocked with its completed
                    // description. It is left out of the task table, so later events for it are
                    // ignored.
                    if (task.Complete)
                    {
                        taskMenuItem.SetInactive();
                        taskMenuItem.Unlock();
                        ((ObjectivesBrowserContentData)taskMenuItem.BrowserContentData).Description = task.UIData.completedDescription;
                    }
                    else
                    {
                        // If the same Task appears under two objectives, the first item is kept;
                        // the guard stops Dictionary.Add from throwing on the duplicate key.
                        if (!_taskMenuItem_LUT.ContainsKey(task.Task))
                            _taskMenuItem_LUT.Add(task.Task, taskMenuItem);
                        taskMenuItem.SetActive();

                        ((ObjectivesBrowserContentData)taskMenuItem.BrowserContentData).Description = task.UIData.todoDescription;
                    }

                    // A task that is neither active nor complete is locked, and its interaction
                    // wrapper is hooked so OnTaskBecameActive runs when it activates.
                    if (task.Active || task.Complete)
                    {
                        taskMenuItem.Unlock();
                    }
                    else
                    {
                        // Guarded like the add above; the first objective wins.
                        if (!_objectiveMenuItem_LUT.ContainsKey(task.Task))
                            _objectiveMenuItem_LUT.Add(task.Task, objectiveMenuItem);
                        taskMenuItem.Lock();
                        Interaction interaction = ((IInteraction)task.Task).Wrapper;
                        interaction.OnInteractionBecameActive -= OnTaskBecameActive;
                        interaction.OnInteractionBecameActive += OnTaskBecameActive;
                    }
                }

                // Objectives that are neither active nor complete are disabled. Every objective is
                // marked not current before it is added with its tasks.
                if (!objective.Active && !objective.Complete)
                {
                    objectiveMenuItem.Disable();
                }
                objectiveMenuItem.SetCurrent(false);
                menu.AddMenuItemWithChildren(objectiveMenuItem, taskMenuItemList);
            }
            // Sorting runs once after all objectives are added, splitting them into open and
            // completed.
            this.ObjectivesMenu.SortMenuItems();
        }

        /// <summary>
        /// Returns early unless the interaction is a Task that was incomplete at load time. It
        /// unlocks that task's item, then, if the task was locked at load, enables its objective
        /// and force-selects it, which expands the objective even if it is already selected.
        /// </summary>
        private void OnTaskBecameActive(IInteraction interaction)
        {
            if (null == interaction)
                return;

            Task task = interaction as Task;

            if (null == task)
                return;

            // Task up the lut.
            if (!_taskMenuItem_LUT.ContainsKey(task))
                return;

            TaskMenuItem taskMenuItem = _taskMenuItem_LUT[task];

            // should be unlocked already
            taskMenuItem.Unlock();

            //now find the corresponding objective from the LUT
            if (!_objectiveMenuItem_LUT.ContainsKey(task))
                return;

            ObjectivesMenuItem objectiveMenuItem = _objectiveMenuItem_LUT[task];

            objectiveMenuItem.Enable();

            ((ObjectivesMenu)(menu.ExpandableMenu)).ForceSelectMenuItem(objectiveMenuItem);
        }

        /// <summary>
        /// Marks the ended task's item inactive. Tasks not in the task table, such as those
        /// complete at load, are ignored.
        /// </summary>
        void OnInteractionEnded(IInteraction interaction)
        {
            if (null == interaction)
                return;

            Task task = interaction as Task;

            if (null == task)
                return;

            // Task up the lut.
            if (!_taskMenuItem_LUT.ContainsKey(task))
                return;

            TaskMenuItem taskMenuItem = _taskMenuItem_LUT[task];

            taskMenuItem.SetInactive();
        }

        /// <summary>
        /// Only tasks that were locked at load time are in the objective table, so for any other
        /// task this does nothing.
        /// </summary>
        public void SelectObjectiveForTask(TaskSO task)
        {
            //now find the corresponding objective from the LUT
            if (!_objectiveMenuItem_LUT.ContainsKey(task.Task))
                return;

            ObjectivesMenuItem objectiveMenuItem = _objectiveMenuItem_LUT[task.Task];

            ((ObjectivesMenu)(menu.ExpandableMenu)).ForceSelectMenuItem(objectiveMenuItem);
        }
    }
}
