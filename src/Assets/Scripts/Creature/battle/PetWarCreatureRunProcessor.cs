/*
 * Moves a pet-war creature toward the nearest live opponent and changes state once it is in range
 * or when no opponent is left. Begin reads move speed and attack range from stats in hundredths,
 * so it must run before Update. Each Update picks a target again, steps toward it at speed times
 * dt, and turns the sprite to face the direction of travel.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetWarCreatureRunProcessor : PelbeLor.Library.IStateProcessor
{
	protected Creature m_parent;

	protected List<Creature> m_targetList;

	private float m_moveSpeed;

	private float m_attackRange;

	public PetWarCreatureRunProcessor(Creature parent)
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
		if (m_parent == null || m_parent.m_isDisposed)
		{
			return;
		}
		Creature target = getTarget();
		if (target == null)
		{
			// No live opponents remain, so the creature stops running.
			m_parent.ChangeState(CreatureState.kIdle);
			return;
		}
		Vector3 position = m_parent.GetRenderer().GetTransform().position;
		Vector3 position2 = target.GetRenderer().GetTransform().position;
		// Distance uses only x and y, so the depth value kept in z does not affect range.
		if (Vector2.Distance(position, position2) <= m_attackRange)
		{
			m_parent.ChangeState(CreatureState.kAttack);
			return;
		}
		int num = (!(position2.x > position.x)) ? (-1) : 1;
		// The goal is pushed one attack range further in the direction of travel. The creature
		// therefore keeps moving until a later frame's range check switches it to attack.
		position2 += Vector3.right * m_attackRange * num;
		position2.z = position.z;
		Vector3 position3 = Vector3.MoveTowards(position, position2, m_moveSpeed * dt);
		// Depth is derived from height: y = 0.2 or y = -0.2 both give z = -3.
		position3.z = Mathf.Abs(position.y * 15f) * -1f;
		m_parent.GetRenderer().SetPosition(position3);
		setCreatureDirection(num);
		m_parent.GetRenderer().Play(CreatureAnimationType.kRun);
	}

	/// <summary>
	/// Direction is +1 or -1. It sets the sign of the z scale and sets y rotation to 0 for +1 and
	/// -180 otherwise.
	/// </summary>
	private void setCreatureDirection(float direction)
	{
		Vector3 localScale = m_parent.GetRenderer().GetTransform().localScale;
		localScale.z = Mathf.Abs(localScale.z) * direction;
		m_parent.GetRenderer().SetScale(localScale);
		Vector3 localEulerAngles = m_parent.GetRenderer().GetTransform().localEulerAngles;
		localEulerAngles.y = ((!(direction == 1f)) ? (-180) : 0);
		m_parent.GetRenderer().GetTransform().localEulerAngles = localEulerAngles;
	}

	/// <summary>
	/// Linear search for the nearest creature that is not dead, by x/y distance. On equal distances
	/// the earlier index wins, and null means none are alive.
	/// </summary>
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
