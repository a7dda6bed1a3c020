/*
 * Sets up the opening of a monster-attack battle on the parent Dungeon in a single Begin call. The
 * camera, background and renderer are reset and enabled, the user's creatures are restored, and
 * the game UI's kill count is zeroed and its content panels hidden. Then both players enter and
 * the dungeon moves to its play state. The helper loops read the user's creature list afresh each
 * time, and the debuff pass runs before the healing pass.
 */
using PelbeLor.Library;
using System.Collections.Generic;

public class DungeonMonsterAttackIntroProcessor : IStateProcessor
{
    Dungeon m_parent;

    DungeonMonsterAttackIntroProcessor()
    {
    }

    public DungeonMonsterAttackIntroProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        m_parent.ResetDungeonCamera();
        m_parent.GetRenderer().SetDungeonBackground(1);
        m_parent.GetRenderer().Enable();
        m_parent.GetRenderer().ResetCreatureParentPosition();
        disableCharacterDebuff();
        healUserCreatures();
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        if (null != gameui)
        {
            gameui.SetCurrentKillCountText(0);
            gameui.DisplayContentsUIs(false);
        }
        m_parent.GetUser().ChangeState(PlayerState.kEnter);
        m_parent.GetEnemy().ChangeState(PlayerState.kEnter);
        m_parent.ChangeState(DungeonState.kPlay);
    }

    private void healUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            // Every user creature, index 0 included, is recovered by its full MaxHp. Pets then get
            // this dungeon's type and a stat reset, and every creature's health slider is removed.
            userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);

            if (userCreatures[i] is PetCreature)
            {
                PetCreature petCreature = userCreatures[i] as PetCreature;
                petCreature.SetDungeonType(m_parent.GetDungeonType());
                petCreature.ResetStats();
            }
            userCreatures[i].RemoveHealthSlider();
        }
    }

    private void disableCharacterDebuff()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            // Index 0 is skipped, so only later members that are PetCreature have the character
            // debuff disabled.
            if(i == 0)
            {
                continue;
            }

            PetCreature creature = userCreatures[i] as PetCreature;
            if(creature != null)
            {
                creature.EnableCharacterDebuff(false);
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
