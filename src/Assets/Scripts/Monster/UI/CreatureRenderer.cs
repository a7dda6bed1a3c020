using System.Collections.Generic;
using UnityEngine;

public abstract class CreatureRenderer : PrefabObject
{
	protected Dictionary<CreatureAnimationType, string> m_animations = new Dictionary<CreatureAnimationType, string>();

	private Animator m_animator;

	public CreatureRenderer(int id)
	{
		initializeAnimation();
	}

	protected abstract void initializeAnimation();

	public Transform Dummy_Hit
	{
		get { return m_prefabObject.transform.Find("Dummy_Hit"); }
	}

	public Transform Dummy_UI
	{
		get { return m_prefabObject.transform.Find("Dummy_UI"); }
	}

	public GameObject GetRootObject()
	{
		return m_rootObject;
	}

	public GameObject GetObject()
	{
		return m_prefabObject;
	}

	public Vector3 GetPosition()
	{
		return GetTransform().position;
	}

	public void SetPosition(Vector3 position)
	{
		GetTransform().position = position;
	}

	public void SetLocalPosition(Vector3 position)
	{
		GetTransform().localPosition = position;
	}

	public void SetScale(Vector3 scale)
	{
		GetTransform().localScale = scale;
	}

	// 바라보는 방향 뒤집기 (scale.z 부호와 y 회전으로 방향을 표현)
	public void ReverseDirection()
	{
		Vector3 scale = GetTransform().localScale;
		scale.z *= -1;
		SetScale(scale);

		Vector3 angle = GetTransform().localEulerAngles;
		angle.y = scale.z < 0 ? -180 : 0;
		GetTransform().localEulerAngles = angle;
	}

	// isForce : 같은 애니메이션이 재생 중이어도 처음부터 다시 재생
	public void Play(CreatureAnimationType type, bool isForce = false, float speed = 1f)
	{
		Animator animator = getAnimator();
		animator.speed = speed;

		if (!isForce && animator.GetCurrentAnimatorStateInfo(0).IsName(m_animations[type]))
			return;

		animator.Play(m_animations[type], 0, 0f);
	}

	public float GetLenth(CreatureAnimationType type)
	{
		AnimationClip[] clips = getAnimator().runtimeAnimatorController.animationClips;
		for (int i = 0; i < clips.Length; i++)
		{
			if (clips[i].name == m_animations[type])
				return clips[i].length;
		}

		return 0f;
	}

	private Animator getAnimator()
	{
		if (null == m_animator)
			m_animator = m_prefabObject.GetComponent<Animator>();

		return m_animator;
	}
}
