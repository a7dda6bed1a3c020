/*
 * Prepares a pet-war battle and hands it to the play state after an opening effect. Begin resets
 * the camera and renderer, disables pet debuffs on the user side, fully heals both sides and
 * resets pet-war stats. It then lines the two teams up facing each other and hides the game UI's
 * content panels. A start effect plays with the local nickname and the opponent's nickname from
 * the match data, and only the effect's callback moves the players in and the dungeon to play.
 */
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class DungeonPetIntroProcessor : IStateProcessor
{
    Dungeon m_parent;

    DungeonPetIntroProcessor()
    {
    }

    public DungeonPetIntroProcessor(Dungeon parent)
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
        healCreatures();
        setCreaturePosition();

        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;

        if (null != gameui)
        {
            gameui.DisplayContentsUIs(false);
        }

        // The parent is cast to DungeonPet to reach its match data and its finished flag.
        DungeonPet petDungeon = m_parent as DungeonPet;

        gameui.PlayStartPetWarEffect(PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.Nickname, petDungeon.GetMatchData().decodedData.nickname, 
            () => {
                // If the battle finished while the effect was playing, the callback leaves both
                // players and the dungeon state untouched.
                if(!petDungeon.IsFinished())
                {
                    m_parent.GetUser().ChangeState(PlayerState.kEnter);
                    m_parent.GetEnemy().ChangeState(PlayerState.kEnter);
                    m_parent.ChangeState(DungeonState.kPlay);
                }
            }
        );

    }

    void setCreaturePosition()
    {
        // Users start at x = -20 and step left by 1.5, so three creatures stand at -20, -21.5 and
        // -23. Enemies mirror this from x = 20, stepping right, and each one is turned to face the
        // other way.
        Vector3 userPosition = new Vector3(-20f, -1f, 0f);
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();
        for (var i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].GetRenderer().SetPosition(userPosition);
            userPosition.x -= 1.5f;
        }
        Vector3 enemyPosition = new Vector3(20f, -1f, 0f);
        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();
        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].GetRenderer().SetPosition(enemyPosition);
            enemyCreatures[i].GetRenderer().ReverseDirection();
            enemyPosition.x += 1.5f;
        }
    }

    private void healCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; i++)
        {
            userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);

            // Both sides get the same treatment: a full heal, and for pet-war creatures the
            // dungeon type plus a stat reset.
            if (userCreatures[i] is PetWarCreature)
            {
                PetWarCreature petWarCreature = userCreatures[i] as PetWarCreature;
                petWarCreature.SetDungeonType(m_parent.GetDungeonType());
                petWarCreature.ResetStats();
            }
        }

        List<Creature> enemyCreatures = m_parent.GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; i++)
        {
            enemyCreatures[i].Recover(enemyCreatures[i].Stat.MaxHp);

            if (enemyCreatures[i] is PetWarCreature)
            {
                PetWarCreature petWarCreature = enemyCreatures[i] as PetWarCreature;
                petWarCreature.SetDungeonType(m_parent.GetDungeonType());
                petWarCreature.ResetStats();
            }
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
