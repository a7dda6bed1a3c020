/*
 * Owns a pool of AudioSource components on its own GameObject and plays clips on them. Initialize
 * sizes the pool. Play takes a free source (or the single source in BGM mode), applies pitch, loop
 * and a volume scaled by the master Volume, and can bind the source to a string key so that Stop,
 * Pause and SetProperty can reach it later. A reused source loses its old key, and a key moved to
 * a new source stops the old one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour {

	private List<AudioSource> m_audioSources;
	/// <summary>
	/// Maps a caller key to the source currently playing under it.
	/// </summary>
	private Dictionary<string, AudioSource> m_audioSourceDic;
	private int m_defaultAudioSourceCount;
	private bool m_isBGM;
	private bool m_mute;
	private float m_volume = 1.0f;
	public float Volume {
		get {
			return m_volume;
		}
		set {
			m_volume = value;
			setVolumes (value);
		}
	}

	public bool Mute {
		get {
			return m_mute;
		}
		set {
			m_mute = value;
			setMute (value);
		}
	}

	/// <summary>
	/// Running Initialize again keeps the existing source list but clears every key binding, then
	/// grows or trims the pool to defaultCount.
	/// </summary>
	public void Initialize (int defaultCount, bool isBGM = false) {
		m_isBGM = isBGM;
		if (null == m_audioSources) {
			m_audioSources = new List<AudioSource> ();
		}
		if (null == m_audioSourceDic) {
			m_audioSourceDic = new Dictionary<string, AudioSource> ();
		} else {
			m_audioSourceDic.Clear ();
		}
		m_defaultAudioSourceCount = defaultCount;
		resetAudioSourcesCount ();
	}

	private void resetAudioSourcesCount() {
		AudioSource[] audioSources = GetComponents<AudioSource> ();
		// Example: with defaultCount 10 and no existing sources, 10 are added. With 12 existing,
		// the sources at indexes 10 and 11 are cleared and destroyed. With exactly 10, nothing
		// changes.
		int difference = m_defaultAudioSourceCount - audioSources.Length;
		if (difference > 0) {
			for (int i = 0; i < difference; ++i) {
				m_audioSources.Add (generateAudioSourceComponent ());
			}
		} else {
			for (int i = m_defaultAudioSourceCount; i < audioSources.Length; ++i) {
				audioSources [i].clip = null;
				m_audioSources.Remove (audioSources [i]);
				Destroy (audioSources [i]);
			}
		}
	}

	public void SetSoundSpeed(float speed) {
		for (int i = 0; i < m_audioSources.Count; ++i) {
			m_audioSources [i].pitch = speed;
		}
	}

	private AudioSource generateAudioSourceComponent() {
		AudioSource audioSource = gameObject.AddComponent<AudioSource> ();
		audioSource.playOnAwake = false;
		// New sources take the current mute flag so they match sources set earlier through Mute;
		// volume is applied later, when they play.
		audioSource.mute = m_mute;
		return audioSource;
	}

	private AudioSource getFreeAudioSource() {
		AudioSource audioSource = null;
		if (m_isBGM) {
			// BGM mode always reuses the first source, so a new BGM replaces the old one on the
			// same source.
			return m_audioSources [0];
		}
		for (int i = 0; i < m_audioSources.Count; ++i) {
			if (!m_audioSources [i].isPlaying) {
				audioSource = m_audioSources [i];
				// A reused source loses its old key, so stopping or pausing that key no longer
				// affects the new sound.
				if (isAudioSourceInDic (audioSource)) {
					removeAudiosourceInDic (audioSource);
				}
				break;
			}
		}
		// When every source is busy the pool grows by one, and it is not trimmed until the next
		// Initialize.
		if(null == audioSource) {
			audioSource = generateAudioSourceComponent ();
			m_audioSources.Add (audioSource);
		}
		return audioSource;
	}

	/// <summary>
	/// Changing Volume sets every source to the plain master value, which drops any per-play
	/// scaling until the next Play or SetProperty.
	/// </summary>
	private void setVolumes(float volume) {
		for (int i = 0; i < m_audioSources.Count; ++i) {
			m_audioSources [i].volume = volume;
		}
	}

	private void setMute(bool mute) {
		for (int i = 0; i < m_audioSources.Count; ++i) {
			m_audioSources [i].mute = mute;
		}
	}

	private bool isAudioSourceInDic(AudioSource audioSource) {
		return m_audioSourceDic.ContainsValue (audioSource);
	}

	private void removeAudiosourceInDic(AudioSource audioSource) {
		foreach (string key in m_audioSourceDic.Keys) {
			if (audioSource == m_audioSourceDic [key]) {
				m_audioSourceDic.Remove (key);
				break;
			}
		}
	}

	public void Play(AudioClip clip, string key, float pitch, float volume, bool loop, bool reset, float delay) {
		AudioSource audioSource = getFreeAudioSource ();
		// Playback restarts only on reset or when the clip differs from the one already loaded;
		// otherwise the current clip keeps its position.
		bool shouldPlay = reset || audioSource.clip != clip;
		setAudioSource (audioSource, pitch, volume, loop);
		if (null != key) {
			if (m_audioSourceDic.ContainsKey (key)) {
				// If the key was on a different source, that source is stopped, so the key plays
				// on only one source at a time.
				if (m_audioSourceDic [key] != audioSource) {
					m_audioSourceDic [key].Stop ();
				}
				m_audioSourceDic.Remove (key);
				m_audioSourceDic.Add (key, audioSource);
			} else {
				m_audioSourceDic.Add (key, audioSource);
			}
		}
		if (shouldPlay) {
			audioSource.clip = clip;
			if (delay != 0) {
				audioSource.PlayDelayed (delay);
			} else {
				audioSource.Play ();
			}
		} else {
			// Same clip without reset: start it only if it has stopped, and leave it running
			// otherwise.
			if (!audioSource.isPlaying) {
				if (delay != 0) {
					audioSource.PlayDelayed (delay);
				} else {
					audioSource.Play ();
				}
			}
		}
	}

	private void setAudioSource(AudioSource audioSource, float pitch, float volume, bool loop) {
		// A volume of -1 means the master volume; any other value is scaled by it, for example 0.7
		// with a master of 0.5 gives 0.35.
		if (-1 == volume) {
			audioSource.volume = m_volume;
		} else {
			audioSource.volume = volume * m_volume;
		}
		audioSource.pitch = pitch;
		audioSource.loop = loop;
	}

	public bool SetProperty(string key, float pitch, float volume, bool loop) {
		if (m_audioSourceDic.ContainsKey (key)) {
			setAudioSource (m_audioSourceDic [key], pitch, volume, loop);
			return true;
		}
		return false;
	}

	public bool Stop(string key) {
		if (null != m_audioSourceDic && m_audioSourceDic.ContainsKey (key)) {
			m_audioSourceDic [key].Stop ();
			return true;
		}
		return false;
	}

	public void AllStop() {
		// The null checks let AllStop run before Initialize, as SoundManager.Reset does on the
		// first start.
		if (null != m_audioSourceDic) {
			foreach (var data in m_audioSourceDic) {
				data.Value.Stop ();
			}
		}
		if (null != m_audioSources) {
			for (int i = 0; i < m_audioSources.Count; ++i) {
				m_audioSources [i].Stop ();
			}
		}
	}

	public bool Pause() {
		foreach (string key in m_audioSourceDic.Keys) {
			// Only keyed sources that have a clip and are playing are paused; sources played
			// without a key keep playing.
			if (null != m_audioSourceDic [key].clip && m_audioSourceDic[key].isPlaying) {
				m_audioSourceDic [key].Pause ();
			}
		}
		return true;
	}
		
	public bool Pause(string key) {
		if (m_audioSourceDic.ContainsKey (key)) {
			m_audioSourceDic [key].Pause ();
			return true;
		}
		return false;
	}

	public bool UnPause() {
		foreach (string key in m_audioSourceDic.Keys) {
			if (null != m_audioSourceDic [key].clip) {
				m_audioSourceDic [key].UnPause ();
			}
		}
		return true;
	}

	public bool UnPause(string key) {
		if (m_audioSourceDic.ContainsKey (key)) {
			m_audioSourceDic [key].UnPause ();
			return true;
		}
		return false;
	}
}
