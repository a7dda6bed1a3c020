/*
 * Builds one pool of EffectFunc instances per effect type, skipping UI_EFFECT and PASSIVE_EFFECT,
 * and hands out pooled instances by type. GenerateEffect must run before GetEffect, since the
 * dictionary is created there; GetEffect returns null for skipped types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class EffectManager : TMonoSingleton<EffectManager>
{
	Dictionary<EffectType, ObjectPool<EffectFunc>> m_pool;

	public override void Initialize() { }

	public void GenerateEffect()
	{
		m_pool = new Dictionary<EffectType, ObjectPool<EffectFunc>>();
		// Throws if no object named UIEffectParent exists in the scene.
		var effectParent = GameObject.Find("UIEffectParent").transform;
		foreach (EffectType type in Enum.GetValues(typeof(EffectType)))
		{
			if (type == EffectType.UI_EFFECT ||
				type == EffectType.PASSIVE_EFFECT) continue;
			if (type == EffectType.attack_up)
			{
				// Enum values above 10000 are parented under UIEffectParent; for example, 10001
				// counts as UI, while 500 gets a null parent.
				var isUI = (int)type > 10000;
				m_pool.Add(type, new ObjectPool<EffectFunc>(8, Reusable, getCreateFunc(type, isUI ? effectParent : null), ResetEffect, DestroyEffect));
			}
			else
			{
				var isUI = (int)type > 10000;
				m_pool.Add(type, new ObjectPool<EffectFunc>(5, Reusable, getCreateFunc(type, isUI ? effectParent : null), ResetEffect, DestroyEffect));
			}
		}
	}

	Func<EffectFunc> getCreateFunc(EffectType type, Transform parent)
	{
		return () =>
		{
			// Loads the prefab from Resources by the enum's name, so a prefab must exist under
			// exactly that name.
			var effect = InstantiationHelper.Instantiate<EffectFunc>(getEffectPrefab(type), parent, false);
			effect.gameObject.SetActive(false);
			effect.Initialize(parent, type);

			return effect;
		};
	}

	bool Reusable(EffectFunc effect)
	{
		// An instance can be reused only while it reports itself free.
		return null != effect && effect.IsFree();
	}

	GameObject getEffectPrefab(EffectType type)
	{
		return Resources.Load<GameObject>($"{type.ToString()}");
	}

	void ResetEffect(EffectFunc effect)
	{
		effect.gameObject.SetActive(true);
		effect.Play();
	}

	void DestroyEffect(EffectFunc effect)
	{
		UnityEngine.Object.Destroy(effect.gameObject);
	}

	public EffectFunc GetEffect(EffectType type)
	{
		if (m_pool.ContainsKey(type))
		{
			return m_pool[type].PopObject();
		}
		return null;
	}

	public override void Destroy() { }
}
