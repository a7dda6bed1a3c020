/*
 * Holds the shared state of one dungeon run: its state controller, renderer, user and enemy
 * players, level, time counters, enemy buff multipliers and a team passive. It also acts as a
 * passive owner and target, and a factory builds the concrete dungeons. Time comes in through
 * AddTime, which keeps a total counter and a play-state counter and passes each delta to the
 * subclass's updateTime. Enabling or disabling the dungeon reapplies or ends the team passive,
 * which UpdateTeamBuff creates on the user's passive list. The factory's static table maps each
 * dungeon type to a builder that creates the subclass and registers a processor for each state
 * that kind of dungeon uses.
 */
using System.Collections.Generic;

using UnityEngine;

using PelbeLor.Library;
using CodeStage.AntiCheat.ObscuredTypes;



public abstract class Dungeon : IStatable<DungeonState>, IPassiveTarget, IPassiveOwner
{
	public static System.Action<double> DungeonPlayTimeLeft = null;
    public bool EnableReviveUserCreature;


	protected TStateController<DungeonState> m_stateController = new TStateController<DungeonState>();
	protected DungeonRenderer m_renderer = new DungeonRenderer();

	protected DungeonType m_type = DungeonType.kNormal;
	protected Player m_user = null;
	protected Player m_enemy = null;
	protected bool m_dungeonEnabled = false;

	/// <summary>
	/// Guards Dispose, so a second call returns before anything is released twice.
	/// </summary>
	protected bool m_isDisposed = false;
    /// <summary>
    /// Raised by ShouldReset and lowered by ResetDone; the constructor also lowers it.
    /// </summary>
    protected bool m_resetFlag = false;

    /// <summary>
    /// Read and written only through Level, which clamps the value before storing it.
    /// </summary>
    protected ObscuredInt m_level = 0;
    /// <summary>
    /// Static, so every subscriber hears level changes from any dungeon instance; it receives the
    /// clamped value, not the raw one.
    /// </summary>
    public static System.Action<int> LevelChanged;
    /// <summary>
    /// Cleared each time ChangeState enters kPlay, so every play phase starts with it false.
    /// </summary>
    protected bool m_endStage = false;

    /// <summary>
    /// Created by UpdateTeamBuff with this dungeon as its owner; Dispose and UpdateTeamBuff remove
    /// it from the user's passive list, and DungeonEnabled ends or reapplies it.
    /// </summary>
    protected Passive m_teamBuff = null;

    public bool isReincarnation = false;

    public Dungeon(DungeonType type)
	{
		this.m_type = type;

        this.m_resetFlag = false;
        this.EnableReviveUserCreature = true;

        // Read once at construction; checkEnemyBuff compares m_enemyBuffTimer against this
        // interval.
        m_enemyBuffTime = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_story_stage_timer;
    }

    //------------------------
    public PassiveOwnerType GetOwnerType()
    {
        return PassiveOwnerType.kDungeon;
    }

    public ulong GetOwnerId()
    {
        // The id is the numeric value of the dungeon type, so two dungeons of the same type report
        // the same owner id.
        return (ulong)m_type;
    }

    public bool EnableOwner()
    {
        // Passives owned by the dungeon count their owner as enabled exactly while the dungeon is
        // enabled.
        return DungeonEnabled;
	}
	/// <summary>
	/// Each subclass decides how a passive targets it, ends on it and is detected as applied.
	/// </summary>
	public abstract bool ToTarget(Passive passive);
	public abstract bool EndPassive(Passive passive);
	public abstract bool IsApplied(Passive passive);


    //------------------------
    public void StartPassive(Passive passive)
    {

    }

    /// <summary>
    /// The backing field changes only after the team passive has been reapplied or ended. During
    /// those calls EnableOwner therefore still reports the old value.
    /// </summary>
    public bool DungeonEnabled
    {
        get
        {
            return m_dungeonEnabled;
        }
        set
        {
            if (value)
            {
                if (m_teamBuff != null)
                {
                    m_teamBuff.ReapplyPassive();
                }
            }
            else
            {
                if (m_teamBuff != null)
                {
                    m_teamBuff.EndPassive();
                }
            }

            m_dungeonEnabled = value;
        }
    }


	UIGame m_gameui = null;
	/// <summary>
	/// Fetches the game UI from the UI manager on first use and caches it; if the lookup gives null
	/// or a different UI type, the lookup runs again on the next access.
	/// </summary>
	protected UIGame GameUI
	{
		get
		{
			if (null == m_gameui)
			{
				m_gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
			}
			return m_gameui;
		}
	}

