/*
 * Moves a user creature toward its nearest live opponent, switching to attack once in range. With
 * no opponent alive, it walks right at its move speed. In monster-attack dungeons it stops at a
 * per-symbol x limit and switches to battle idle. The constructor picks the index into that limit
 * table once. Begin must run before Update so speed and range are read from stats in hundredths.
 */
using UnityEngine;
using System.Collections.Generic;


public class UserCreatureRunProcessor : PelbeLor.Library.IStateProcessor
{
	protected Creature m_parent;

	protected List<Creature> m_targetList;

	private float m_moveSpeed;

	private float m_attackRange;

	/// <summary>
	/// Index into GameConstant.MonsterAttackUserCreatureMaximumPositionArray. It stays 0 for
	/// creatures that are neither a Character nor a PetCreature.
	/// </summary>
	private int symbolIndex;

	public UserCreatureRunProcessor(Creature parent)
	{
		m_parent = parent;
		setSymbolIndex(parent);
	}

	public void Begin()
	{
		m_moveSpeed = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.MoveSpeed).ToString()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackRange).ToString()) * 0.01f;
	}

	private void setSymbolIndex(Creature creature)
	{
		if (creature is Character)
		{
			// A hero id equal to CharacterStartId gives index 0. Pets instead use their symbol
			// minus 1.
			symbolIndex = (creature as Character).Hero.id - GameConstant.CharacterStartId;
		}
		else if (creature is PetCreature)
		{
			symbolIndex = (creature as PetCreature).Pet.data.symbol - 1;
		}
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
			Vector3 position = m_parent.GetRenderer().GetTransform().position;
			// The goal is one unit to the right, so each frame moves speed times dt without
			// overshooting. The z depth is not recomputed on this path.
			Vector3 target2 = position + Vector3.right;
			m_parent.GetRenderer().SetPosition(Vector3.MoveTowards(position, target2, m_moveSpeed * dt));
			setCreatureDirection(1f);
			m_parent.GetRenderer().Play(CreatureAnimationType.kRun);
			return;
		}
		Vector3 position2 = m_parent.GetRenderer().GetTransform().position;
		Vector3 position3 = target.GetRenderer().GetTransform().position;
		// The range check comes before the x limit, so a creature already at its limit can still
		// attack an opponent within range.
		if (Vector2.Distance(position2, position3) <= m_attackRange)
		{
			m_parent.ChangeState(CreatureState.kAttack);
			return;
		}
		// The limit applies only in kMonsterAttack dungeons. The creature is snapped back to the
		// limit because this frame's step may have carried it slightly past.
		if (PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kMonsterAttack && position2.x >= GameConstant.MonsterAttackUserCreatureMaximumPositionArray[symbolIndex])
		{
			m_parent.ChangeState(CreatureState.kBattleIdle);
			m_parent.GetRenderer().SetPosition(new Vector3(GameConstant.MonsterAttackUserCreatureMaximumPositionArray[symbolIndex], position2.y, position2.z));
			return;
		}
		int num = (!(position3.x > position2.x)) ? (-1) : 1;
		// The goal is moved one attack range beyond the target along the direction of travel, so
		// movement continues until the range check fires.
		position3 += Vector3.right * m_attackRange * num;
		position3.z = position2.z;
		Vector3 position4 = Vector3.MoveTowards(position2, position3, m_moveSpeed * dt);
		// Depth follows height: y = -0.1 gives z = -1.5.
		position4.z = Mathf.Abs(position2.y * 15f) * -1f;
		m_parent.GetRenderer().SetPosition(position4);
		setCreatureDirection(num);
		m_parent.GetRenderer().Play(CreatureAnimationType.kRun);
	}

	/// <summary>
	/// +1 faces right with rotation 0, and -1 mirrors the z scale and rotates the creature -180
	/// degrees about y.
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
	/// Returns the nearest opponent that is not dead, or null. The list is re-fetched each call so
	/// that deaths and new spawns are seen.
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
