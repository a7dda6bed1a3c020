/*
 * Halts a normal-dungeon fight. Begin sets every user creature and then every enemy creature to
 * idle, reading each group's list from the parent dungeon at that moment.
 */
using PelbeLor.Library;
using System.Collections.Generic;


public class NormalDungeonStopProcessor : IStateProcessor
{
    Dungeon m_parent;

    NormalDungeonStopProcessor()
    {
    }

    public NormalDungeonStopProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        stopUserCreatures();
        stopEnemyCreatures();
    }

    private void stopUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].ChangeState(CreatureState.kIdle);

        }
    }

    private void stopEnemyCreatures()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].ChangeState(CreatureState.kIdle);
        }
    }

    /// <summary>
    /// Update, End and Pause do nothing and IsInterruptable always returns true, so all of the work
    /// happens once, in Begin.
    /// </summary>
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
