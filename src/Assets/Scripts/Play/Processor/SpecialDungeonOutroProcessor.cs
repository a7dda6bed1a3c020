/*
 * Ends a special dungeon by handing play back to the normal dungeon. Begin idles both sides'
 * creatures, disposes the enemies, makes the normal dungeon current and restores the normal party.
 * It then restarts that dungeon from its intro state and disposes the special dungeon last.
 * Update, End and Pause do nothing, and the state can always be interrupted.
 */
using System.Collections.Generic;
using PelbeLor.Library;
using SPASUnity;

public class SpecialDungeonOutroProcessor : IStateProcessor
{
	Dungeon m_parent;

	
	
	
	public SpecialDungeonOutroProcessor(Dungeon parent)
	{
		m_parent = parent;
	}

	
	
	
	public void Begin()
	{
        stopUserCreatures();
        stopEnemyCreatures();
        disposeEnemyCreatures();

        m_parent.GetRenderer().Disable();

        DungeonNormal dungeon = DungeonManager.Instance.GetNormalDungeon();
        DungeonManager.Instance.SetCurrentDungeon(dungeon);
        dungeon.UpdateTeamBuff();

        // Moves the party from the special dungeon's type back to kNormal, using the creature ids
        // saved for the normal party, before the player is attached to the normal dungeon.
        UserManager.Instance.ChangeUserParty(m_parent.GetDungeonType(), DungeonType.kNormal
            , UserManager.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds);
        dungeon.SetUser(UserManager.Instance.userPlayer);

        DungeonManager.Instance.GetNormalDungeon().Start();

        UIGame uiGame = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (null != uiGame)
        {
            uiGame.ResetDungeonPlayTimeLeftText();
            uiGame.DrawCurrentPartyMemeberDiedCreature();
        }

        dungeon.ResetDone();
		dungeon.ChangeState(DungeonState.kIntro);

        // Disposed last because every earlier step still reads the parent's user, enemy, renderer
        // or dungeon type.
        m_parent.Dispose();
    }

    /// <summary>
    /// 캐릭터 정지
    /// </summary>
    void stopUserCreatures()
    {
        List<Creature> creatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < creatures.Count; i++)
        {
            creatures[i].ChangeState(CreatureState.kIdle);
        }
    }

    void stopEnemyCreatures()
    {
        List<Creature> creatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < creatures.Count; i++)
        {
            creatures[i].ChangeState(CreatureState.kIdle);
        }
    }

    void disposeEnemyCreatures()
    {
        // The enemies were already set to idle and are only now disposed; user creatures are not
        // disposed here.
        List<Creature> creatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < creatures.Count; i++)
        {
            creatures[i].Dispose();
        }
    }


    /// <summary>
    /// 스테이지 Update
    /// </summary>
    public void Update(float dt)
	{
	}

	/// <summary>
	/// 스테이지 End
	/// </summary>
	public void End()
	{
	}

	/// <summary>
	/// 스테이지에 변경이 가능한지 확인
	/// </summary>
	public bool IsInterruptable()
	{
		return true;
	}

	/// <summary>
	/// 스테이지 일시정지
	/// </summary>
	public void Pause(float time)
	{
	}

}
