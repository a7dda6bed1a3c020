/*
 * One pooled tooltip line. Play sets the text, restarts the tooltip animation from its start and
 * moves the line in front of its siblings. The animation's normalized playback time tells the pool
 * how far along the line is.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipText : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    [SerializeField]
    private Animator m_animator;

    public void Initialize()
    {
        // Jumps to the end of the clip so an idle tooltip starts in its finished state.
        this.m_animator.Play("TooltipPlay", 0, 1f);
    }

    public void Play(string message)
    {
        this.m_text.text = message;
        this.m_animator.enabled = true;
        this.m_animator.Play("TooltipPlay", 0, 0f);
        this.transform.SetSiblingIndex(this.transform.parent.childCount - 1);
    }

    public float getPlaybackTime()
    {
        return this.m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    public T Find<T>(string name) where T : Component
    {
        return this.transform.Find(name).GetComponent<T>();
    }

    public void AnimationDone()
    {
        this.m_text.text = string.Empty;
    }
}
