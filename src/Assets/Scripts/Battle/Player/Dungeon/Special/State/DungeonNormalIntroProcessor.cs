/*
 * Intro state of a normal dungeon. Begin resets the camera and renderer, spawns the first level's
 * enemy, prepares the user's creatures, starts the user's entry and resumes any saved fever. It
 * then switches straight to kPlay. Update, End and Pause do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class DungeonNormalIntroProcessor : PelbeLor.Library.IStateProcessor
{
    private DungeonNormal m_parent;

    private DungeonNormalIntroProcessor() { }
    public DungeonNormalIntroProcessor(Dungeon parent)
    {
        // The as-cast leaves m_parent null unless the parent is a DungeonNormal, which Begin
        // needs.
        m_parent = parent as DungeonNormal;
    }

    public void Begin()
    {
        m_parent.ResetDungeonCamera();
        m_parent.GetRenderer().Enable();
        m_parent.GetRenderer().ResetCreatureParentPosition();

        // The enemy is spawned before the user enters, and the state changes to kPlay only after
        // all setup is done.
        enterFirstStageMonster();
        disableCharacterDebuff();
        healUserCreatures();
        enterUser();
        checkAndPlayFever();

        m_parent.ChangeState(DungeonState.kPlay);
    }

    /// <summary>
    /// The first creature is always fully healed; the others only if they can revive. Pets get the
    /// dungeon type and a stat reset, with true passed when they cannot revive.
    /// </summary>
    private void healUserCreatures()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; ++i)
        {
            if (i == 0 || userCreatures[i].CanRevive() == true)
            {
                userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);
            }

            if (userCreatures[i] is PetCreature)
            {
                PetCreature petCreature = userCreatures[i] as PetCreature;
                petCreature.SetDungeonType(m_parent.GetDungeonType());
                petCreature.ResetStats(userCreatures[i].CanRevive() == false);
            }
        }
    }

    private void enterUser()
    {
        m_parent.GetUser().ChangeState(PlayerState.kEnter);
    }

    /// <summary>
    /// Remaining fever equals the saved expiry minus the current UTC time, in seconds. If positive,
    /// fever plays at the configured game speed for that long; otherwise the saved entry is
    /// deleted.
    /// </summary>
    private void checkAndPlayFever()
    {
        DSClientData.FeverInfo feverInfo = ClientSaveData.LoadFeverInfo();

        if (feverInfo != null)
        {
            DungeonNormal dungeon = m_parent;

            if (dungeon != null)
            {
                var fever = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_fever_gamespeed;

                float g_fever = (float)fever;
                var seconds = (feverInfo.expiredTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime).TotalSeconds;

                if (seconds > 0)
                {
                    dungeon.PlayFever(g_fever, seconds);
                }
                else
                {
                    ClientSaveData.RemoveFeverInfo();
                }
            }
        }
    }

    private void enterFirstStageMonster()
    {
        // Story random box data is set before the monster is generated, and the level text shows
        // the parent's Level.
        m_parent.SetCurrenctBattleStoryRandomBoxData();
        m_parent.GenerateCurrentLevelMonster();
        (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).SetCurrentLevelText(m_parent.Level);

        m_parent.GetEnemy().ChangeState(PlayerState.kEnter);
    }

    /// <summary>
    /// The first creature is skipped; every later pet has its character debuff turned off.
    /// </summary>
    private void disableCharacterDebuff()
    {
        List<Creature> userCreatures = m_parent.GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < userCreatures.Count; ++i)
        {
            if (i == 0)
            {
                continue;
            }

            PetCreature pet = userCreatures[i] as PetCreature;

            if (pet != null)
            {
                pet.EnableCharacterDebuff(false);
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
