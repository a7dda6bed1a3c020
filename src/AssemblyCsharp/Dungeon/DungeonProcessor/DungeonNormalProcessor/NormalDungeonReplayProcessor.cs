/*
 * Restarts the normal dungeon at its saved level. Begin idles every user creature, plays its idle
 * animation directly and idles the enemies. The enemies are later disposed and the dungeon reset
 * into its intro state. After a reincarnation this happens at once; otherwise it waits until the
 * next-level start animation finishes. The parent's reincarnation flag is cleared as soon as it is
 * read, so it affects one replay only.
 */
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class NormalDungeonReplayProcessor : IStateProcessor
{
    Dungeon m_parent;
    bool isMoveUser;
    List<Creature> m_userCreatures;
    List<Vector3> m_userTargetPositions;

    public NormalDungeonReplayProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].ChangeState(CreatureState.kIdle, true);
            userCreatures[i].GetRenderer().Play(CreatureAnimationType.kIdle, true, 1.0f);
        }

        idleBeforeEnemy();

        if (m_parent.isReincarnation)
        {
            m_parent.isReincarnation = false;
            UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            gameui.HideUI();
            // In both branches, enemies are disposed before startAnimationDone moves the dungeon
            // to kIntro.
            disappearBeforeEnemy();
            startAnimationDone();
        }
        else
        {
            UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            gameui.HideUI();
            m_parent.GetRenderer().PlayNormalDungeonNextLevelStartAnimation(
                () =>
                {
                    disappearBeforeEnemy();
                    startAnimationDone();
                }
            );
        }
    }

    void startAnimationDone()
    {
        m_parent.ResetDone();
        // Level is set to the saved level itself, not one past it, so the current stage is
        // replayed.
        m_parent.Level = ClientSaveData.LoadCurrentNormalDungeonLevel();
        m_parent.ChangeState(DungeonState.kIntro);
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        gameui.ShowUI();
        m_parent.GetRenderer().PlayNormalDungeonNextLevelEndAnimation(null);
    }

    /// <summary>
    /// Enemies are only put into idle here; they are disposed later, right before the state change.
    /// </summary>
    private void idleBeforeEnemy()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].ChangeState(CreatureState.kIdle, true);
        }
    }

    void disappearBeforeEnemy()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].Dispose();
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