	DungeonCamera m_dungeonMainCamera = null;
	/// <summary>
	/// Taken from the main camera's DungeonCamera component on first use, then cached.
	/// </summary>
	public DungeonCamera DungeonMainCamera
	{
		get
		{
			if (null == m_dungeonMainCamera)
			{
				m_dungeonMainCamera = Camera.main.GetComponent<DungeonCamera>();
			}
			return m_dungeonMainCamera;
		}
	}

	public void ResetDungeonCamera()
	{
		DungeonMainCamera.ResetCameraSize();
	}


	/// <summary>
	/// The setter stores the clamped value but passes the raw value to dungeonLevelChanged, while
	/// LevelChanged receives the clamped one. Setting 0 stores 1, calls dungeonLevelChanged(0) and
	/// raises LevelChanged(1).
	/// </summary>
	public int Level
	{
		get
		{
            return m_level;
        }
        set
        {
            m_level = clampDungeonLevel(value);

            dungeonLevelChanged(value);

            if (LevelChanged != null)
            {
                LevelChanged((int)m_level);
            }
        }
	}

    protected virtual int clampDungeonLevel(int value)
    {
        // The upper bound equals the value, so this only raises values below 1: -5 becomes 1 and 7
        // stays 7. Subclasses can override it to add a ceiling.
        return Mathf.Clamp(value, 1, value);
    }

    protected virtual void dungeonLevelChanged(int level)
    {
        // do noting.
    }


    //---------------------
    public abstract Player GenerateCurrentLevelMonster();


    /// <summary>
    /// Releases the team passive, the state controller and the renderer once. The user and enemy
    /// players are not disposed here.
    /// </summary>
    public virtual void Dispose()
	{
		if (m_isDisposed)
		{
			return;
		}

        if (m_teamBuff != null)
        {
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.RemovePassive(m_teamBuff);
        }

        m_stateController.Dispose();
		m_renderer.Dispose();

		m_isDisposed = true;
	}

