/*
 * Resumes a halted normal-dungeon fight. Begin sets every user creature and then every enemy
 * creature to the attack state, and the processor holds no state beyond its parent dungeon.
 */
using PelbeLor.Library;
using System.Collections.Generic;


public class NormalDungeonResumeProcessor : IStateProcessor
{
    Dungeon m_parent;

    /// <summary>
    /// Because this constructor is private, outside code can only build the processor through the
    /// Dungeon overload.
    /// </summary>
    NormalDungeonResumeProcessor()
    {
    }

    public NormalDungeonResumeProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        playUserCreatures();
        playEnemyCreatures();
    }

    private void playUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].ChangeState(CreatureState.kAttack);

        }
    }

    private void playEnemyCreatures()
    {
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].ChangeState(CreatureState.kAttack);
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
