/*
 * Builds Player objects from a PlayerInfo by looking up a builder for its type. Every builder
 * creates the concrete player and registers an enter processor and the shared play processor on
 * that player's state controller.
 */
using System;
using System.Collections.Generic;


public class PlayerFactory {
	/// <summary>
	/// Normal, boss and gold dungeon enemies all map to the same monster builder.
	/// </summary>
	private static Dictionary<PlayerType, Func<PlayerInfo, Player>> m_createFunc = new Dictionary<PlayerType, Func<PlayerInfo, Player>>() {
		{ PlayerType.kUser, createUserPlayer },
		{ PlayerType.kNormalDungeonEnemy, createMonsterPlayer },
		{ PlayerType.kBossDungeonEnemy, createMonsterPlayer },
		{ PlayerType.kGoldDungeonEnemy, createMonsterPlayer },
		{ PlayerType.kPet, createPetPlayer }
	};


	public static Player CreatePlayer (PlayerInfo info) {
		// A PlayerType with no entry makes the indexer throw KeyNotFoundException.
		var player = m_createFunc [info.type].Invoke (info);
		return player;
	}

	static private Player createUserPlayer (PlayerInfo info) {
		var player = new UserPlayer (info);
		var machine = player.GetStateController ();
		// Processors are given the player itself, so they act on its creature group when their
		// state begins.
		machine.AddState (PlayerState.kEnter, new UserEnterProcessor (player));
		machine.AddState (PlayerState.kPlay, new PlayerPlayProcessor (player));
		return player;
	}

	static private Player createMonsterPlayer (PlayerInfo info) {
		var player = new NormalMonsterPlayer (info);
		var machine = player.GetStateController ();
		machine.AddState (PlayerState.kEnter, new NormalMonsterEnterProcessor (player));
		machine.AddState (PlayerState.kPlay, new PlayerPlayProcessor (player));
		return player;
	}

	static private Player createPetPlayer (PlayerInfo info) {
		var player = new PetPlayer (info);
		var machine = player.GetStateController ();
		machine.AddState (PlayerState.kEnter, new PetPlayerEnterProcessor (player));
		machine.AddState (PlayerState.kPlay, new PlayerPlayProcessor (player));
		return player;
	}
}