    /// <summary>
    /// Removes the current team passive first, so repeated calls do not stack it. The passive to
    /// add is found through the party member stored for this dungeon type and that member's
    /// collection entry. A collection id or passive id of 0 means no new passive is added, and a
    /// new passive is always created at level 1.
    /// </summary>
    public void UpdateTeamBuff()
    {
        if (m_teamBuff != null)
        {
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.RemovePassive(m_teamBuff);
        }

        int collectionId = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_type].collectionDataId;
        if (collectionId != 0)
        {
            int passiveId = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict[collectionId].passive_id;
            if (passiveId != 0)
            {
                m_teamBuff = new Passive(passiveId, 1, this);
                TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(m_teamBuff);
            }
        }
    }


    public TStateController<DungeonState> GetStateController()
	{
		return m_stateController;
	}
	public DungeonState GetState()
	{
		return m_stateController.CurrentState;
	}
	public DungeonType GetDungeonType()
	{
		return m_type;
	}

	/// <summary>
	/// Entering kPlay clears m_endStage before the controller switches state.
	/// </summary>
	public IStateProcessor ChangeState(DungeonState state, bool isForce = false)
	{
        if (DungeonState.kPlay == state)
        {
            m_endStage = false;
        }

        return m_stateController.ChangeState(state, isForce);
	}

	public DungeonRenderer GetRenderer()
	{
		return m_renderer;
	}
	/// <summary>
	/// Every user creature gets the death handler and is marked as a non-enemy. Only creatures
	/// after index 0 are moved under the renderer's creature parent, keeping their world positions;
	/// the first creature keeps its current parent.
	/// </summary>
	public void SetUser(Player player)
	{
		m_user = player;

        SetPlayerHealthSlider(m_user);

        List<Creature> creatures = player.GetCreatureGroup().GetCreatures();
		for (int i = 0; i < creatures.Count; ++i)
		{
			RegisterCreatureEvents(creatures[i]);
			if (i > 0)
			{
				creatures[i].GetRenderer().GetRootObject().transform.SetParent(GetRenderer().GetCreatureParent(), true);
			}
			creatures[i].IsEnemy(false);
		}
	}
	public Player GetUser()
	{
		return m_user;
	}

    public abstract void SetPlayerHealthSlider(Player player);

    /// <summary>
    /// Any previous enemy player is disposed before it is replaced. Unlike SetUser, every enemy
    /// creature is moved under the creature parent, including the first.
    /// </summary>
    public void SetEnemy(Player player)
	{
		if (null != m_enemy)
		{
			m_enemy.Dispose();
		}
		m_enemy = player;

		List<Creature> creatures = player.GetCreatureGroup().GetCreatures();
		for (int i = 0; i < creatures.Count; ++i)
		{
			RegisterCreatureEvents(creatures[i]);
			SetCreatureParent(creatures[i]);
			creatures[i].IsEnemy(true);
		}
	}
	public Player GetEnemy()
	{
		return m_enemy;
	}

	public void RegisterCreatureEvents(Creature creature)
	{
		// Plain assignment replaces whatever Died handler the creature had before, so only this
		// dungeon's handler remains.
		creature.Died = creatureDied;
	}

	public void SetCreatureParent(Creature creature)
	{
		creature.GetRenderer().GetRootObject().transform.SetParent(GetRenderer().GetCreatureParent(), true);
	}

    /// <summary>
    /// When a Character dies, each user creature after index 0 that is a PetCreature gets its
    /// character debuff enabled. The user's group is used whichever side the dying character
    /// belonged to.
    /// </summary>
    protected virtual void creatureDied(Creature creature)
    {
        if (creature is Character)
        {
            List<Creature> creatures = m_user.GetCreatureGroup().GetCreatures();
            for (int i = 0; i < creatures.Count; ++i)
            {
                if (i == 0)
                {
                    continue;
                }
                PetCreature pet = creatures[i] as PetCreature;
                if(pet != null)
                pet.EnableCharacterDebuff(true);
            }
        }
    }
	/// <summary>
	/// An empty list counts as all dead.
	/// </summary>
	protected bool checkAllDied(List<Creature> creatures)
	{
		for (int i = 0; i < creatures.Count; ++i)
		{
			if (!creatures[i].IsDie())
			{
				return false;
			}
		}

		return true;
	}
	/// <summary>
	/// An empty list counts as all disposed.
	/// </summary>
	protected bool checkAllDisposed(List<Creature> creatures)
	{
		for (int i = 0; i < creatures.Count; ++i)
		{
			if (!creatures[i].m_isDisposed)
			{
				return false;
			}
		}
		return true;
	}


	/// <summary>
	/// m_time grows on every AddTime call, while m_playTime grows only while the state is kPlay.
	/// </summary>
	protected double m_playTime = 0d;
	protected double m_time = 0d;
	public void AddTime(double seconds)
	{
		m_time += seconds;

		if (m_stateController.CurrentState == DungeonState.kPlay)
		{
			m_playTime += seconds;
		}

		// The subclass hook runs on every call, whatever the current state.
		updateTime(seconds);
	}
	protected abstract void updateTime(double seconds);
	/// <summary>
	/// checkEnemyBuff only compares this timer against the interval and resets it; it does not
	/// advance it.
	/// </summary>
	protected double m_enemyBuffTimer = 0d;
	protected double m_enemyBuffTime = 0d;
	protected int m_enemyBuffIncreaseCount = 0;
	/// <summary>
	/// Multipliers start at 1 and grow each time the buff interval passes; resetEnemyBuff sets them
	/// back to 1.
	/// </summary>
	public float enemyAttackBuff = 1f;
	public float enemyAttackSpeedBuff = 1f;
	/// <summary>
	/// 일정 시간마다 enemy가 강해지도록 값을 세팅
	/// </summary>
	protected void checkEnemyBuff()
	{
        // The multipliers compound. With a factor of 1.1, the attack buff goes from 1 to 1.1 and
        // then to 1.21 over two intervals. An interval of 0 triggers on every call.
        if (m_enemyBuffTimer >= m_enemyBuffTime)
        {
            enemyAttackBuff *= (float)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_story_stage_timer_enemy_atk;
            enemyAttackSpeedBuff *= (float)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_story_stage_timer_enemy_atkspeed;
            this.m_enemyBuffTimer = 0d;
            this.m_enemyBuffIncreaseCount++;

            // The count goes back to 0 only in resetEnemyBuff, so the buff effect plays on normal
            // monsters only the first time the interval passes.
            if (m_enemyBuffIncreaseCount == 1)
            {
                List<Creature> enemyCretures = m_enemy.GetCreatureGroup().GetCreatures();
                for (int i = 0; i < enemyCretures.Count; ++i)
                {
                    if (enemyCretures[i] is NormalMonsterCreature)
                    {
                        enemyCretures[i].PlayDungeonTimeBuffEffect();
                    }
                }
            }
        }
    }
	/// <summary>
	/// Needs m_enemy to be set, because it walks the enemy creatures to clear their buff effect.
	/// </summary>
	protected void resetEnemyBuff()
	{
		this.enemyAttackBuff = 1f;
		this.enemyAttackSpeedBuff = 1f;
		this.m_enemyBuffIncreaseCount = 0;
		m_enemyBuffTimer = 0d;

		List<Creature> enemyCretures = m_enemy.GetCreatureGroup().GetCreatures();
		for (int i = 0; i < enemyCretures.Count; ++i)
		{
			if (enemyCretures[i] is NormalMonsterCreature)
			{
				enemyCretures[i].ResetDungeonTimeBuffEffect();
			}
		}
	}

	/// <summary>
	/// Returns early if the creature already has an active slider bound to itself. Otherwise it
	/// takes a fresh slider from the game UI, initializes it and binds it to the creature; the old
	/// slider is not released here.
	/// </summary>
	public void AttachHealthSlider(Creature creature)
	{
		if (null != creature.healthSlider)
		{
			if (creature.healthSlider.GetCreature() == creature && creature.healthSlider.gameObject.activeSelf)
			{
				return;
			}
		}

		{
			UIHealthSlider healthSlider = GameUI.GetHealthSlider();
			healthSlider.Initialize();
			healthSlider.SetCreature(creature);

			creature.healthSlider = healthSlider;
		}
	}


    //-------------------------------
    public void ClearLevel()
	{
		DungeonType type = GetDungeonType();

        addDungeonClearCountPassiveCondition(type);
    }

    /// <summary>
    /// Collects the user passives whose conditions count dungeon clears, then adds one to the
    /// condition count of each. The two "All" conditions apply to every type. Hammer, sword, bow
    /// and wand also share the AllGradeUp conditions. Types without a case count only toward the
    /// All conditions.
    /// </summary>
    private void addDungeonClearCountPassiveCondition(DungeonType type)
    {
        UserPassive userPassive = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive;

        List < Passive > passives_AllDungeonClearCount = new List<Passive>();

        // check - DungeonClearCount_All
        passives_AllDungeonClearCount.AddRange(
            userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_All));
        passives_AllDungeonClearCount.AddRange(
            userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_All));


        switch (type)
        {
            case DungeonType.kNormal:
                //check DungeonClearCount_Normal
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Normal));
                passives_AllDungeonClearCount.AddRange(
                userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_Normal));

                //NormalDungeonStageClearRate
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kNormalDungeonStageClearRate));

                break;

            case DungeonType.kSoulStone:
                //check DungeonClearCount_SoulStone
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_SoulStone));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_SoulStone));
                break;

            case DungeonType.kGold:
                //check DungeonClearCount_Gold
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Gold));
                passives_AllDungeonClearCount.AddRange(
                userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_Gold));

                break;

            case DungeonType.kHammer:
                passives_AllDungeonClearCount.AddRange(
                userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_AllGradeUp));

                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_GradeUpHammer));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpHammer));

                break;

            case DungeonType.kSword:
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_GradeUpSword));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpSword));
                break;

            case DungeonType.kBow:
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_GradeUpBow));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpBow));
                break;

            case DungeonType.kWand:
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_AllGradeUp));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_GradeUpWand));
                passives_AllDungeonClearCount.AddRange(
                    userPassive.GetPassives(PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpWand));
                break;

            default:
                break;
        }

        for (int i = 0; i < passives_AllDungeonClearCount.Count; ++i)
        {
            passives_AllDungeonClearCount[i].AddConditionCount(1d);
        }
    }


    /// <summary>
    /// Records whether this reset is a reincarnation, raises the reset flag and asks for kReplay
    /// without forcing.
    /// </summary>
    public void ShouldReset(bool reincarnation = false)
	{
        this.isReincarnation = reincarnation;
		m_resetFlag = true;
        ChangeState(DungeonState.kReplay, false);
	}
	public void ResetDone()
	{
		this.m_resetFlag = false;
	}


	//-------------------------------

}

