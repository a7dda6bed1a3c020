/*
 * Shows both player names and the dungeon name, then plays the PvP start animation. Off runs the
 * stored callback each time it is called, without clearing it, and then deactivates the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StartPvPDungeonEffect : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    private Action m_taskDone;

    [SerializeField]
    private Text m_textUserName;
    [SerializeField]
    private Text m_opponentName;

    [SerializeField]
    private Text m_textDungeonName;

    public void Play(string userName, string opponentName, string dungeonName, Action taskDone)
    {
        m_taskDone = taskDone;

        m_textUserName.text = userName;
        m_opponentName.text = opponentName;
        m_textDungeonName.text = dungeonName;

        gameObject.SetActive(true);

        m_animator.Play("PVPStart_effect", 0, 0.0f);
    }

    public void Off()
    {
        if (null != m_taskDone)
        {
            m_taskDone();
        }

        gameObject.SetActive(false);
    }
}
