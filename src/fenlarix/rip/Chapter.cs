/*
 * Component that switches the game to a chapter, optionally also loading a scene, either when
 * triggered or automatically during scene setup. The static loaders hand the chapter to the
 * ObjectiveGraph and swap the inventory journal and core journal interactions only when the
 * chapter differs from the current one. They then record the chapter in GameState, and scene loads
 * go through SceneLoaderAdditive. As an ISceneSetup, the component registers with the
 * StageCoordinator in Awake, triggers itself in OnInitialise when configured to, and unregisters
 * once setup completes or when destroyed.
 */
using fenlarix.rip.ui;
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class Chapter : MonoBehaviour, ITriggerable, ISceneSetup
	{
		[SerializeField]
		private ChapterDataSO chapter;

		[SerializeField]
		private bool loadScene;

		[SerializeField]
		private FadeOut.FadeType loadingFadeStyle = FadeOut.FadeType.OutToBlack;

		[SerializeField]
		private bool triggerUpdateAtLevelLoad = true;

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
		/// Flags loading as in progress first and falls back to the chapter's BaseLevel when no
		/// scene is given. It then applies that scene's time of day if it has one, loads the
		/// chapter with triggerCallback false, and finally requests the scene.
		/// </summary>
		public static void LoadChapterAndScene(ChapterDataSO chapter, SceneDataSO sceneToLoad = null, FadeOut.FadeType fadeStyle = FadeOut.FadeType.OutToBlack)
		{ 
			Singleton<StageCoordinator>.Instance.NotifyStillLoading("Chapter, LoadChapterAndScene", false);
			if (null == sceneToLoad)
			{
				sceneToLoad = chapter.BaseLevel;
			}
			// The null-conditional covers a chapter whose BaseLevel is also null; in that case
			// LoadScene later returns without loading anything.
			if (null != sceneToLoad?.TimeOfDay)
			{
				Singleton<StageCoordinator>.Instance.SetTimeOfDay(sceneToLoad.TimeOfDay, false, false);
			}
 			LoadChapter(chapter, false);
			LoadScene(sceneToLoad, fadeStyle);
		}

		public static void LoadChapter(ChapterDataSO chapter)
		{
			LoadChapter(chapter, true);
		}

		private static void LoadChapter(ChapterDataSO chapter, bool triggerCallback)
		{
			var hud = Singleton<HUD>.Instance;
			var objectiveGraph = Singleton<ObjectiveGraph>.Instance;

			// Captured before objectiveGraph.LoadChapter runs, so the comparison below uses the
			// value from before that call. It is null when no ObjectiveGraph exists, which makes
			// any chapter count as new.
			ChapterDataSO currentChapter = objectiveGraph?.CurrentChapter;
			if(objectiveGraph)
			{
				objectiveGraph.LoadChapter(chapter, triggerCallback);
			}
			// Loading the chapter that is already current skips this block, so repeated triggers
			// neither reload the journal nor re-add the interactions.
			if(currentChapter != chapter) 
			{
				if (chapter.BaseInventoryJournal)
				{
					chapter.BaseInventoryJournal?.LoadJournal(true);
				}
				else
				{
					// A chapter without a base journal removes whatever inventory journal was
					// loaded.
					Singleton<JournalLoadManager>.Instance.RemoveInventoryJournal();
				}
				Singleton<JournalLoadManager>.Instance.AddInteractions(chapter.CoreJournalInteractions);
			}
			GameState.CurrentChapter = chapter;
		}

		public static void LoadSaveDataScene(SceneDataSO scene)
		{
			// A null scene returns early; otherwise the call goes to the loader's
			// LoadSaveDataScene when the singleton returns an instance.
			if (null == scene) return;

			var sceneLoader = Singleton<SceneLoaderAdditive>.Instance;
			sceneLoader?.LoadSaveDataScene();
		}

		public static void LoadScene(SceneDataSO scene)
		{
			LoadScene(scene, FadeOut.FadeType.OutToBlack);
		}

		public static void LoadScene(SceneDataSO scene, FadeOut.FadeType fadeStyle)
		{
			if (null == scene) return;

			var sceneLoader = Singleton<SceneLoaderAdditive>.Instance;
			// Requests the load by scene name, with an empty second argument, true, and the given
			// fade style. The call is skipped when the singleton returns null.
			sceneLoader?.RequestSceneLoad(scene.SceneName, string.Empty, true, fadeStyle);
		}

		/// <summary>
		/// Unless loadScene is set, this loads only the chapter, with the objective graph callback.
		/// When loadScene is set, it loads the chapter and its BaseLevel with the configured fade.
		/// It reports success in both cases.
		/// </summary>
		bool ITriggerable.OnTrigger()
		{
			if (!loadScene)
			{
				LoadChapter(chapter);
			}
			else
			{
				LoadChapterAndScene(chapter, null, loadingFadeStyle);
			}

			return true;
		}

		#region Scene load methods

		/// <summary>
		/// Registers with the StageCoordinator at CharacterRoster priority.
		/// </summary>
		SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.CharacterRoster; } }

		void ISceneSetup.Register()
		{		
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}
		void ISceneSetup.Unregister()
		{
			// The double negation applies Unity's bool conversion, so a destroyed coordinator is
			// treated like a missing one.
			if (!!Singleton<StageCoordinator>.Instance)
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
		/// This is the only phase here that does work: it triggers the chapter load unless setup
		/// has already finished or triggerUpdateAtLevelLoad is off.
		/// </summary>
		void ISceneSetup.OnInitialise()
		{
			if (sceneSetupDone) return;
			if (triggerUpdateAtLevelLoad)
			{
				((ITriggerable)this).OnTrigger();
			}
		}

		void ISceneSetup.OnStart()
		{
			if (sceneSetupDone) return;
		}

		/// <summary>
		/// Marks setup as done before unregistering, so any later phase callback returns at its
		/// guard.
		/// </summary>
		void ISceneSetup.OnSceneSetupComplete()
		{
			if (sceneSetupDone) return;
			sceneSetupDone = true;
			((ISceneSetup)this).Unregister();
			
		}

		#endregion


		/// <summary>
		/// Registration only happens in play mode, so edit-mode instances never take part in scene
		/// setup.
		/// </summary>
		private void Awake()
		{
			// Start loading directly from Awake()
			if (!sceneSetupDone && Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}


		/// <summary>
		/// Skipped while the application is quitting, which the applicationQuitting flag tracks.
		/// </summary>
		private void OnDestroy()
		{
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		private void OnApplicationQuit()
		{
			applicationQuitting = true;
		}
	}
}