// Dungeon Factory Class
public class DungeonFactory
{
	/// <summary>
	/// Built once in the static constructor; CreateDungeon with a type missing from this table
	/// throws KeyNotFoundException from the dictionary indexer.
	/// </summary>
	static Dictionary<DungeonType, System.Func<DungeonType, Dungeon>> m_createFunc;

	static DungeonFactory()
	{
		m_createFunc = new Dictionary<DungeonType, System.Func<DungeonType, Dungeon>>();
		m_createFunc[DungeonType.kNormal] = createNormalDungeon;
		m_createFunc[DungeonType.kSoulStone] = createSpecialDungeon;
		m_createFunc[DungeonType.kGold] = createSpecialDungeon;
		m_createFunc[DungeonType.kHammer] = createSpecialDungeon;
		m_createFunc[DungeonType.kSword] = createSpecialDungeon;
		m_createFunc[DungeonType.kBow] = createSpecialDungeon;
		m_createFunc[DungeonType.kWand] = createSpecialDungeon;
		m_createFunc[DungeonType.kMonsterAttack] = createMonsterAttackMode;
        m_createFunc[DungeonType.kPet] = createPetMode;
        m_createFunc[DungeonType.kEvent] = createEventDungeon;
        m_createFunc[DungeonType.kArena] = createSpecialDungeon;
        m_createFunc[DungeonType.kAncientCoin] = createSpecialDungeon;
	}

