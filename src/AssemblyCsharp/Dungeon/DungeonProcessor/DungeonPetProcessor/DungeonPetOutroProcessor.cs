/*
 * Ends a pet-war battle and returns to the normal dungeon. Begin idles and destroys the creatures
 * of both sides, hides this dungeon's renderer and makes the normal dungeon current. It restores
 * the user's normal party, restarts that dungeon, refreshes the user's passive targets and puts
 * the dungeon into its intro state. Finally it switches the game UI back and disposes the parent
 * last.
 */
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class DungeonPetOutroProcessor : IStateProcessor
{
    Dungeon m_parent;

    DungeonPetOutroProcessor()
    {
    }

    public DungeonPetOutroProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        stopCreatures();
        disposeCreatures();
        m_parent.GetRenderer().Disable();
        DungeonNormal dungeonNormal = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon();
        TMonoSingleton<DungeonManager>.Instance.SetCurrentDungeon(dungeonNormal);
        dungeonNormal.UpdateTeamBuff();
        // Unlike the monster-attack outro, this party change passes kInvalid as the source type
        // rather than this dungeon's type. The target is kNormal, with the stored normal-party
        // creature ids.
        TMonoSingleton<UserManager>.Instance.ChangeUserParty(DungeonType.kInvalid, DungeonType.kNormal, TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds);
        dungeonNormal.SetUser(TMonoSingleton<UserManager>.Instance.userPlayer);
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Start();
        // Passive targets are refreshed only after the user player is set and the normal dungeon
        // is started, so the refresh runs against the restored party.
        TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.UpdateCurrentPassiveTargets();
        dungeonNormal.ResetDone();
        dungeonNormal.ChangeState(DungeonState.kIntro);
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;

        if (null != gameui)
        {
            gameui.ResetDungeonPlayTimeLeftText();
            gameui.DisplayContentsUIs(true);
            gameui.GetCompetitionView().DisplayPetWarView();
            gameui.DrawCurrentPartyMemeberDiedCreature();
        }

        m_parent.Dispose();
    }

    private void stopCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].ChangeState(CreatureState.kIdle);
        }

        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].ChangeState(CreatureState.kIdle);
        }
    }

    private void disposeCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            // Each creature is disposed, and then its renderer root object is destroyed
            // immediately. Both the user side and the enemy side are removed this way.
            userCreatures[i].Dispose();
            Object.DestroyImmediate(userCreatures[i].GetRenderer().GetRootObject());
        }

        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].Dispose();
            Object.DestroyImmediate(enemyCreatures[i].GetRenderer().GetRootObject());
        }
    }

    public void Update(float dt)
    {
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
