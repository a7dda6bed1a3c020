/*
 * Holds an ordered list of creatures that act as one group, and keeps each creature's
 * back-reference to the group in step with the list. Creatures are either passed in ready-made or
 * built from a CreatureInfo through CreatureFactory. Both the append path and the insert path
 * change the list first and then call SetGroup(this). Group-wide queries and commands such as
 * IsAllDead and ChangeState walk the list in its stored order.
 */
using System.Collections.Generic;

public class CreatureGroup
{
    private List<Creature> m_creatures;

    public CreatureGroup()
    {
        m_creatures = new List<Creature>();
    }


    public CreatureGroup(List<CreatureInfo> creatureInfos)
    {
        m_creatures = new List<Creature>();
    }

    /// <summary>
    /// The new creature goes in at index and later ones shift back; index must lie in 0..Count or
    /// List.Insert throws after the factory has built the creature but before SetGroup runs.
    /// </summary>
    public Creature InsertCreature(int index, CreatureInfo creatureInfo)
    {
        Creature creature = createCreature(creatureInfo);
        m_creatures.Insert(index, creature);
        creature.SetGroup(this);

        return creature;
    }

    private Creature createCreature(CreatureInfo creatureInfo)
    {
        Creature creature = CreatureFactory.CreateCreature(creatureInfo);
        return creature;
    }

    public void AddCreature(List<CreatureInfo> creatureInfos, bool sortSprites = true)
    {
        for (int i = 0; i < creatureInfos.Count; i++)
        {
            AddCreature(creatureInfos[i], sortSprites);
        }
    }

    public void AddCreatures(List<Creature> creatures)
    {
        for (int i = 0; i < creatures.Count; i++)
        {
            AddCreature(creatures[i]);
        }
    }

    public Creature AddCreature(CreatureInfo creatureInfo, bool sortSprites = true)
    {
        Creature creature = createCreature(creatureInfo);
        AddCreature(creature);

        return creature;
    }

    /// <summary>
    /// Only the list changes here; the creature's group reference keeps whatever SetGroup last gave
    /// it, and List.Remove drops just the first occurrence of a duplicate.
    /// </summary>
    public void RemoveCreature(Creature creature)
    {
        if (m_creatures.Contains(creature))
        {
            m_creatures.Remove(creature);
        }
    }

    public void AddCreature(Creature creature)
    {
        m_creatures.Add(creature);
        creature.SetGroup(this);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so a caller that edits it changes the group
    /// directly.
    /// </summary>
    public List<Creature> GetCreatures()
    {
        return m_creatures;
    }

    /// <summary>
    /// An empty group counts as all dead because the loop never runs.
    /// </summary>
    public bool IsAllDead()
    {
        for (int i = 0; i < m_creatures.Count; i++)
        {
            if (!(m_creatures[i].IsDie()))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns one processor per creature, in list order, so an empty group yields an empty list.
    /// </summary>
    public List<PelbeLor.Library.IStateProcessor> ChangeState(CreatureState state, bool isForce = false)
    {
        List<PelbeLor.Library.IStateProcessor> processors = new List<PelbeLor.Library.IStateProcessor>();

        foreach (Creature creature in m_creatures)
        {
            processors.Add(creature.ChangeState(state, isForce));
        }

        return processors;
    }

	public void AddLayerSorting()
	{
		if (m_creatures.Count == 0)
			return;
	}
}
