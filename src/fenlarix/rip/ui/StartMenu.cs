/*
 * Runs a start menu that swaps the start panel for a level-select panel and loads chapters or
 * scenes. Chapter and scene loads go through Chapter, while ELevel loads go through the
 * SceneLoader found under LoadingScreen. LoadChapter1 to LoadChapter7 each pass one fixed ELevel
 * and take no arguments.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fenlarix.rip.ui
{
	public sealed class StartMenu : MonoBehaviour
	{
		public GameObject StartMenuPanel;
		public GameObject LevelSelectMenuPanel;
		public GameObject LoadingScreen;

		// Use this for initialization
		void Start()
		{
			StartMenuPanel.SetActive(true);
			LevelSelectMenuPanel.SetActive(false);
		}

		// Update is called once per frame
		void Update()
		{

		}

		public void StartButtonClicked()
		{
			StartMenuPanel.SetActive(false);
			LevelSelectMenuPanel.SetActive(true);
		}

		public void LoadChapter(ChapterDataSO chapter)
		{
			Chapter.LoadChapterAndScene(chapter);
		}

		public void LoadScene(SceneDataSO scene)
		{
			Chapter.LoadSaveDataScene(scene);
		}

		public void LoadChapter(ELevel levelToLoad)
		{
			// If no SceneLoader is found under LoadingScreen, the load request is dropped without
			// any message.
			SceneLoader sceneLoader = LoadingScreen.GetComponentInChildren<SceneLoader>();

			if(sceneLoader)
			{
				sceneLoader.InitiateLoadOfNextLevel(levelToLoad);
			}
		}

		public void LoadChapter1()
		{
			LoadChapter(ELevel.NorwayHutInterior);
		}

		public void LoadChapter2()
		{
			LoadChapter(ELevel.NorwayHutExterior);
		}
		public void LoadChapter3()
		{
			LoadChapter(ELevel.NorwayExterior);
		}

		public void LoadChapter4()
		{
			LoadChapter(ELevel.NorwayChurchExterior);
		}
		public void LoadChapter5()
		{
			LoadChapter(ELevel.NorwayChurchInterior);
		}

		public void LoadChapter6()
		{
			LoadChapter(ELevel.Docks);
		}

		public void LoadChapter7()
		{
			LoadChapter(ELevel.TenBells);
		}
	}
}