	static public Dungeon CreateDungeon(DungeonType type)
	{
		return m_createFunc[type](type);
	}

	/// <summary>
	/// Only the normal dungeon registers kMoveStage and kMoveBeforeStage processors.
	/// </summary>
	static private Dungeon createNormalDungeon(DungeonType type)
	{
		DungeonNormal newDungeon = new DungeonNormal(type);

		newDungeon.GetStateController().AddState(DungeonState.kIntro, new DungeonNormalIntroProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kMoveStage, new NormalDungeonMoveStageProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kMoveBeforeStage, new NormalDungeonMoveBeforeStageProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kPlay, new DungeonPlayProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kStop, new NormalDungeonStopProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kResume, new NormalDungeonResumeProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kReplay, new NormalDungeonReplayProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kOutro, new DungeonOutroProcessor(newDungeon));

		return newDungeon;
	}
	/// <summary>
	/// Reuses the normal stop, resume and replay processors, with its own intro and outro; arena
	/// and ancient coin types are built here too.
	/// </summary>
	static private Dungeon createSpecialDungeon(DungeonType type)
	{
		DungeonSpecial newDungeon = new DungeonSpecial(type);

		newDungeon.GetStateController().AddState(DungeonState.kIntro, new DungeonSpecialIntroProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kPlay, new DungeonPlayProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kStop, new NormalDungeonStopProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kResume, new NormalDungeonResumeProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kReplay, new NormalDungeonReplayProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kOutro, new SpecialDungeonOutroProcessor(newDungeon));

		return newDungeon;
    }

    /// <summary>
    /// Registers the same processors as createSpecialDungeon, but the instance is a
    /// DungeonSpecialEvent.
    /// </summary>
    static private Dungeon createEventDungeon(DungeonType type)
    {
        DungeonSpecial newDungeon = new DungeonSpecialEvent(type);

        newDungeon.GetStateController().AddState(DungeonState.kIntro, new DungeonSpecialIntroProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kPlay, new DungeonPlayProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kStop, new NormalDungeonStopProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kResume, new NormalDungeonResumeProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kReplay, new NormalDungeonReplayProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kOutro, new SpecialDungeonOutroProcessor(newDungeon));

        return newDungeon;
    }

	/// <summary>
	/// Registers only intro, play and outro processors.
	/// </summary>
	static private Dungeon createMonsterAttackMode(DungeonType type)
	{
		DungeonMonsterAttack newDungeon = new DungeonMonsterAttack(type);

		newDungeon.GetStateController().AddState(DungeonState.kIntro, new DungeonMonsterAttackIntroProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kPlay, new DungeonMonsterAttackPlayProcessor(newDungeon));
		newDungeon.GetStateController().AddState(DungeonState.kOutro, new DungeonMonsterAttackOutroProcessor(newDungeon));

		return newDungeon;
	}

    static private Dungeon createPetMode(DungeonType type)
    {
        DungeonPet newDungeon = new DungeonPet(type);

        newDungeon.GetStateController().AddState(DungeonState.kIntro, new DungeonPetIntroProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kPlay, new DungeonPetPlayProcessor(newDungeon));
        newDungeon.GetStateController().AddState(DungeonState.kOutro, new DungeonPetOutroProcessor(newDungeon));
        return newDungeon;
    }
}
