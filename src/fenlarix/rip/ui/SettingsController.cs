/*
 * Links the settings sliders to saved settings, audio engine parameters and the HUD. Initialise
 * must run before any handler, because it creates the SettingsSaveData they write to and attaches
 * each slider's listener. The slider handlers save the slider value truncated to an int, apply a
 * scaled value, and post a feedback sound whose playing ID is kept in audioHandle.
 */
using fenlarix.rip.ui;
using fenlarix.rip.savedata;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace fenlarix.rip.ui
{
	public sealed class SettingsController : MonoBehaviour
	{
		public delegate void SubtitlesEvent();
		public event SubtitlesEvent OnSubtitlesEnabled;
		public event SubtitlesEvent OnSubtitlesDisabled;

		[SerializeField] private Slider _brightnessSlider;
		[SerializeField] private Slider _sfxSlider;
		[SerializeField] private Slider _dialogueSlider;
		[SerializeField] private Slider _musicSlider;
		[SerializeField] private Slider _subTitlesSlider;

		private SettingsSaveData _settingsSaveData;
		[SerializeField] private bool isFrontEnd = false;

		/// <summary>
		/// Playing ID of the last posted sound. The SFX and dialogue handlers stop it before
		/// posting again, and zero means there is nothing to stop.
		/// </summary>
		private uint audioHandle;

		public void Initialise()
		{
			_settingsSaveData = new SettingsSaveData();
			_brightnessSlider.onValueChanged.AddListener((float a) => { OnBrightnessValueChanged(); });
			_sfxSlider.onValueChanged.AddListener((float a) => { OnSfxVolumeChanged(); });
			_dialogueSlider.onValueChanged.AddListener((float a) => { OnDialogueVolumeChanged(); });
			_musicSlider.onValueChanged.AddListener((float a) => { OnMusicVolumeChanged(); });
			_subTitlesSlider.onValueChanged.AddListener((float a) => { OnSubtitlesEnabledChanged(); });
		}

		// ////////////////////////////////////////
		// Handlers
		// ////////////////////////////////////////
		public void OnBrightnessValueChanged()
		{
			_settingsSaveData.UpdateBrightness((int)_brightnessSlider.value);

			// Example: a slider value of 5 gives 5 × 0.1 × 2 = 1.0, and 10 gives 2.0. The HUD
			// receives it only outside the front end.
			float brightnessValue = _brightnessSlider.value * 0.1f;

			brightnessValue *= 2f;

			if (isFrontEnd == false)
			{
				Singleton<HUD>.Instance.OnBrightnessUpdate(brightnessValue);
			}
			audioHandle = AkSoundEngine.PostEvent(AkEventId.PLAY_SETTINGS_SLIDER_ADJUST, gameObject);
		}

		public void OnSfxVolumeChanged()
		{
			if (audioHandle != 0)
			{
				AkSoundEngine.StopPlayingID(audioHandle);
				audioHandle = 0;
			}

			// Example: a slider value of 7 gives 0.7, while 15 gives 1.5, which is clamped to 1.0.
			// The saved value is the truncated slider value, so 7.6 is stored as 7.
			float volume = _sfxSlider.value * 0.1f;
			volume = Mathf.Clamp01(volume);

			_settingsSaveData.UpdateSfxVolume((int)_sfxSlider.value);
			AkSoundEngine.SetRTPCValue("Audio_Settings_SFX", volume);

			audioHandle = AkSoundEngine.PostEvent(AkEventId.PLAY_SETTINGS_SLIDER_ADJUST, gameObject);
		}

		public void OnDialogueVolumeChanged()
		{
			if (audioHandle != 0)
			{
				AkSoundEngine.StopPlayingID(audioHandle);
				audioHandle = 0;
			}

			float volume = _dialogueSlider.value * 0.1f;
			volume = Mathf.Clamp01(volume);

			_settingsSaveData.UpdateDialogueVolume((int)_dialogueSlider.value);
			AkSoundEngine.SetRTPCValue("Audio_Settings_VOX", volume);
			// The sample dialogue event's ID goes into audioHandle so the next change can stop it.
			// The slider sound posted after it is not tracked.
			audioHandle = AkSoundEngine.PostEvent("Play_ch1_fey_int_mortuary_nigh_core_03", gameObject);
			AkSoundEngine.PostEvent(AkEventId.PLAY_SETTINGS_SLIDER_ADJUST, gameObject);
		}

		public void OnMusicVolumeChanged()
		{
			float volume = _musicSlider.value * 0.1f;
			volume = Mathf.Clamp01(volume);

			_settingsSaveData.UpdateMusicVolume((int)_musicSlider.value);
			AkSoundEngine.SetRTPCValue("Audio_Settings_MUS", volume);

			audioHandle = AkSoundEngine.PostEvent(AkEventId.PLAY_SETTINGS_SLIDER_ADJUST, gameObject);
		}

		/// <summary>
		/// Refreshes the subtitle state and fires the matching event, without the toggle sound that
		/// OnSubtitlesEnabledChanged posts.
		/// </summary>
		public void InitialiseSubitlesEnabled()
		{
			RefreshSubtitlesEnabled();
		}

		private void RefreshSubtitlesEnabled()
		{
			// Clamp01 followed by the int cast means only values of 1 or more count as enabled,
			// while 0.5 truncates to 0.
			int subtitlesEnabledInPrefs = (int)Mathf.Clamp01(_subTitlesSlider.value);
			_settingsSaveData.UpdateSubtitles(subtitlesEnabledInPrefs);

			if (subtitlesEnabledInPrefs == 0)
			{
				OnSubtitlesDisabled?.Invoke();
			}
			else
			{
				OnSubtitlesEnabled?.Invoke();
			}
		}
		public void OnSubtitlesEnabledChanged()
		{
			RefreshSubtitlesEnabled();
			audioHandle = AkSoundEngine.PostEvent(AkEventId.PLAY_SETTINGS_TOGGLE_ADJUST, gameObject);
		}
	}
}
