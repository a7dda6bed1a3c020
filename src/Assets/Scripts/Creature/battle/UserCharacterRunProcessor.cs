/*
 * Moves the user's character toward the nearest live opponent without letting it pass x = -5. From
 * that point on the background layer scrolls in its place. It switches to attack once in range and
 * to kRun when no opponent is alive. Begin must run first so that speed and range are read from
 * stats, which are stored in hundredths.
 */
using UnityEngine;
using System.Collections.Generic;


public class UserCharacterRunProcessor : PelbeLor.Library.IStateProcessor
{
	protected Creature m_parent;

	protected List<Creature> m_targetList;

	private float m_moveSpeed;

	private float m_attackRange;

	public UserCharacterRunProcessor(Creature parent)
	{
		m_parent = parent;
	}

	public void Begin()
	{
		m_moveSpeed = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.MoveSpeed).ToString()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackRange).ToString()) * 0.01f;
	}

	public void Update(float dt)
	{
		// Unlike the other run processors, this Update has no disposed check.
		Creature target = getTarget();
		Vector3 position = m_parent.GetRenderer().GetTransform().position;
		if (target != null)
		{
			Vector3 position2 = target.GetRenderer().GetTransform().position;
			if (Vector2.Distance(position, position2) <= m_attackRange)
			{
				m_parent.ChangeState(CreatureState.kAttack);
			}
			else
			{
				// Once the character reaches x = -5, the background scrolls by the move speed each
				// frame, giving the feel of forward motion.
				if (position.x >= -5f)
				{
					PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetRenderer().UpdateBackgroundLayer(m_moveSpeed);
				}
				// Clamping with the value as its own minimum only caps the goal: a target at x = 3
				// gives a goal of -5, and one at x = -8 is left alone.
				position2.x = Mathf.Clamp(position2.x, position2.x, -5f);
				position2.z = position.z;
				Vector3 position3 = Vector3.MoveTowards(position, position2, m_moveSpeed * dt);
				// Depth follows height, so y = 0.4 gives z = -6.
				position3.z = Mathf.Abs(position.y * 15f) * -1f;
				m_parent.GetRenderer().SetPosition(position3);
				m_parent.GetRenderer().Play(CreatureAnimationType.kRun);
			}
		}
		else
		{
			// Having no target here leads to the kRun state rather than idle.
			m_parent.ChangeState(CreatureState.kRun);
		}
	}

	private Creature getTarget()
	{
		int num = -1;
		float num2 = float.MaxValue;
		if (m_parent.IsEnemy())
		{
			m_targetList = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures();
		}
		else
		{
			m_targetList = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();
		}
		for (int i = 0; i < m_targetList.Count; i++)
		{
			if (!m_targetList[i].IsDie())
			{
				float num3 = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, m_targetList[i].GetRenderer().GetTransform().position);
				if (num3 < num2)
				{
					num2 = num3;
					num = i;
				}
			}
		}
		if (num != -1)
		{
			return m_targetList[num];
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
