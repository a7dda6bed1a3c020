/*
 * Abstract base for a side in play. It owns a creature group built from the player info, a state
 * controller and combat tallies, and leaves reward cost, passive targeting and play-time handling
 * to subclasses. Dispose tears down the creatures and the controller once, and AddPlayTime adds to
 * the shared total before passing the same delta to the subclass hook.
 */
using PelbeLor.Library;
using System;

public abstract class Player : IStatable<PlayerState>, IDisposable, IPassiveTarget
{
    protected CreatureGroup m_creatureGroup;
    private Boolean m_isDisposed;
    protected PlayerInfo m_info;
    protected TStateController<PlayerState> m_stateController;
    protected Int64 m_killCount;
    protected Int64 m_deathCount;
    protected Int64 m_attackCount;
    /// <summary>
    /// Tallies start at zero; a subclass may override an Add method without touching its counter,
    /// as PetPlayer does for attacks.
    /// </summary>
    protected Int64 m_criticalAttackCount;
    protected Double m_playTime;

    public abstract Double GetRewardCost(MonsterPosGroupData posGroupData, out CostType costType);
    public abstract void updatePlayTime(Double dt);
    public abstract Boolean ToTarget(Passive passive);
    public abstract Boolean EndPassive(Passive passive);
    public abstract Boolean IsApplied(Passive passive);
    public Player(PlayerInfo info)
    {
        m_stateController = new TStateController<PlayerState>();
        m_creatureGroup = new CreatureGroup(info.creatureInfos);
        m_isDisposed = false;
        m_killCount = 0;
        m_playTime = 0.0f;

        m_info = info;
    }

    /// <summary>
    /// Guarded by m_isDisposed so that a second call does nothing; creatures are disposed before
    /// the state controller.
    /// </summary>
    public virtual void Dispose()
    {
        if (m_isDisposed == true)
        {
            return;
        }

        foreach (Creature creature in m_creatureGroup.GetCreatures())
        {
            creature.Dispose();
        }

        m_stateController.Dispose();
        m_isDisposed = true;
    }

    public TStateController<PlayerState> GetStateController()
    {
        return m_stateController;
    }

    public PlayerState GetState()
    {
        return m_stateController.CurrentState;
    }

    /// <summary>
    /// Forwards the request and isForce, and returns the controller's processor unchanged.
    /// </summary>
    public IStateProcessor ChangeState(PlayerState state, Boolean isForce = false)
    {
        return m_stateController.ChangeState(state, isForce);
    }

    public CreatureGroup GetCreatureGroup()
    {
        return m_creatureGroup;
    }

    public PlayerInfo GetPlayerInfo()
    {
        return m_info;
    }

    public virtual void AddKillCount()
    {
        m_killCount++;
    }

    public virtual void DieCreature(Creature creature)
    {
        m_deathCount++;
    }

    public virtual void AddAttackCount(Creature creature)
    {
        m_attackCount++;
    }

    public virtual void AddCriticalAttackCount(Creature creature)
    {
        m_criticalAttackCount++;
    }

    /// <summary>
    /// The shared total is updated first, so the subclass hook runs with m_playTime already
    /// including seconds.
    /// </summary>
    public void AddPlayTime(Double seconds)
    {
        m_playTime += seconds;
        updatePlayTime(seconds);
    }
}
