/*
 * Component that starts a per-chapter custom interaction, chosen from a
 * ChapterSelectorCollectionSO, each time the ObjectiveGraph reports a chapter load. Awake
 * registers it with the StageCoordinator and builds a chapter-to-interaction lookup. During
 * OnInitialise it subscribes to the OnLoadChapter event and triggers once for the chapter already
 * current. Each trigger reads the current chapter from the ObjectiveGraph and calls OnCustomStart
 * on that chapter's mapped interaction, if it has one.
 */
using fenlarix.rip.ui;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class ChapterSelector : MonoBehaviour, ITriggerable, ISceneSetup
	{
		[SerializeField]
		private ChapterSelectorCollectionSO chapterSelectorCollectionSO;

		/// <summary>
		/// Filled in Init; only the first entry for each chapter is kept, and later duplicates are
		/// ignored.
		/// </summary>
		private Dictionary<ChapterDataSO, InteractionSO> data = new Dictionary<ChapterDataSO, InteractionSO>();

		public ChapterSelectorCollectionSO Collection { get { return chapterSelectorCollectionSO; } set { chapterSelectorCollectionSO = value; }}

		private ChapterDataSO lastKnownChapter;


		/// <summary>
		/// Whether the scene setup was completed
		/// </summary>
		private bool sceneSetupDone;

		/// <summary>
		/// Unity allows parentless objects to remain after the application is completely closed. 
		/// This handles the early return necessary to prevent MissingReferenceExceptions from occurring after a session has ended.
		/// </summary>
		private bool applicationQuitting = false;

		/// <summary>
		/// Does nothing without a collection asset, and it only runs from Awake, so assigning
		/// Collection after Awake leaves the lookup unchanged.
		/// </summary>
		private void Init()
		{
			if (chapterSelectorCollectionSO)
			{
				foreach (ChapterSelectorData chapterSelectorData in chapterSelectorCollectionSO.Items)
				{
					if (!data.ContainsKey(chapterSelectorData.Chapter))
					{
						data.Add(chapterSelectorData.Chapter, chapterSelectorData.Interaction);
					}
				}
			}
		}

		private void OnLoadChapter()
		{
			((ITriggerable)this).OnTrigger();
		}

		bool ITriggerable.OnTrigger()
		{
			var chapter = Singleton<ObjectiveGraph>.Instance?.CurrentChapter;
			// Reports failure when no ObjectiveGraph instance exists or it has no current chapter.
			if (!chapter) return false;

			//manually triggers *custom* interaction
			lastKnownChapter = chapter;
			// A chapter without a mapping skips the custom start and still returns true.
			if (data.TryGetValue(chapter, out InteractionSO interaction))
			{
				var interactable = interaction.Interaction;
				if (!interactable) return false;

				// A missing interactable or a refused OnCustomStart returns false before the
				// journal step is reached.
				if (!interactable.Get().OnCustomStart()) return false;
			}

			if (chapter != lastKnownChapter)
			{
				if (chapter.BaseInventoryJournal)
				{
					chapter.BaseInventoryJournal?.LoadJournal(true);
				}
				else
				{
					Singleton<JournalLoadManager>.Instance.RemoveInventoryJournal();
				}
				Singleton<JournalLoadManager>.Instance.AddInteractions(chapter.CoreJournalInteractions);
			}

			return true;
		}


		#region Scene load methods

		SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.CharacterRoster; } }        

        void ISceneSetup.Register()
		{
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}
		void ISceneSetup.Unregister()
		{
			// The double negation applies Unity's bool conversion, so a destroyed coordinator is
			// treated like a missing one.
			if(!!Singleton<StageCoordinator>.Instance)
			{
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		void ISceneSetup.OnSceneBeacon()
		{
		}

		void ISceneSetup.OnAwake()
		{
			if (sceneSetupDone) return;
		}

		/// <summary>
		/// Subscribes so that later chapter loads re-trigger this component, then triggers once for
		/// the chapter that is already current.
		/// </summary>
		void ISceneSetup.OnInitialise()
		{
			if (sceneSetupDone) return;

			var objectiveGraph = Singleton<ObjectiveGraph>.Instance;

			if (objectiveGraph)
			{
				// Removing the handler before adding it keeps a single subscription even if this
				// phase runs more than once.
				objectiveGraph.OnLoadChapter -=  OnLoadChapter;
				objectiveGraph.OnLoadChapter +=  OnLoadChapter;
			}

			((ITriggerable)this).OnTrigger();

		}

		void ISceneSetup.OnStart()
		{
			if (sceneSetupDone) return;
		}

		/// <summary>
		/// Once sceneSetupDone is set, the phase handlers return early, but the OnLoadChapter
		/// subscription stays in place until OnDestroy.
		/// </summary>
		void ISceneSetup.OnSceneSetupComplete()
		{
			if (sceneSetupDone) return;

			sceneSetupDone = true;
			((ISceneSetup)this).Unregister();
			
		}

		#endregion

		/// <summary>
		/// Registration is limited to play mode, whereas Init runs in every case.
		/// </summary>
		private void Awake()
		{
			// Start loading directly from Awake()
			if (!sceneSetupDone && Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
			Init();
		}

		private void OnDestroy()
		{
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
			// Unsubscribes whether or not the application is quitting, but only when an
			// ObjectiveGraph instance is still available.
			var objectiveGraph = Singleton<ObjectiveGraph>.Instance;

			if (objectiveGraph)
			{
				objectiveGraph.OnLoadChapter -= OnLoadChapter;
			}
		}

		private void OnApplicationQuit()
		{
			applicationQuitting = true;
		}
	}
}
