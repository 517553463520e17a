/*
 * Task asset that wraps an InteractionSO and resolves its runtime interaction into a Task on
 * demand. Active and Complete read live state from the interaction's wrapper when a Task is
 * present, store it in data, and otherwise return the saved values. OnTaskComplete and
 * OnTaskSelected update data and save at once. Load must run before any of these are used.
 */
using UnityEngine;

namespace fenlarix.rip
{
	[CreateAssetMenu(fileName = "Task", menuName = "Scriptable Objects/Gameplay/Task", order = 1)]
	public sealed class TaskSO : ScriptableObject, IEntityID
	{
        [SerializeField] private EntityID id = new EntityID();
        [SerializeField] private InteractionSO interactionSO;
        [SerializeField] private ObjectiveUI ui;
        [SerializeField] private bool taskIsHidden;
        
		private Task task;
        private ObjectiveData data;

        public bool Active
        {
            get
            {
                // Reads the cached field and does not trigger the Task lookup. Until Task has been
                // read, Active returns the saved value.
                if (null != task)
                {
                    data.Active = ((IInteraction)task).Wrapper.Active;
                }
                
                return data.Active;
            }
        }

		public bool IsHidden { 
			get => taskIsHidden;
		}

        public bool Complete
        {
            get {
                // Goes through the Task property, so reading Complete also resolves the
                // interaction.
                if (null != this.Task) {
					data.Complete = ((IInteraction)task).Wrapper.Complete;
				}
                
				return data.Complete;
			}
        }

        public bool New
        {
            // A completed task is never new, even if it was never selected.
            get => data.IsNewObjective && !Complete;
        }

        public EntityID Id => id;
        public string Description => (data != null && data.Complete) ? ui.completedDescription : ui.todoDescription;
        public ObjectiveUI UIData {
            get => ui;
            set => ui = value;
        }
        public InteractionSO InteractionSO {
            get => interactionSO;
            set => interactionSO = value;
        }

        public Task Task
        {
            get
            {
                // A failed lookup is not cached, so each read retries until an interaction of type
                // Task is found.
                if (!task && InteractionSO.Interaction)
                {
                    task = InteractionSO.Interaction.Get() as Task;
                }

                return task;
            }
        }
        
        /// <summary>
        /// Called when an objective is finished by the player, and the next should show in the UI
        /// </summary>
        public void OnTaskComplete()
        {
            data.Complete = true;
            Save();
        }

        /// <summary>
        /// Called when the user has found an objective
        /// </summary>
        public void OnTaskSelected()
        {
            data.IsNewObjective = false;
            Save();
        }

        public void Load()
        {
            data = ObjectiveData.Load(id);
        }

        public void Save()
        {
            data.Save(id);
        }
	}
}
