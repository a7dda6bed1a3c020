/*
 * Floating damage number that follows a target: Initialize caches text, follower and animator and
 * hides the object, then SetTarget, DrawDamageText and Play show and animate it.
 */
using UnityEngine;
using TMPro;

public class UIDamageText : MonoBehaviour
{
    public enum AnimationType
    {
        Basic = 0,
        Critical = 1,
        Count = 2
    }

    private TextMeshProUGUI m_text;
    private UIFollowObject m_followObject;
    private Animator m_animator;

    public void Initialize()
    {
        m_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        m_followObject = GetComponent<UIFollowObject>();
        m_animator = gameObject.GetComponent<Animator>();
        gameObject.SetActive(false);
    }

    public void SetTarget(GameObject target, Vector3 adjustPosition, bool alwaysFollow = false)
    {
        m_followObject.SetTarget(target, adjustPosition, alwaysFollow);

        // Without continuous following, the text is placed once at the target's current position.
        if (!alwaysFollow)
            m_followObject.Follow();
    }

    public void DrawDamageText(string text, int fontSize = 30)
    {
        m_text.text = text;
    }

    public void Play(AnimationType animationType = AnimationType.Basic, float speed = 1)
    {
        gameObject.SetActive(true);
        m_animator.speed = speed;

        // If the animator isn't active and enabled, the text is hidden at once rather than left
        // visible with no animation.
        if (m_animator.isActiveAndEnabled)
            m_animator.Play(animationType.ToString(), 0, 0f);
        else
            EndAnimation();
    }

    public void EndAnimation()
    {
        gameObject.SetActive(false);
    }
}
