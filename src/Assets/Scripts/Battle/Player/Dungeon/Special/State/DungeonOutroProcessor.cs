/*
 * Outro state for any dungeon. Begin idles all user and enemy creatures, disposes the enemies,
 * disables the dungeon renderer and stops fever when the dungeon is a DungeonNormal. The other
 * callbacks do nothing.
 */
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

public class DungeonOutroProcessor : PelbeLor.Library.IStateProcessor
{
    private Dungeon m_parent;

    private DungeonOutroProcessor() { }
    public DungeonOutroProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        stopUserCreatures();
        // Enemies are set idle before they are disposed.
        stopEnemyCreatures();
        disposeEnemyCreatures();
        m_parent.GetRenderer().Disable();

        // Fever exists only on DungeonNormal; other dungeon types skip this step.
        DungeonNormal dungeon = m_parent as DungeonNormal;

        if (dungeon != null)
        {
            dungeon.StopFever();
        }
    }

    private void stopUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; ++i)
        {
            userCreatures[i].ChangeState(CreatureState.kIdle);
        }
    }

    private void stopEnemyCreatures()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; ++i)
        {
            enemyCreatures[i].ChangeState(CreatureState.kIdle);
        }
    }

    private void disposeEnemyCreatures()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; ++i)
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
