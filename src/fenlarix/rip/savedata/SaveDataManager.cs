using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using fenlarix.rip.ui;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace fenlarix.rip.savedata
{
	/// <summary>
	/// Singleton that keeps the Guid-keyed JSON save store and moves it between memory, PlayerPrefs
	/// and a binary file next to the application data folder.
	/// </summary>
	public sealed class SaveDataManager : Singleton<SaveDataManager>
	{
		public delegate void SaveDataManagerCallback();

		public event SaveDataManagerCallback OnLoadDataFailed;

		/// <summary>
		/// PlayerPrefs has no bool type, so flags are stored as these two ints.
		/// </summary>
		public static readonly int TRUE = 1;
		public static readonly int FALSE = 0;

		//the keys used to save stuff in PlayerPrefs
		private static readonly string LEVEL_TO_LOAD = "LEVEL_TO_LOAD";
		private static readonly string SAVED_GAME_EXISTS = "SAVED_GAME_EXISTS";
		public static readonly string DISABLE_SAVES = "DISABLE_SAVES";
		//save data stuff
		private static readonly string saveDataFilename = "save_data.bin";

		//the asset name of the disablesaves file
		public static readonly string disableSavesPrefabAsset = "SaveConfig/NoSaves";
		private static bool messagedSavesDisabled;

		/// <summary>
		/// Only savedGameExists is used here; it is read from and written to PlayerPrefs, not the
		/// binary file.
		/// </summary>
		private SaveData _saveData = new SaveData();

		private bool dataLoaded;

		//dictionary holder
		//data manager is used to construct data from objects in these dictionaries

		//when trying to construct data for game state, we look in the dictionary for an entry with the game state's key
		//and save that json string in that key.

		//when trying to restore data during load. we look for the game state's key and construct it from that key.
		private Dictionary<Guid, string> _saveDataDictionary = new Dictionary<Guid, string>();

		//prevents us from saving at all
		private bool savesInhibited;
		//when false, save data is not written to the file
		private bool saveDataCanBeWrittenToFile = true;

		/// <summary>
		/// While inhibited, Save() returns before saving the actor list or writing anything.
		/// </summary>
		public void Inhibit(bool value)
		{
			savesInhibited = value;
		}

		//if you want to save something into save data, others should call this function as they make new
		//dictionaries for their components of the save data
		public void Save()
		{
		    // Inhibiting skips both the actor list save and the file write, not just the write.
		    if (savesInhibited)
		    {
		        return;
		    }
		    // Save the actor list now, so that the current stage's actors are all included in it.
		    Singleton<ActorList>.Instance.Save();
		    // WriteSaveData has its own checks, so Save() can still write nothing when saves are
		    // disabled or a load is in progress.
		    WriteSaveData();
		}
		
		/// <summary>
		/// Adds a Json string to begin tracking. Save() will add this Json to the save file.
		/// </summary>
		/// <param name="id">ID of the entity or object that owns the Json</param>
		/// <param name="jsonString">The Json data string</param>
		/// <param name="autoSave">Indicates if an auto write to the save file is desired</param>
		public void AddJsonData(Guid id, string jsonString, bool autoSave = false)
		{
			// Adding an id that is already present replaces its JSON, so each id holds one entry.
			if (_saveDataDictionary.ContainsKey(id))
			{
				_saveDataDictionary[id] = jsonString;
			}      
			else
			{
				_saveDataDictionary.Add(id, jsonString);
			}
			if(autoSave)
				Save();
		}

		/// <summary>
		/// Gets the Json data that belongs to the id given.
		/// </summary>
		/// <param name="id">Entity Guid</param>
		/// <param name="data_OUT">The Json string output</param>
		/// <returns>True when the operation is successful, otherwise false </returns>
		public bool GetJsonData(Guid id, out string data_OUT)
		{
			return _saveDataDictionary.TryGetValue (id, out data_OUT);
		}
		/// <summary>
		/// Gets the Json data that belongs to the id given.
		/// </summary>
		/// <param name="id">Entity ID</param>
		/// <param name="data_OUT">The Json string output</param>
		/// <returns>True when the operation is successful, otherwise false </returns>
		public bool GetJsonData(EntityID id, out string data_OUT)
		{
			return _saveDataDictionary.TryGetValue(id.Guid, out data_OUT);
		}

		/// <summary>
		/// A missing file leaves the dictionary as it was and returns before dataLoaded is set;
		/// force is not read.
		/// </summary>
		public void ReadSaveData(bool force = false)
	    {
	        if (SavesDisabled())
	        {
	            return;
	        }

	        bool shouldLoad =  true;

		    if (shouldLoad)
	        {
				string saveDataFilePath = GetSaveDataFilePath();

	            // This flag comes from PlayerPrefs even when the file is missing.
	            _saveData.savedGameExists = PlayerPrefs.GetInt(SAVED_GAME_EXISTS, FALSE) == TRUE;

                if (!File.Exists(saveDataFilePath)) {
                    Debug.Log("File not found! " + saveDataFilePath);
                    return;
                }
                Debug.Log("Reading save data from " + saveDataFilePath);
                try {
                    var fi = new FileInfo(saveDataFilePath);
                    using (FileStream fs = fi.OpenRead())
                    using (var reader = new BinaryReader(fs)) {
                        // File layout, matching WriteSaveData: an Int32 count, then per entry 16
                        // Guid bytes, a bool for has-value, and the string only when that bool is
                        // true.
                        int count = reader.ReadInt32();
                        var dictionary = new Dictionary<Guid, string>();
                        for (int i = 0; i < count; i++) {
                            Guid key = new Guid(reader.ReadBytes(16));
                            // A false marker restores the entry as null, so null values
                            // round-trip.
                            string value = reader.ReadBoolean() ? reader.ReadString() : null;
                            dictionary[key] = value;
                        }
                        // The dictionary is swapped in only after every entry has been read, so a
                        // read that throws partway leaves the old data in place.
                        _saveDataDictionary = dictionary;
                    }
                } catch (FileNotFoundException) {

                    // Only FileNotFoundException is caught here; a truncated or corrupt file
                    // throws out of this method.
                    Debug.Log("Could not read savegame file! " + saveDataFilePath);
                }
            }

	        dataLoaded = true;
		}

		private static string GetPath()
		{
			// Application.dataPath gives no trailing slash, so one is added before the file name.
			string path = Application.dataPath;
			path += "/";
		    return path;
        }

        private static string GetSaveDataFilePath()
        {
            string saveDataFilePath = SaveDataManager.GetPath();
            saveDataFilePath += saveDataFilename;
            return saveDataFilePath;
        }

        /// <summary>
        /// Saves being disabled or a load in progress block the write, and then PlayerPrefs is not
        /// touched either.
        /// </summary>
        public void WriteSaveData()
		{
			if (SavesDisabled())
			{
			    return;
            }

			if (!saveDataCanBeWrittenToFile)
			{
			    return;
			}

			// The flag is committed to PlayerPrefs before the file write, so it is stored even
			// when the file write fails.
			PlayerPrefs.SetInt(SAVED_GAME_EXISTS, BoolToInt(_saveData.savedGameExists));
			PlayerPrefs.Save();

			string saveDataFilePath = GetSaveDataFilePath();
			Debug.Log("Writing save data to " + saveDataFilePath);

			try
			{
				// Serialize the save data to a file
				FileInfo fi = new FileInfo(saveDataFilePath);
				// Create() truncates any existing file, so each write replaces the whole save.
				using (var fs = fi.Create())
				using (var writer = new BinaryWriter(fs))
				{
					// Count comes first so ReadSaveData knows how many entries follow.
					writer.Write(_saveDataDictionary.Count);
					foreach (KeyValuePair<Guid, string> pair in _saveDataDictionary)
					{
						writer.Write(pair.Key.ToByteArray());
						writer.Write(pair.Value != null);
						if (pair.Value != null)
						{
							writer.Write(pair.Value);
						}
					}
					writer.Flush();
				}
			}
			catch(Exception)
			{
				Debug.Log("Unable to write to file " + saveDataFilePath);
			}

			// Serialize the save data into ascii for debugging

			string asciiSaveData = new string(_saveDataDictionary
				.SelectMany(p => p.Key + ": " + p.Value + "\n")
				.ToArray());

			// A plain-text copy with a .txt extension is written beside the binary file, e.g.
			// save_data.bin gives save_data.txt.
			SaveGame.SaveData(asciiSaveData, Path.ChangeExtension( saveDataFilePath,".txt"));
		}

        private static int BoolToInt(bool bValue)
        {
            return bValue ? TRUE : FALSE;
        }

        public void SetLevelToLoad(string levelToLoad)
	    {
	        PlayerPrefs.SetString(LEVEL_TO_LOAD, levelToLoad);
	    }

		public bool GetLevelToLoad(out string levelToLoad_OUT)
		{
			levelToLoad_OUT = null;
		    // Both a missing key and an empty string count as no level.
		    string levelToLoad = PlayerPrefs.GetString(LEVEL_TO_LOAD, null);
		    if (string.IsNullOrEmpty(levelToLoad))
		    {
		        return false;
		    }
		    levelToLoad_OUT = levelToLoad;
		    return true;
		}

	    /// <summary>
	    /// Clears only the PlayerPrefs keys; the save file on disk stays.
	    /// </summary>
	    public void DeleteSaveData()
	    {
			PlayerPrefs.DeleteKey(LEVEL_TO_LOAD);
			PlayerPrefs.DeleteKey(SAVED_GAME_EXISTS);
	    }

	    private static void DeleteSaveDataFile()
	    {
			string saveDataFilePath = GetSaveDataFilePath();
		    TryDeleteFile(saveDataFilePath);
		    Debug.Log("Deleted save data @ " + saveDataFilePath);

		    string textFilePath = Path.ChangeExtension(saveDataFilePath, ".txt");
		    TryDeleteFile(textFilePath);
	    }


	    private static void TryDeleteFile(string path)
	    {
		    try
		    {
			    System.IO.File.Delete(path);
		    }
		    catch (System.IO.IOException e)
		    {
			    Debug.LogWarning("Failed to delete save @ " + path + "\nexception: " + e.Message);
		    }
	    }
        
	    /// <summary>
	    /// A DISABLE_SAVES PlayerPrefs key takes priority over the NoSaves resource; if neither
	    /// exists, saves are enabled.
	    /// </summary>
	    private static bool SavesDisabled()
	    {
		    //gets overriden in an editor window, used for testing saves enabled/disabled
			bool disableSaves = false;

            string fallback = "SavesDisabled: ";

            if (PlayerPrefs.HasKey(DISABLE_SAVES))
            {
                disableSaves = (PlayerPrefs.GetInt(DISABLE_SAVES, FALSE) == SaveDataManager.TRUE);
                if (!messagedSavesDisabled)
                {
                    fallback += "using PlayerPrefs key. ";
                }

            }
            else
            {
                //try accessing the prefab
                DisableSaves disableSavesObject = Resources.Load(disableSavesPrefabAsset, typeof(DisableSaves)) as DisableSaves;
                if (disableSavesObject != null)
                {
                    disableSaves = disableSavesObject.savesDisabled;
                    if (!messagedSavesDisabled)
                    {
                        fallback += "using Prefab file '" + disableSavesPrefabAsset + "'. ";
                    }
                }
                else
                {
                    if (!messagedSavesDisabled)
                    {
                        fallback += "Couldn't find Prefab file '" + disableSavesPrefabAsset + "'. ";
                    }
                }
            }

            // The status is logged once per singleton lifetime, and AwakeSingleton resets the
            // flag.
            if (!messagedSavesDisabled)
            {
                if (disableSaves)
                {
                    Debug.LogWarning("Saves are Disabled!");
                }
                else
                {
                    Debug.Log("Saves are Enabled");
                }
                messagedSavesDisabled = true;
            }
			return disableSaves;
	    }


	    /// <inheritdoc />
	    protected override void AwakeSingleton()
	    {
	        messagedSavesDisabled = false;
		    base.AwakeSingleton();
	        // Persist is set after the base awake has run.
	        Persist = true;
	    }
		/// <inheritdoc />
	    protected override void OnDestroy()
	    {
	        // Delete save data on quit.
            DeleteSaveData();
            Debug.Log ("** Deleting save data on quit! **");
	        base.OnDestroy();
	    }


        private void WriteChapterName()
        {
        }


        public static void LoadSaveGame(ChapterDataSO defaultChapter, SceneDataSO defaultScene)
        {
            // A null scene falls back to a null name and time of day.
            LoadSaveGame(defaultChapter, defaultScene == null ? default(string) : defaultScene.SceneName, defaultScene == null ? default(TimeOfDaySO) : defaultScene.TimeOfDay);
        }

        public static void LoadSaveGame(ChapterDataSO defaultChapter, string defaultScene, TimeOfDaySO defaultTimeOfDay)
	    {
	        var valid = false;

	        ChapterDataSO chapter = defaultChapter;
	        string scene = defaultScene;

	        // File writes are blocked while state is restored so saves triggered during loading
	        // cannot overwrite the file being read; it is set back to true on every path below.
	        Singleton<SaveDataManager>.Instance.saveDataCanBeWrittenToFile = false;
	        try
	        {
                
	            // Load save data from native file
	            Singleton<SaveDataManager>.Instance.ReadSaveData();

	            Singleton<HUD>.Instance.RebuildHUD();

                GameState.LoadGameStateData();

	            Singleton<StoryStateController>.Instance.Load();
	            Singleton<ActorList>.Instance.VerifyLoadData();


                
                // Actors are created differently, so mark a global var to tell the ActorList (which
                // will persist through the scene loading) that when a new scene is loaded, we won't
                // be building it based on the default scene data (from a SceneBeacon), but from
                // the already defined scene data in the ActorList.
                ActorList.LoadActorListFromSaveGameOnNextSceneLaunch = true;

                // Restored chapter and scene take priority; the defaults are used only when game
                // state has none.
                chapter = GameState.CurrentChapter == null ? defaultChapter : GameState.CurrentChapter;

                scene = GameState.CurrentScene == null ? defaultScene : GameState.CurrentScene;

                // Fetch and set the time of day
                TimeOfDaySO[] timeOfDayStack;

                var implicitTimeOfDay = GameState.CurrentTimeOfDay;
                if (implicitTimeOfDay == null)
                {
                    // A single explicit time of day wins over the stack and is then cleared so it
                    // applies only once.
                    timeOfDayStack = GameState.CurrentTimeOfDayStack == null ? new[] {defaultTimeOfDay} : GameState.CurrentTimeOfDayStack;
                }
                else
                {
                    timeOfDayStack = new[] {implicitTimeOfDay};
                    GameState.CurrentTimeOfDay = null;
                }

	            Singleton<StageCoordinator>.Instance.LoadTimeOfDayStack(timeOfDayStack);

	            //if we actually loaded the state, we will make a !=null gamestate
	            valid = Singleton<GameState>.Instance.IsValid();

	        }
	        catch (Exception e)
	        {   
	            Debug.LogError("Error reading in load data:\n" + e);
	            valid = false;
	        }

	        // Any exception above counts as an invalid load and raises OnLoadDataFailed instead of
	        // loading a scene.
	        if (valid)
	        {

				InputManager.ClearBlocks ();
                Chapter.LoadChapter(chapter);

				SceneLoaderAdditive loader = Singleton<SceneLoaderAdditive>.Instance;
	            // The cast to object makes this a plain reference null check, skipping Unity's
	            // overloaded null comparison.
	            if ((object)loader != null)
	            {
	                // Let the SLA load the scene.
	                loader.RequestSceneLoad(scene, string.Empty, true, FadeOut.FadeType.OutToBlack);
	            }
	        }
	        else
	        {
	            var loadDataFailedHandler = Singleton<SaveDataManager>.Instance.OnLoadDataFailed;

	            if (loadDataFailedHandler != null)
	            {
	                loadDataFailedHandler();
	            }
	        }
	        Singleton<SaveDataManager>.Instance.saveDataCanBeWrittenToFile = true;
	    }


	    /// <summary>
	    /// Returns false whenever saves are disabled, even if the file exists.
	    /// </summary>
	    public static bool SaveGameExists()
	    {
	        return Singleton<SaveDataManager>.Instance.SaveExists();
	    }

		bool SaveExists()
		{
		    if (SavesDisabled())
		    {
		        return false;
		    }

			string saveDataFilePath = GetSaveDataFilePath();
		    return File.Exists(saveDataFilePath);
		}


		/// <summary>
		/// Removes the save files and clears memory state, but the PlayerPrefs keys stay.
		/// </summary>
		public void CleanSaveData()
		{
			DeleteSaveDataFile();
			_saveDataDictionary.Clear();
			GameState.ClearGameStateData();

			ActorList.Clear ();

			Singleton<ObjectiveGraph>.Instance.Clear();
			Singleton<HUD>.Instance.RebuildHUD();
		}
	}
}
