/*
 * Singleton front end for game audio, built on two SoundPlayer children. The BGM player has a
 * single source under the fixed key "BGM", and the SFX player has a pool of ten sources reached by
 * optional caller keys. Volume, mute and vibration settings live in PlayerPrefs and are loaded in
 * Reset, and each property setter writes both PlayerPrefs and the player. PlaySFX drops a repeat
 * of a clip started under 300 ms ago, checked against the last three plays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundManager : PelbeLor.Library.TMonoSingleton<SoundManager> {

	private static readonly string m_kBGMVolumeKeySting = "bgmvolume";
	private static readonly string m_kBGMMuteKeySting = "bgmmute";
	private static readonly string m_kSFXVolumeKeySting = "sfxvolume";
	private static readonly string m_kSFXMuteKeySting = "sfxmute";
	private static readonly string m_kVibrateKeySting = "vibrate";
		
	/// <summary>
	/// One entry of the recent-play history that PlaySFX checks for repeats.
	/// </summary>
	[Serializable]
	private struct AudioClipPlayingData
	{
		public DateTime utcTime;
		public AudioClip clip;
	}

	public float BGMVolume {
		get {
			return m_bgmPlayer.Volume;
		}
		set {
			PlayerPrefs.SetFloat(m_kBGMVolumeKeySting, value);
			m_bgmPlayer.Volume = value;
		}
	}

	public bool BGMMute {
		get {
			return m_bgmPlayer.Mute;
		}
		set {
			// Mute flags are stored as bool.ToString() text, which Reset compares with
			// bool.TrueString to read them back.
			PlayerPrefs.SetString(m_kBGMMuteKeySting, value.ToString());
			m_bgmPlayer.Mute = value;
		}
	}

	public float SFXVolume {
		get {
			return m_sfxPlayer.Volume;
		}
		set {
			PlayerPrefs.SetFloat(m_kSFXVolumeKeySting, value);
			m_sfxPlayer.Volume = value;
		}
	}

	/// <summary>
	/// Sets pitch on every SFX source; the next play on a source overwrites its pitch with that
	/// call's pitch argument.
	/// </summary>
	public void SetSFXSoundSpeed(float speed) {
		m_sfxPlayer.SetSoundSpeed (speed);
	}

	public bool SFXMute {
		get {
			return m_sfxPlayer.Mute;
		}
		set {
			PlayerPrefs.SetString(m_kSFXMuteKeySting, value.ToString());
			m_sfxPlayer.Mute = value;
		}
	}

	public bool Vibrate {
		get {
			return m_vibrate;
		}
		set {
			PlayerPrefs.SetString(m_kVibrateKeySting, value.ToString());
			m_vibrate = value;
		}
	}

	private SoundPlayer m_bgmPlayer;
	private SoundPlayer m_sfxPlayer;
	private bool m_vibrate;
	private List<AudioClipPlayingData> m_lastestPlayingAudioDataList;
	/// <summary>
	/// History length and repeat window for PlaySFX: a clip is blocked only while one of the last
	/// three recorded plays is that clip and is under 300 ms old.
	/// </summary>
	private const int m_saveLastestPlayingAudioDataCount = 3;
	private const double m_allowDuplicationPlayingMilliseconds = 300;

	public override void Initialize () {
		GameObject bgmObject = new GameObject ("BGMPlayer");
		bgmObject.transform.SetParent (this.transform);
		m_bgmPlayer = bgmObject.AddComponent<SoundPlayer> ();
		GameObject sfxObject = new GameObject ("SFXPlayer");
		sfxObject.transform.SetParent (this.transform);
		m_sfxPlayer = sfxObject.AddComponent<SoundPlayer> ();

		// Both players must exist before Reset, which configures them and applies the stored
		// settings.
		Reset ();
	}

	public override void Destroy() {

	}

	public void Reset() {
		DSAudioClipBox.ResetSceneAudioClips ();
		// Recreating the history forgets recent plays, so no clip stays blocked across a reset.
		m_lastestPlayingAudioDataList = new List<AudioClipPlayingData> (m_saveLastestPlayingAudioDataCount);
		m_bgmPlayer.Initialize (1, true);
		// Stopping first silences any SFX still playing before the pool and key map are rebuilt.
		m_sfxPlayer.AllStop ();
		m_sfxPlayer.Initialize (10, false);
		BGMVolume = PlayerPrefs.GetFloat (m_kBGMVolumeKeySting, 1.0f);
		SFXVolume = PlayerPrefs.GetFloat (m_kSFXVolumeKeySting, 1.0f);
		BGMMute = PlayerPrefs.GetString (m_kBGMMuteKeySting, bool.FalseString) == bool.TrueString;
		SFXMute = PlayerPrefs.GetString (m_kSFXMuteKeySting, bool.FalseString) == bool.TrueString;
		// Vibration defaults to on when nothing is stored, while both mute flags default to off.
		Vibrate = PlayerPrefs.GetString (m_kVibrateKeySting, bool.TrueString) == bool.TrueString;
	}

	#region BGM
	/// <summary>
	/// With reset false, replaying the clip already loaded on the BGM source only updates pitch,
	/// volume and loop, and starts the source only if it has stopped.
	/// </summary>
	public void PlayBGM(AudioClip clip, float pitch = 1, float volume = 0.7f, bool loop = true, bool reset = false, float delay = 0) {
		m_bgmPlayer.Play (clip, "BGM", pitch, volume, loop, reset, delay);
	}

	public bool StopBGM() {
		return m_bgmPlayer.Stop ("BGM");
	}

	public bool SetPropertyBGM(float pitch = 1, float volume = -1, bool loop = true) {
		return m_bgmPlayer.SetProperty("BGM", pitch, volume, loop);
	}

	public bool PauseBGM() {
		return m_bgmPlayer.Pause ("BGM");
	}

	public bool UnPauseBGM() {
		return m_bgmPlayer.UnPause ("BGM");
	}
	#endregion

	#region SFX
	public void PlaySFX(AudioClip clip, string key = null, float pitch = 1, float volume = -1, bool loop = false, float delay = 0) {
		if (null != clip) {
			// Example: the same clip requested 200 ms after its last play is skipped, and at 350
			// ms it plays. If three other clips played in between, its entry has been pushed out
			// and it plays at once.
			for (int i = m_lastestPlayingAudioDataList.Count - 1; i >= 0; --i) {
				AudioClipPlayingData data = m_lastestPlayingAudioDataList [i];
				if (data.clip == clip) {
					if ((DateTime.UtcNow - m_lastestPlayingAudioDataList [i].utcTime).TotalMilliseconds < m_allowDuplicationPlayingMilliseconds) {
						return;
					}
				}
			}
			// SFX always passes reset true, so a clip restarts even if the chosen source already
			// holds it.
			m_sfxPlayer.Play (clip, key, pitch, volume, loop, true, delay);
			addPlayingAudioData (clip);
		}
	}

	private void addPlayingAudioData(AudioClip clip) {
		AudioClipPlayingData data;
		data.clip = clip;
		data.utcTime = DateTime.UtcNow;
		m_lastestPlayingAudioDataList.Add (data);
		// Dropping the oldest entry at index 0 keeps at most three plays in the history.
		if (m_lastestPlayingAudioDataList.Count > m_saveLastestPlayingAudioDataCount) {
			m_lastestPlayingAudioDataList.RemoveAt (0);
		}
	}

	public void StopAllSFX() {
		m_sfxPlayer.AllStop ();
	}

	public bool StopSFX(string key) {
		return m_sfxPlayer.Stop (key);
	}

	public bool SetPropertySFX(string key, float pitch = 1, float volume = -1, bool loop = false) {
		return m_sfxPlayer.SetProperty (key, pitch, volume, loop);
	}

	public bool PauseSFX() {
		return m_sfxPlayer.Pause ();
	}

	public bool UnPauseSFX() {
		return m_sfxPlayer.UnPause ();
	}

	public bool PauseSFX(string key) {
		return m_sfxPlayer.Pause (key);
	}

	public bool UnPauseSFX(string key) {
		return m_sfxPlayer.UnPause (key);
	}
	#endregion
}
