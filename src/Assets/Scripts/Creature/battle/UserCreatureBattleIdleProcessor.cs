/*
 * Keeps a user creature idle in place until the nearest live opponent comes within its attack
 * range, then switches it to attack. It never moves the creature, and it does nothing while no
 * opponent is alive. The nearest opponent is chosen by x/y distance, but the range test uses only
 * the horizontal gap.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserCreatureBattleIdleProcessor : PelbeLor.Library.IStateProcessor
{
	private Creature m_parent;

	private float m_moveSpeed;

	private float m_attackRange;

	public UserCreatureBattleIdleProcessor(Creature parent)
	{
		m_parent = parent;
	}

	public void Begin()
	{
		// The move speed is read here but nothing in this class uses it.
		m_moveSpeed = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.MoveSpeed).ToString()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackRange).ToString()) * 0.01f;
		// The idle clip is played once, on entry, with the loop flag set.
		m_parent.GetRenderer().Play(CreatureAnimationType.kIdle, true, 1f);
	}

	public void Update(float dt)
	{
		if (m_parent == null || m_parent.m_isDisposed)
		{
			return;
		}
		Creature target = getTarget();
		if (target != null)
		{
			Vector3 position = m_parent.GetRenderer().GetTransform().position;
			Vector3 position2 = target.GetRenderer().GetTransform().position;
			// Only the x gap is compared: an opponent at the same x but far off in y still
			// triggers an attack.
			if (Mathf.Abs(position.x - position2.x) <= m_attackRange)
			{
				m_parent.ChangeState(CreatureState.kAttack);
			}
		}
	}

	/// <summary>
	/// Nearest live opponent by x/y distance, or null when all are dead. Ties go to the lower
	/// index.
	/// </summary>
	private Creature getTarget()
	{
		int num = -1;
		float num2 = float.MaxValue;
		List<Creature> list;
		if (m_parent.IsEnemy())
		{
			list = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures();
		}
		else
		{
			list = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (!list[i].IsDie())
			{
				float num3 = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, list[i].GetRenderer().GetTransform().position);
				if (num3 < num2)
				{
					num2 = num3;
					num = i;
				}
			}
		}
		if (num != -1)
		{
			return list[num];
		}
		return null;
	}

	public void End()
	{
	}

	public bool IsInterruptable()
	{
		return true;
	}

	public void Pause(float time)
	{
	}
}
