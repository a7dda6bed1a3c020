/*
 * Opens a special dungeon in one Begin call. The camera and renderer are reset, the current
 * level's monsters are generated, passives are refreshed, the level is shown in the UI, and the
 * enemy is sent in first. Then user pets lose their debuff, all user creatures are healed and pets
 * are reset for this dungeon type. Finally the user enters and the dungeon switches to play.
 */
using PelbeLor.Library;
using System.Collections.Generic;

public class DungeonSpecialIntroProcessor : IStateProcessor
{
    Dungeon m_parent;

    DungeonSpecialIntroProcessor()
    {
    }

    public DungeonSpecialIntroProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        m_parent.ResetDungeonCamera();
        m_parent.GetRenderer().Enable();
        m_parent.GetRenderer().ResetCreatureParentPosition();
        enterFirstStageMonster();
        disableCharacterDebuff();
        healUserCreatures();
        enterUser();
        m_parent.ChangeState(DungeonState.kPlay);
    }

    private void healUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);

            if (userCreatures[i] is PetCreature)
            {
                PetCreature petCreature = userCreatures[i] as PetCreature;
                petCreature.SetDungeonType(m_parent.GetDungeonType());
                petCreature.ResetStats();
            }
        }
    }

    void enterUser()
    {
        m_parent.GetUser().ChangeState(PlayerState.kEnter);
    }

    private void enterFirstStageMonster()
    {
        // Monster generation comes before the enemy's switch to kEnter, so the enemy group already
        // holds this level's monsters when it enters.
        m_parent.GenerateCurrentLevelMonster();
        ForceUpdatePassive.NormalDungeonStageChanged();
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        gameui.SetCurrentLevelText(m_parent.Level);
        m_parent.GetEnemy().ChangeState(PlayerState.kEnter);
    }

    private void disableCharacterDebuff()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            // As in the other intro processors, index 0 is skipped, so only later PetCreature
            // members lose the character debuff.
            if(i == 0)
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

    private void setUserCreatures()
    {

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
