/*
 * Describes a player by type, level and creature list, and supplies the per-state processors that
 * a player's state controller runs. Each processor does its work in Begin, leaves Update, End and
 * Pause empty, and reports itself interruptable. The enter processors attach symbol mark UI to the
 * parent's creatures, and the user and normal-monster ones also place those creatures from a
 * position table. The play processor switches living creatures to attack and force-kills dead
 * ones.
 */
using System.Collections.Generic;
using PelbeLor.Library;

public class PlayerInfo {
	public PlayerType type;
	public int level;
	public List<CreatureInfo> creatureInfos;
}



public class NormalMonsterEnterProcessor : IStateProcessor {
	Player m_parent;

	/// <summary>
	/// Private and not assigned in this class, so it stays 0 and adds nothing to the x offset.
	/// </summary>
	float m_startPos_X;
	Dictionary<int, UnityEngine.Vector3> m_positionDict;
	List<Creature> m_currentLevelCreatures;

	public NormalMonsterEnterProcessor (Player parent) {
		m_parent = parent;
	}

	public void Begin () {
		setDefaultValues ();
		setCreaturesStartPos ();
	}

	private void setDefaultValues () {
		DungeonType dungeonType = DungeonType.kNormal;
		// The table is always read for the normal dungeon type, so boss and gold enemies built
		// with this processor share normal-dungeon positions.
		m_positionDict = TMonoSingleton<LogicDataManager>.Instance.DungeonCreatureBatchDataStorage.BatchDataDict [dungeonType] [PlayerType.kNormalDungeonEnemy];
		m_currentLevelCreatures = m_parent.GetCreatureGroup ().GetCreatures ();
	}

	private void setCreaturesStartPos () {
		for (int i = 0; i < m_currentLevelCreatures.Count; i++) {
			m_currentLevelCreatures [i].AttachSymbolMarkUI ();
			// Position keys are 1-based, so the table needs keys 1 to Count. Example: creature 0
			// goes to key 1 plus (0, 0, 6), and creature 2 goes to key 3 plus (0, 0, 8).
			m_currentLevelCreatures [i].GetRenderer ().SetPosition (m_positionDict [i + 1] + new UnityEngine.Vector3 (m_startPos_X, 0, 5 + 1 * (i + 1)));
		}
	}

	public void Update (float dt) {
	}

	public void End () {
	}

	public bool IsInterruptable () {
		return true;
	}

	public void Pause (float time) {
	}
}


public class PetPlayerEnterProcessor : IStateProcessor {
	PetPlayer m_parent;

	float m_startPos_X;
	Dictionary<int, UnityEngine.Vector3> m_positionDict;
	List<Creature> m_userCreatures;

	public PetPlayerEnterProcessor (Player parent) {
		// A parent that is not a PetPlayer makes this as-cast give null, so Begin needs a
		// PetPlayer.
		m_parent = parent as PetPlayer;
	}

	public void Begin () {
		attachSymbolMarks ();
	}

	private void attachSymbolMarks () {
		List<Creature> userPlayerCreatures = m_parent.GetCreatureGroup ().GetCreatures ();
		for (int i = 0; i < userPlayerCreatures.Count; i++) {
			userPlayerCreatures [i].AttachSymbolMarkUI ();
		}
	}

	public void Update (float dt) {
	}

	public void End () {
	}

	public bool IsInterruptable () {
		return true;
	}

	public void Pause (float time) {
	}
}



public class PlayerPlayProcessor : IStateProcessor {
	Player m_parent;
	public PlayerPlayProcessor (Player parent) {
		m_parent = parent;
	}

	public void Begin () {
		changeCreatureStateAttack ();
	}

	/// <summary>
	/// Only creatures in the group when Begin runs are handled; creatures added later are not
	/// touched by this processor.
	/// </summary>
	private void changeCreatureStateAttack () {
		List<Creature> userPlayerCreatures = m_parent.GetCreatureGroup ().GetCreatures ();
		for (int i = 0; i < userPlayerCreatures.Count; i++) {
			if (userPlayerCreatures [i].IsDie () == false) {
				userPlayerCreatures [i].ChangeState (CreatureState.kAttack, false);
			} else {
				userPlayerCreatures [i].ForceDie ();
			}
		}
	}

	public void Update (float dt) {
	}

	public void End () {
	}

	public bool IsInterruptable () {
		return true;
	}

	public void Pause (float time) {
	}
}



public class UserEnterProcessor : IStateProcessor {
	UserPlayer m_parent;

	float m_startPos_X;
	Dictionary<int, UnityEngine.Vector3> m_positionDict;
	List<Creature> m_userCreatures;

	public UserEnterProcessor (Player parent) {
		m_parent = parent as UserPlayer;
	}

	public void Begin () {
		setDefaultValues ();
		setCreaturesStartPos ();
	}

	private void setDefaultValues () {
		DungeonType dungeonType = DungeonType.kNormal;
		m_positionDict = TMonoSingleton<LogicDataManager>.Instance.DungeonCreatureBatchDataStorage.BatchDataDict [dungeonType] [PlayerType.kUser];
		m_userCreatures = m_parent.GetCreatureGroup ().GetCreatures ();
	}

	private void setCreaturesStartPos () {
		for (int i = 0; i < m_userCreatures.Count; i++) {
			m_userCreatures [i].AttachSymbolMarkUI ();
			// Dead user creatures sit 4 units further left on x. Example: creature 1 uses key 2
			// plus (0, 0, 12) when alive and (-4, 0, 12) when dead; the z base is 10, against 5
			// for monsters.
			if (m_userCreatures [i].IsDie () == true) {
				m_userCreatures [i].GetRenderer ().SetPosition (m_positionDict [i + 1] + new UnityEngine.Vector3 (m_startPos_X - 4, 0, 10 + 1 * (i + 1)));
			} else {
				m_userCreatures [i].GetRenderer ().SetPosition (m_positionDict [i + 1] + new UnityEngine.Vector3 (m_startPos_X, 0, 10 + 1 * (i + 1)));
			}
		}
	}

	public void Update (float dt) {
	}

	public void End () {
	}

	public bool IsInterruptable () {
		return true;
	}

	public void Pause (float time) {
	}
}
