/*
 * Moves the normal dungeon on to the next stage after a clear. Begin runs the stage-clear tutorial
 * check against the level just cleared, clears that level and hides the UI. It heals the party
 * members it sets running, raises Level to the saved level plus one, and starts the transition
 * animation. The animation's callback builds the new stage's monsters, refreshes passives, sends
 * both players in, switches to play and shows the new level in the UI.
 */
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class NormalDungeonMoveStageProcessor : IStateProcessor
{
    DungeonNormal m_parent;
    bool isMoveUser;
    List<Creature> m_userCreatures;
    List<Vector3> m_userTargetPositions;

    public NormalDungeonMoveStageProcessor(Dungeon parent)
    {
        m_parent = parent as DungeonNormal;
        Dictionary<int, Vector3> posDictionary = TMonoSingleton<LogicDataManager>.Instance.DungeonCreatureBatchDataStorage.BatchDataDict[DungeonType.kNormal][PlayerType.kUser];
        m_userTargetPositions = new List<Vector3>();
        // The loop tries keys 0 through Count and skips any that are missing, so it reads keys
        // numbered either 0..Count-1 or 1..Count. With keys 1, 2 and 3 it tries 0 to 3 and stores
        // three positions, each shifted 50 units along x.
        for (int i = 0; i < posDictionary.Count + 1; i++)
        {
            Vector3 position;
            if (posDictionary.TryGetValue(i, out position))
            {
                m_userTargetPositions.Add(position + new Vector3(50, 0f, 0f));
            }
        }
    }

    public void Begin()
    {
        // This check runs before Level is reassigned below, so it sees the level that was just
        // cleared.
        TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kNormalDungeonStageClear, m_parent.Level);
        m_parent.ClearLevel();
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        if (null != gameui)
        {
            gameui.HideUI();
        }
        runUserPlayer();
        // The new Level is one past the level read from save data after ClearLevel has run; a
        // saved 14 gives 15.
        m_parent.Level = ClientSaveData.LoadCurrentNormalDungeonLevel() + 1;
        m_parent.GetRenderer().PlayNormalDungeonNextLevelStartAnimation(startAnimationDone);
    }

    private void runUserPlayer()
    {
        m_userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();
        for (int i = 0; i < m_userCreatures.Count; i++)
        {
            // Index 0 is always healed and set running. Other members are healed and set running
            // only while alive, so dead ones stay as they are. A color-tagged heal number is drawn
            // only when at least 1 HP was actually restored.
            if(i == 0)
            {
                BigInteger healAmount = m_userCreatures[i].Recover(m_userCreatures[i].Stat.MaxHp);

                if(healAmount >= BigInteger.One)
                {
                    (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).DrawDamageText(m_userCreatures[i].GetRenderer().GetObject(), string.Format("<color=#27FF44FF>{0}</color>", healAmount.ToAlphabetString()));
                }
                m_userCreatures[i].ChangeState(CreatureState.kRun);
            }
            else if(!m_userCreatures[i].IsDie())
            {
                BigInteger healAmount = m_userCreatures[i].Recover(m_userCreatures[i].Stat.MaxHp);

                if (healAmount >= BigInteger.One)
                {
                    (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).DrawDamageText(m_userCreatures[i].GetRenderer().GetObject(), string.Format("<color=#27FF44FF>{0}</color>", healAmount.ToAlphabetString()));
                }
                m_userCreatures[i].ChangeState(CreatureState.kRun);
            }
        }

        disableCharacterDebuff();
    }

    private void disableCharacterDebuff()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            if (i == 0)
            {
                continue;
            }

            PetCreature creature = userCreatures[i] as PetCreature;
            if (creature != null)
            {
                creature.EnableCharacterDebuff(false);
            }
        }
    }

    void startAnimationDone()
    {
        m_parent.ResetDungeonCamera();
        m_parent.SetCurrenctBattleStoryRandomBoxData();
        m_parent.GenerateCurrentLevelMonster();
        ForceUpdatePassive.NormalDungeonStageChanged();
        m_parent.GetRenderer().ResetCreatureParentPosition();
        m_parent.GetUser().ChangeState(PlayerState.kEnter);
        m_parent.GetEnemy().ChangeState(PlayerState.kEnter);
        m_parent.ChangeState(DungeonState.kPlay);
        m_parent.GetRenderer().PlayNormalDungeonNextLevelEndAnimation(null);
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        gameui.SetCurrentLevelText(m_parent.Level);
        gameui.ShowUI();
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
