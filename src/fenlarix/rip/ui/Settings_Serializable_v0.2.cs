/*
 * Keeps player settings for brightness, three volumes and subtitles. SettingsData is the
 * serializable store that carries the defaults. SettingsSaveData wraps a private SettingsData
 * instance, exposes read-only properties, and changes values only through Update methods that also
 * log the new value.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
	[Serializable]
	public sealed class SettingsData
	{
		/// <summary>
		/// The defaults are brightness 1, each volume 5 and subtitles 1, and a new SettingsSaveData
		/// starts from these values.
		/// </summary>
		[SerializeField]
		private int _brightness = 1;
		[SerializeField]
		private int _dialogueVolume = 5;
		[SerializeField]
		private int _sfxVolume = 5;
		[SerializeField]
		private int _musicVolume = 5;
		[SerializeField]
		private int _subtitles = 1;//on

		public int Brightness
		{
			get { return _brightness; }
			set{ _brightness = value;}
		}
		public int DialogueVolume
		{
			get { return _dialogueVolume; }
			set { _dialogueVolume = value; }
		}
		public int SfxVolume
		{
			get { return _sfxVolume; }
			set { _sfxVolume = value; }
		}

		public int MusicVolume
		{
			get { return _musicVolume; }
			set { _musicVolume = value; }
		}

		public int Subtitles
		{
			get { return _subtitles; }
			set { _subtitles = value; }
		}
	}



	public sealed class SettingsSaveData
	{
		/// <summary>
		/// The reference is fixed at construction, but its contents change through the Update
		/// methods.
		/// </summary>
		private readonly SettingsData _settingsData;

		public SettingsSaveData()
		{
			_settingsData = new SettingsData();
		}

		public int Brightness
		{
			get { return _settingsData.Brightness; }
		}

		public int DialogueVolume
		{
			get { return _settingsData.DialogueVolume; }
		}
		public int SfxVolume
		{
			get { return _settingsData.SfxVolume; }
		}

		public int MusicVolume
		{
			get { return _settingsData.MusicVolume; }
		}

		public int Subtitles
		{
			get { return _settingsData.Subtitles; }
		}

		/// <summary>
		/// Stores the value as given and logs it.
		/// </summary>
		public void UpdateBrightness(int value)
		{
			_settingsData.Brightness = value;
			Debug.Log("BRIGHTNESS = " + value);
		}
		public void UpdateDialogueVolume(int value)
		{
			_settingsData.DialogueVolume = value;
			Debug.Log("DIALOGUE VOL = " + value);
		}
		public void UpdateSfxVolume(int value)
		{
			_settingsData.SfxVolume = value;
			Debug.Log("SFX VOL = " + value);
		}
		public void UpdateMusicVolume(int value)
		{
			_settingsData.MusicVolume = value;
			Debug.Log("MUSIC VOL = " + value);
		}
		public void UpdateSubtitles(int value)
		{
			_settingsData.Subtitles = value;
			// Logs OFF only when the value is 0; any other value is reported as ON.
			Debug.Log("SUBTITLES = " + ((value == 0) ? "OFF" : "ON"));
		}
	}

}
