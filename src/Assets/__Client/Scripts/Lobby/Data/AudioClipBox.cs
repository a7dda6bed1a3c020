/*
 * Loads a fixed set of sound clips from Resources into a static array that every instance shares,
 * indexed by AudioClipType, and returns them by type. GetAudioClip returns null until
 * LoadAudioClips has filled the array, and again after ResetSceneAudioClips clears it.
 */
using System;
using System.Collections;
using UnityEngine;

public class DSAudioClipBox : MonoBehaviour
{
    [SerializeField]
    private static AudioClip[] m_audioClips;
    private static int m_defaultAudioClipsLastIndex;
    private static int m_commonAudioClipLastIndex;

    public static void ResetSceneAudioClips()
    {
        m_audioClips = null;
    }

    public void LoadAudioClips(Action<bool, float> taskDone)
    {
        StartCoroutine("LoadAudioClipsRoutine", taskDone);
    }

    private IEnumerator LoadAudioClipsRoutine(Action<bool, float> taskDone)
    {
        // The array has 31 slots, so enum values 0 through 30 are loaded, each from Sounds/
        // followed by the enum name; a clip that Resources cannot find stays null in its slot.
        int lastAudioClipIndex = 31;
        m_defaultAudioClipsLastIndex = lastAudioClipIndex;
        m_audioClips = null;
        m_audioClips = new AudioClip[lastAudioClipIndex];

        for (int i = 0; i < lastAudioClipIndex; ++i)
        {
            string name = ((AudioClipType)i).ToString();
            m_audioClips[i] = Resources.Load<AudioClip>(string.Format("Sounds/{0}", name));
        }

        yield return null;

        taskDone(true, 1.0f);
    }

    public static AudioClip GetAudioClip(AudioClipType type)
    {
        if (m_audioClips == null)
            return null;

        // Types at or past the loaded count return null instead of indexing out of range.
        if ((int)type >= m_audioClips.Length)
            return null;

        return m_audioClips[(int)type];
    }
}
