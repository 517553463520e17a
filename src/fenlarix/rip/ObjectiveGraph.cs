/*
 * A persistent singleton that tracks loaded chapters and their objectives and turns each
 * objective's tasks into live interactions. LoadChapter records the chapter and loads objective
 * and task save data. It then adds a Task component per task to a child GameObject that holds an
 * InteractionManager and an InteractableObject, and instantiates the chapter's interaction prefabs
 * under that child. Last, it deletes tasks from every recorded objective, registers task callbacks
 * and raises OnLoadChapter. After each batch of interactions is added, their InteractionSO save
 * data is loaded and every InteractionManager in the scene rebuilds its reference lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    internal sealed class ObjectiveGraph : Singleton<ObjectiveGraph>
    {
        #region MEMBERS

        /// <summary>
        /// The last chapter passed to LoadChapter. A repeat call with the same chapter does
        /// nothing.
        /// </summary>
        private ChapterDataSO currentChapter;
        /// <summary>
        /// The child GameObject named Objectives, created in AwakeSingleton. Task components and
        /// prefab instances are placed on it, alongside the InteractionManager and
        /// InteractableObject.
        /// </summary>
        private GameObject taskManager;
        private InteractionManager interactionManager;
        private InteractableObject interactableObject;
        // events
        public System.Action OnLoadChapter;

        /// <summary>
        /// Every chapter loaded so far. RefreshTaskCallbacks uses it to re-register callbacks
        /// across all of them.
        /// </summary>
        private List<ChapterDataSO> chapters = new List<ChapterDataSO>( );
        /// <summary>
        /// Accumulated objectives of all loaded chapters. Clear replaces it with a new empty list.
        /// </summary>
        private List<ObjectiveSO> objectives = new List<ObjectiveSO>( );

        #endregion

        #region PROPERTIES

        public List<ObjectiveSO> Objectives
        {
            get { return objectives; }
        }

        public ChapterDataSO CurrentChapter
        {
            get { return currentChapter; }
        }

        #endregion

        #region MANAGER

        protected override void AwakeSingleton( )
        {
            base.AwakeSingleton( );

            Persist = true;

            if ( null == taskManager )
            {
                // Parented under the singleton's transform. OnDestroy destroys it explicitly
                // unless the application is quitting.
                taskManager = new GameObject( "Objectives" );
                taskManager.transform.SetParent( transform );
                interactionManager   = taskManager.AddComponent<InteractionManager>( );
                interactableObject   = taskManager.AddComponent<InteractableObject>( );
            }
        }

        #endregion

        private void Update()
        {
            // Debug shortcut: pressing O while either Shift key is held logs every recorded
            // objective and its tasks.
            if (Input.GetKeyDown(KeyCode.O))
            {
                if (Input.GetKey(KeyCode.LeftShift)
                    || Input.GetKey(KeyCode.RightShift))
                {
                    OutputObjectiveState();
                }
            }
        }

        /// <summary>
        /// Creates one Task component per TaskSO and registers its wrapper Interaction with both
        /// the InteractableObject and the InteractionManager. Does nothing if AwakeSingleton has
        /// not created the manager objects. Each task's InteractionSO and the SOs it references are
        /// gathered so their save data loads in a single call.
        /// </summary>
        private void AddTaskInteractions( ICollection<TaskSO> tasks )
        {
            if ( null == taskManager || null == interactionManager )
                return;

            List<InteractionSO> interactionSOs = new List<InteractionSO>(tasks.Count);
            foreach ( var taskData in tasks )
            {
                Interaction interaction = null;

                // AddComponent runs Task.Awake immediately on this active GameObject, which calls
                // InteractionHelpers.CreateInteractionWrapper before Wrapper is read on the next
                // line.
                var task = taskManager.AddComponent<Task>();
                interaction = ((IInteraction)task).Wrapper;

                // Binds the generic Task to this task's InteractionSO, since the Task component
                // itself holds no per-task data.
                interaction.InteractionSo = taskData.InteractionSO;

                interactableObject.Add( interaction );
                interactionManager.Add( interaction );

                interactionSOs.AddUnique(interaction.InteractionSo);
                interactionSOs.AddUnique(interaction.InteractionSo.GetReferencedSOList());
            }

            // Runs once for the whole batch, after every interaction is registered and before the
            // scene-wide rebuild of reference lists.
            InteractionManager.LoadInteractionSaveData(interactionSOs);

            // Every InteractionManager in the scene rebuilds its reference lists, not only the one
            // owned here.
            var managers = UnityEngine.Object.FindObjectsOfType<InteractionManager>();
            foreach (InteractionManager manager in managers)
            {
                manager.InitialiseInteractionReferenceLists();
            }

        }

        /// <summary>
        /// Reverses AddTaskInteractions for the given tasks. Each wrapper is removed from both
        /// collections, then the Interaction and the Task component reached through TaskSO.Task are
        /// destroyed.
        /// </summary>
        private void RemoveTaskInteraction( IEnumerable<TaskSO> tasks )
        {
            if ( null == taskManager || null == interactionManager )
                return;

            foreach ( var taskData in tasks )
            {
                var             task = taskData.Task;
                Interaction interaction = ((IInteraction)task).Wrapper;
                interactionManager.Remove(interaction);
                interactableObject.Remove(interaction);
                Destroy(interaction);
                Destroy(task);
            }
        }

        /*=======================================================================*/


        protected override void OnDestroy()
        {
            // The Objectives child is destroyed here only when ApplicationIsQuitting is false.
            if ( !ApplicationIsQuitting )
            {
                Destroy(taskManager);
            }

            base.OnDestroy();
        }

        /*=======================================================================*/

        public void LoadChapter( ChapterDataSO chapter, bool triggerCallback = true )
        {
            // This is a reference comparison, so reloading the current chapter returns before any
            // work, including the callback. A null chapter on the first call also matches the
            // initial null currentChapter and returns.
            if ( chapter == currentChapter )
                return;

            chapters.AddUnique(chapter);
            currentChapter =  chapter;

            Objectives.AddUnique(chapter.Objectives);

            // The order matters. Save data and task interactions come first, then prefabs. Tasks
            // are then deleted from every recorded objective, earlier chapters included, and only
            // after that are callbacks registered, and only for this chapter's objectives.
            LoadObjectiveSaveData(chapter.Objectives);
            InstantiateInteractionPrefabs(chapter.InteractionPrefabs);
            DeleteTasksFromObjectives();
            RegisterTaskCallbacks(chapter.Objectives);

            // Pass triggerCallback as false to load without notifying OnLoadChapter listeners.
            if (triggerCallback && OnLoadChapter != null)
            {
                OnLoadChapter();
            }
        }

        /// <summary>
        /// Loads each objective's save data, then each of its tasks' save data, and hands the
        /// collected tasks to AddTaskInteractions in one batch.
        /// </summary>
        private void LoadObjectiveSaveData( ObjectiveSO[] objectives )
        {
            var newlyAdded = new List<TaskSO>();
            foreach ( var objData in objectives )
            {
                objData.Load();
                foreach ( var task in objData.Tasks )
                {
                    // Null tasks are skipped for loading and are not added to the list passed on.
                    if ( task is null )
                        continue;
                    task.Load();
                    newlyAdded.Add(task);
                }
            }
            AddTaskInteractions( newlyAdded);
        }

        /// <summary>
        /// Instantiates each prefab under the manager child. Only instances with an Interaction
        /// component on their root GameObject are registered. Save data loading and the scene-wide
        /// reference rebuild run only if at least one instance was registered.
        /// </summary>
        private void InstantiateInteractionPrefabs ( GameObject [ ] prefabs )
        {
            Interaction interaction = null;

            var interactionSOs = new List<InteractionSO>(prefabs.Length);

            foreach(var prefab in prefabs)
            {
                // Requires interactionManager to exist, because its transform is used as the
                // parent.
                GameObject instance = GameObject.Instantiate ( prefab, interactionManager.transform);

                interaction = instance.GetComponent<Interaction>();
                if(interaction && interactionManager != null)
                {
                    interactableObject.Add(interaction);
                    interactionManager.Add(interaction);

                    interactionSOs.AddUnique(interaction.InteractionSo);
                    interactionSOs.AddUnique(interaction.InteractionSo.GetReferencedSOList());
                }
            }

            if (interactionSOs.Count > 0)
            {
                InteractionManager.LoadInteractionSaveData(interactionSOs);

                var managers = UnityEngine.Object.FindObjectsOfType<InteractionManager>();
                foreach (var manager in managers)
                {
                    manager.InitialiseInteractionReferenceLists();
                }
            }
        }

        /// <summary>
        /// Acts on the whole objectives list, not on a single chapter's objectives.
        /// </summary>
        private void DeleteTasksFromObjectives()
        {
            foreach ( var objData in objectives )
            {
                objData.DeleteAllTasks();
            }
        }

        private void RegisterTaskCallbacks( ObjectiveSO[] objectives )
        {
            foreach ( var objData in objectives )
            {
                objData.RegisterTasksCallbacks();
            }
        }

        /// <summary>
        /// Re-registers task callbacks for every chapter loaded so far, in load order.
        /// </summary>
        public void RefreshTaskCallbacks()
        {
            foreach(var chapter in chapters)
            {
                RegisterTaskCallbacks(chapter.Objectives);
            }

        }

        /// <summary>
        /// Scans objectives in list order and returns at the first active, incomplete objective
        /// that has an active, incomplete, non-hidden task, setting both outputs. If none
        /// qualifies, outTask is null and outObjective reflects only the last objective scanned.
        /// Example: [A active with only hidden tasks, B inactive] gives (null, null), while [B
        /// inactive, A active with only hidden tasks] gives (A, null).
        /// </summary>
        public void GetActiveDisplayableObjectiveAndTask(out ObjectiveSO outObjective, out TaskSO outTask)
        {
            outObjective = null;
            outTask = null;

            foreach (var loadedObj in Objectives)
            {
                outObjective = null;
                if (loadedObj.Active && !loadedObj.Complete)
                {
                    outObjective = loadedObj;
                    foreach (var task in loadedObj.Tasks)
                    {
                        if (task.Active && !task.Complete && !task.IsHidden)
                        {
                            outTask = task;
                            return;
                        }
                    }
                }
            }
        }

        /*=======================================================================*/

        private void OutputObjectiveState()
        {
            var log = string.Empty;

            log += string.Format("{0} objectives currently on record.\n\n", objectives.Count);

            var activeObjectives = new List<ObjectiveSO>();
            var completeObjectives = new List<ObjectiveSO>();
            var inactiveObjectives = new List<ObjectiveSO>();

            // Active is checked first, so an objective that is both active and complete is listed
            // under Active. The Complete category only catches inactive objectives.
            foreach (var objective in Objectives)
            {
                if (objective.Active)
                {
                    activeObjectives.Add(objective);
                }
                else if (objective.Complete)
                {
                    completeObjectives.Add(objective);
                }
                else
                {
                    inactiveObjectives.Add(objective);
                }
            }

            log = string.Format("{0}Active {1}", log, GetLogFromObjectiveList(activeObjectives));
            log = string.Format("{0}Complete {1}", log, GetLogFromObjectiveList(completeObjectives));
            log = string.Format("{0}Inactive {1}", log, GetLogFromObjectiveList(inactiveObjectives));


            Debug.Log(log);
        }

        /// <summary>
        /// Builds one category section: a header line, then a line per objective with its task
        /// count, then an indented line per task with its flags, ending with a blank line.
        /// </summary>
        private string GetLogFromObjectiveList(List<ObjectiveSO> objectivesList)
        {
            var log = string.Empty;
            log = string.Format("{0} objectives currently on record.\n", log, objectives.Count);

            foreach (var obj in objectivesList)
            {
                log = string.Format("{0}\t Objective '{1}' [contains {2} tasks].\n",
                                    log, obj.name, obj.Tasks.Length);

                foreach (var task in obj.Tasks)
                {
                    // Flags accumulate between pipes. For example, an active, complete task yields
                    // "| ACTIVE | COMPLETE |".
                    var taskInfo = "|";

                    if (task.Active)
                    {
                        taskInfo = string.Format("{0} ACTIVE |", taskInfo);
                    }
                    else
                    {
                        taskInfo = string.Format("{0} INACTIVE |", taskInfo);
                    }

                    if (task.Complete)
                    {
                        taskInfo = string.Format("{0} COMPLETE |", taskInfo);
                    }

                    log = string.Format("{0}\t\t Task: '{1}' [{2}].\n",
                                        log, task.name, taskInfo);
                }
            }
            log = string.Format("{0}\n", log);

            return log;
        }

        /// <summary>
        /// Deletes tasks from every recorded objective, clears each one, then starts a new empty
        /// objectives list. The chapters list and currentChapter are kept.
        /// </summary>
        public void Clear()
        {
            DeleteTasksFromObjectives();
            foreach(var obj in objectives)
            {
                obj.Clear();
            }
            objectives = new List<ObjectiveSO>();
        }

    }
}
