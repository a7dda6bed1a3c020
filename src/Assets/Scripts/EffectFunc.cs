/*
 * Drives one pooled effect object: Initialize stores its home parent and effect type and caches
 * the Animator, and Play runs the animator state named after that type. Off or OffAndSetParent
 * moves the object back under its home parent, deactivates it and fires a one-shot completion
 * callback. An inactive object counts as free for reuse.
 */
using System;
using UnityEngine;

public class EffectFunc : MonoBehaviour {
	private Transform m_parent;
	private Animator m_animator;
	private EffectType m_effectType;
	private Action m_animationDoneEvent;

	public EffectType GetEffectType() {
		return m_effectType;
	}

	public void Off() {
		if (null != m_parent) {
			this.transform.SetParent(m_parent);
		}
		this.gameObject.SetActive (false);
		if (null != m_animationDoneEvent) {
			// The callback is cleared after it runs, so it fires once per SetAnimationDoneEvent.
			m_animationDoneEvent ();
			m_animationDoneEvent = null;
		}
	}

	public bool IsFree() {
		return !this.gameObject.activeSelf;
	}

	public void Initialize(Transform parent, EffectType effectType) {
		m_parent = parent;
		m_effectType = effectType;
		m_animator = this.GetComponent<Animator> ();
	}

	public void Play() {
		if (!m_animator.enabled) {
			m_animator.enabled = true;
		}
		// The state name comes from EffectType.ToString(), so the Animator needs a state with
		// exactly that name. Layer 0 at normalized time 0 restarts it even while it is playing.
		m_animator.Play (m_effectType.ToString (), 0, 0);
	}

	public void SetAnimationDoneEvent(Action animationDoneEvent) {
		m_animationDoneEvent = animationDoneEvent;
	}

	public void OffAndSetParent() {
		this.transform.SetParent(m_parent);
		this.gameObject.SetActive (false);
		if (null != m_animationDoneEvent) {
			m_animationDoneEvent ();
			m_animationDoneEvent = null;
		}
	}
}
