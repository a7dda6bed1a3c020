/*
 * Moves an enemy-side creature toward the nearest living target and hands over to kAttack once it
 * is in range. Begin snapshots the user group's creatures as targets, adding the object creature
 * in monster-attack dungeons. It also converts the speed and range stats from hundredths. Each
 * Update picks the nearest target again and steps toward it. With no target left, the creature
 * idles facing left.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class EnemyCreatureRunProcessor : IStateProcessor {
	private Creature m_parent;
	private List<Creature> m_targetList;
	private float m_moveSpeed;
	private float m_attackRange;
	private bool m_isIdle;

	public EnemyCreatureRunProcessor(Creature parent) {
		m_parent = parent;
		m_targetList = new List<Creature> ();
	}

	public void Begin() {
		m_targetList.Clear ();
		m_targetList.AddRange(DungeonManager.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures());
		Dungeon dungeon = DungeonManager.Instance.GetCurrentDungeon ();
		if (dungeon.GetDungeonType () == DungeonType.kMonsterAttack) {
			DungeonMonsterAttack monsterattack = dungeon as DungeonMonsterAttack;
			m_targetList.Add(monsterattack.GetObjectCreature ());
		}
		
		m_parent.GetRenderer().Play(CreatureAnimationType.kRun, true, 1);
		// The stats are in hundredths: a MoveSpeed of 250 becomes 2.5 units per second, and an
		// AttackRange of 150 becomes 1.5.
		m_moveSpeed = float.Parse(m_parent.Stat.GetCurrentStat (CreatureStatType.MoveSpeed).ToString ()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat (CreatureStatType.AttackRange).ToString ()) * 0.01f;
	}

	public void Update(float dt) {

		Creature target = getTarget ();
		if (target == null) {
			// m_isIdle stops the idle animation from restarting every frame. Begin does not reset
			// it.
			if (m_isIdle == false) {
				m_parent.GetRenderer ().Play (CreatureAnimationType.kIdle, true, 1);	//protomotion
				m_isIdle = true;
			}
			setCreatureDirection (-1);
		} else {
			m_isIdle = false;
			Vector3 selfPos = m_parent.GetRenderer ().GetTransform ().position;
			Vector3 targetPos = target.GetRenderer ().GetTransform ().position;

			float dist = Vector2.Distance (selfPos, targetPos);

			if (dist <= m_attackRange) {
				m_parent.ChangeState (CreatureState.kAttack, false);
			} else {
				float dir = targetPos.x > selfPos.x ? 1 : -1;

				targetPos += Vector3.right * m_attackRange * dir;
				// The goal keeps the creature's own z, so the step is measured only in x and y.
				targetPos.z = selfPos.z;

				Vector3 nextPos = Vector3.MoveTowards (selfPos, targetPos, m_moveSpeed * dt);
				// Depth is then taken from height as -|y × 5|, so y of 2 and y of -2 both give z =
				// -10.
				nextPos.z = Mathf.Abs (selfPos.y * 5) * -1;	//protomotion
				m_parent.GetRenderer ().SetPosition (nextPos);

				setCreatureDirection (dir);
			}
		}
	}

	/// <summary>
	/// A direction of 1 sets yaw 0 and any other value sets -180, while the sign of the scale's z
	/// follows the direction.
	/// </summary>
	private void setCreatureDirection(float direction) {
		Vector3 scale = m_parent.GetRenderer().GetTransform().localScale;

		scale.z = Mathf.Abs(scale.z) * direction;
		m_parent.GetRenderer().SetScale(scale);	//protomotion

		Vector3 angle = m_parent.GetRenderer().GetTransform().localEulerAngles;

		angle.y = (direction == 1 ? 0 : -180); 
		m_parent.GetRenderer().GetTransform().localEulerAngles = angle;
	}

	/// <summary>
	/// Scans linearly for the closest target, skipping null, disposed and dead entries. Returns
	/// null when none is left.
	/// </summary>
	private Creature getTarget() {
		int shortestIndex = -1;
		float distance = float.MaxValue;

		for (int i = 0; i < m_targetList.Count; i++) {
			if (m_targetList [i] == null || m_targetList [i].m_isDisposed == true || m_targetList [i].IsDie ())
				continue;		
			float dist = Vector2.Distance (m_parent.GetRenderer ().GetTransform ().position, m_targetList [i].GetRenderer ().GetTransform ().position);

			if(dist < distance){
				distance = dist;
				shortestIndex = i;
			}
		}

		if (shortestIndex != -1) {
			return m_targetList [shortestIndex];
		}
		return null;
	}

	public void End() {
	}

	public bool IsInterruptable() {
		return true;
	}

	public void Pause(float time) {
	}
}
