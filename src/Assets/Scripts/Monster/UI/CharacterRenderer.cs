/*
 * Character view that loads its prefab from the path Creature/{id} and maps creature animation
 * types to the prefab's clip names.
 */
using UnityEngine;


public class CharacterRenderer : CreatureRenderer
{
	/// <summary>
	/// The prefab is placed at (-5000, -5000, 0) when loaded.
	/// </summary>
	private Vector3 m_initailizeStartPosition = new Vector3(-5000, -5000, 0);

	public CharacterRenderer(int id) : base(id)
	{
		loadPrefabObject(string.Format("Creature/{0}", id),
			Vector3.one,
			m_initailizeStartPosition);

	}

	protected override void initializeAnimation()
	{
		// Critical hits use kAttack3, and death uses kDie2.
		m_animations.Add(CreatureAnimationType.kIdle, "kIdle");
		m_animations.Add(CreatureAnimationType.kAttack, "kAttack1");
		m_animations.Add(CreatureAnimationType.kCritical, "kAttack3");
		m_animations.Add(CreatureAnimationType.kSkill, "kSkill");
		m_animations.Add(CreatureAnimationType.kDie, "kDie2");
		m_animations.Add(CreatureAnimationType.kRun, "kRun");
	}
}
