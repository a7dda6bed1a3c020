/*
 * Restarts the normal dungeon at a lower level, with the stage-transition animation in between.
 * Begin hides the game UI, sets Level to the saved level minus a constant, and starts the
 * next-level animation. When that animation finishes, the callback clears the old enemies,
 * re-enables revival and builds the new level's monsters. It then restores the party, sends both
 * players in, switches to play, and shows the UI again with the new level.
 */
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class NormalDungeonMoveBeforeStageProcessor : IStateProcessor
{
    DungeonNormal m_parent;

    public NormalDungeonMoveBeforeStageProcessor(Dungeon parent)
    {
        m_parent = parent as DungeonNormal;
    }

    public void Begin()
    {
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        gameui.HideUI();
        int currentLevel = ClientSaveData.LoadCurrentNormalDungeonLevel();
        // The clamp keeps the result from dropping below 1 or rising above the saved level. With a
        // decrease of 3, a saved 10 gives 7, while a saved 2 gives -1, which is raised to 1.
        m_parent.Level = Mathf.Clamp(currentLevel - (GameConstant.NumberOfDecreaseLevel_NormalDungeonFailed), 1, currentLevel);
        m_parent.GetRenderer().PlayNormalDungeonNextLevelStartAnimation(startAnimationDone);
    }

    /// <summary>
    /// This runs only as the start animation's completion callback. The old enemies are disposed
    /// before the current level's monsters are generated.
    /// </summary>
    void startAnimationDone()
    {
        m_parent.ResetDungeonCamera();
        disappearBeforeEnemy();
        m_parent.EnableReviveUserCreature = true;
        m_parent.SetCurrenctBattleStoryRandomBoxData();
        m_parent.GenerateCurrentLevelMonster();
        healUserCreatures();
        disableCharacterDebuff();
        m_parent.GetRenderer().ResetCreatureParentPosition();
        m_parent.GetUser().ChangeState(PlayerState.kEnter);
        m_parent.GetEnemy().ChangeState(PlayerState.kEnter);
        m_parent.ChangeState(DungeonState.kPlay);
        m_parent.GetRenderer().PlayNormalDungeonNextLevelEndAnimation(null);
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        gameui.SetCurrentLevelText(m_parent.Level);
        gameui.ShowUI();
    }

    void disappearBeforeEnemy()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].Dispose();
        }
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

    private void healUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            // Index 0 is only refilled to MaxHp. Later members that are dead have their revive
            // timer reset first, and every later member is refilled and set running.
            if(i == 0)
            {
                userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);
            }
            else
            {
                if (userCreatures[i].IsDie())
                {
                    userCreatures[i].ResetReviveTime();
                }
                userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);
                userCreatures[i].ChangeState(CreatureState.kRun);
            }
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
