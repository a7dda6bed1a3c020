// Battle jobs from a started game: the normal dungeon, failure and revive, replay, special dungeons, monster attack,
// pet war, the active skill; and the rules they rest on (critical damage, passive buffs, enemy growth, revive timing).
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeLor.Library;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
    private readonly ITestOutputHelper m_out;

    public BattleTests(ITestOutputHelper output)
    {
        m_out = output;
    }

    // The last stage's boss beats a new party.
    private const int LastStage = 50;

    private static LogicDataManager Data => LogicDataManager.Instance;
    private static UserManager User => UserManager.Instance;

    private static int s_games = 1000;

    // A new game; the nickname is unique in the run (the server refuses a taken one).
    private static DungeonNormal NewGame()
    {
        return StartTests.StartNewGame("Bat" + s_games++);
    }

    // Runs frames until the condition holds, pressing OK on the tutorials that open meanwhile (they stop time).
    private static bool Play(Func<bool> condition, float seconds = 60f)
    {
        return TestGame.RunUntil(() =>
        {
            if (Host.Find("UITutorialPopup") != null) Host.Execute("click UITutorialPopup.OkayButtonClicked", _ => { });
            return condition();
        }, seconds);
    }

    private static void Click(string target)
    {
        Assert.StartsWith("clicked", Host.Click(target));
        PlayerLoop.RunFrames(2);
    }

    private static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
    }

    private static List<Creature> Enemies(Dungeon dungeon) => dungeon.GetEnemy().GetCreatureGroup().GetCreatures();

    // Moves the normal dungeon to a stage by the game's replay (as a data change does) and waits for its play.
    private static void Replay(DungeonNormal dungeon, int level)
    {
        dungeon.Level = level;
        dungeon.ShouldReset();
        Assert.True(Play(() => dungeon.GetState() == DungeonState.kPlay, 10f));
    }

    private static MonsterPosGroupData StageGroup(int level)
    {
        return Data.MonsterPosGroupDataStorage.DungeonTypeMonsterPosGroupDataDict[DungeonType.kNormal].First(g => level <= g.last_stage_id);
    }

    // Kill reward of one monster on a normal stage, from the tables (battle_story, monster_pos_group).
    private static string KillReward(int level)
    {
        MonsterPosGroupData group = StageGroup(level);
        double rate = Data.MonsterPosGroupDataStorage.GetNormalDungeonMonsterKillRewardRate(level - 1);
        return (Data.BattleStoryDataStorage.BattleStoryDataDict[1].monsterkill_cost * rate / group.monster_count).ToString("0");
    }

    [Fact]
    public void NormalDungeonKillsPayTheTableRewardAndTheLastKillMovesToTheNextStage()
    {
        DungeonNormal dungeon = NewGame();
        Assert.Equal(1, dungeon.Level);
        var payments = new List<string>();
        BigInteger last = User.Gold;
        User.GoldChanged += gold => { payments.Add((gold - last).ToString()); last = gold; };

        int monsters = Enemies(dungeon).Count;
        Assert.True(Play(() => dungeon.Level == 2));
        m_out.WriteLine($"stage 1: {monsters} monsters, kill reward {KillReward(1)}, payments {string.Join(",", payments)}, gold {User.Gold}");
        Assert.Equal(3, monsters);
        Assert.Equal(monsters, payments.Count(p => p == KillReward(1)));
        Assert.Equal(2, ClientSaveData.LoadCurrentNormalDungeonLevel());
        Assert.Equal(2, User.LastClearNormalDungeonLevel);

        payments.Clear();
        Assert.True(Play(() => dungeon.Level == 3));
        m_out.WriteLine($"stage 2: kill reward {KillReward(2)}, payments {string.Join(",", payments)}, gold {User.Gold}");
        Assert.Equal("4", KillReward(2));
        Assert.Equal(3, payments.Count(p => p == KillReward(2)));

        // Every tenth stage is a boss stage: one monster and the camera zoomed to the table's size.
        Assert.True(Play(() => dungeon.Level == 10 && dungeon.GetState() == DungeonState.kPlay, 120f));
        PlayerLoop.RunSeconds(1f);
        m_out.WriteLine($"stage 10: {Enemies(dungeon).Count} monster, camera {Camera.main.orthographicSize}");
        Assert.Single(Enemies(dungeon));
        Assert.Equal(9f, StageGroup(10).camera_size);
        Assert.True(CanvasAutoSetResolution.CameraRatio > 0);
        Assert.Equal(StageGroup(10).camera_size * CanvasAutoSetResolution.CameraRatio, Camera.main.orthographicSize, 3);

        // A stage's start offers a reward box at the table's chance (20 %).
        Assert.True(Play(() => Field<RandomTableTargetData>(UIManager.Instance.GetUI(UIType.kGame), "m_rewardBoxReward") != null, 60f));
    }

    [Fact]
    public void EnemiesGrowEveryStageTimerOfPlayUntilTheNextStage()
    {
        DungeonNormal dungeon = NewGame();
        GlobalValueData values = Data.GlobalValueDataStorage.GlobalValueData;
        dungeon.AddTime(values.battle_story_stage_timer - 1);
        Assert.Equal(1f, dungeon.enemyAttackBuff);
        dungeon.AddTime(1);
        Assert.Equal((float)values.battle_story_stage_timer_enemy_atk, dungeon.enemyAttackBuff);
        Assert.Equal((float)values.battle_story_stage_timer_enemy_atkspeed, dungeon.enemyAttackSpeedBuff);
        dungeon.AddTime(values.battle_story_stage_timer);
        Assert.Equal((float)(values.battle_story_stage_timer_enemy_atk * values.battle_story_stage_timer_enemy_atk), dungeon.enemyAttackBuff);
        Assert.True(Play(() => dungeon.Level == 2 && dungeon.GetState() == DungeonState.kPlay));
        Assert.Equal(1f, dungeon.enemyAttackBuff);
    }

    [Fact]
    public void CriticalHitsMultiplyTheDamageByTheCriticalDamageStat()
    {
        DungeonNormal dungeon = NewGame();
        Character character = User.userPlayer.GetCharacter();
        BigInteger attack = character.Stat.GetCurrentStat(CreatureStatType.Attack);
        var hits = new List<KeyValuePair<BigInteger, BigInteger>>();
        foreach (Creature enemy in Enemies(dungeon))
        {
            enemy.Stat.InitializeStats(0, 100000, 100, true);
            int symbol = enemy.GetSymbol();
            BigInteger normal = symbol == 0 ? attack : BigInteger.DoubleMultiplication(attack * character.Stat.GetCurrentStat(CommonLogic.GetSymbolStat(symbol)), 0.01);
            enemy.GetDamaged += damage => hits.Add(new KeyValuePair<BigInteger, BigInteger>(normal, damage));
        }

        character.Stat.SetInitializeStat(CreatureStatType.CriticalChance, 0);
        Assert.True(Play(() => hits.Count > 0, 10f));
        Assert.Equal(hits[0].Key, hits[0].Value);

        hits.Clear();
        character.Stat.SetInitializeStat(CreatureStatType.CriticalChance, 10000);
        Assert.True(Play(() => hits.Count > 0, 10f));
        BigInteger critical = BigInteger.DoubleMultiplication(hits[0].Key * character.Stat.GetCurrentStat(CreatureStatType.CriticalDamage), 0.01);
        m_out.WriteLine($"attack {attack}, normal hit {hits[0].Key}, critical hit {hits[0].Value} (critical damage {character.Stat.GetCurrentStat(CreatureStatType.CriticalDamage)}%)");
        Assert.True(critical > hits[0].Key);
        Assert.Equal(critical, hits[0].Value);
    }

    [Fact]
    public void PassiveStatBuffsRaiseTheCharacterStatUntilThePassiveIsRemoved()
    {
        NewGame();
        Character character = User.userPlayer.GetCharacter();
        BigInteger attack = character.Stat.GetCurrentStat(CreatureStatType.Attack);
        PassiveGroupData attackPassive = Data.PassiveGroupDataStorage.PassiveGroupDataDict[character.Hero.data.passive_group]
            .First(g => Data.PassiveDataStorage.PassiveDataDict[g.passive_id].option_type == (int)PassiveOptionType.kAddRateValue);
        var passive = new Passive(attackPassive.passive_id, 1, character.Hero);

        User.userPlayer.userPassive.AddPassive(passive);
        Assert.Equal(BigInteger.DoubleMultiplication(attack, 1 + passive.option * 0.01), character.Stat.GetCurrentStat(CreatureStatType.Attack));
        User.userPlayer.userPassive.RemovePassive(passive);
        Assert.Equal(attack, character.Stat.GetCurrentStat(CreatureStatType.Attack));
    }

    [Fact]
    public void TimedPassiveHealsTheCharacterEachConditionPeriodOfPlay()
    {
        DungeonNormal dungeon = NewGame();
        foreach (Creature enemy in Enemies(dungeon)) enemy.Stat.InitializeStats(0, 100000, 100, true);
        Character character = User.userPlayer.GetCharacter();
        PassiveGroupData healGroup = Data.PassiveGroupDataStorage.PassiveGroupDataDict[character.Hero.data.passive_group]
            .First(g => Data.PassiveDataStorage.PassiveDataDict[g.passive_id].option_type == (int)PassiveOptionType.kHealthRateHeal);
        var heal = new Passive(healGroup.passive_id, 1, character.Hero);
        User.userPlayer.userPassive.AddPassive(heal);
        character.Stat.CurrentHp = 100;

        PlayerLoop.RunSeconds((float)heal.data.condition - 0.5f);
        Assert.Equal((BigInteger)100, character.Stat.CurrentHp);
        PlayerLoop.RunSeconds(1f);
        m_out.WriteLine($"heal every {heal.data.condition} s: {heal.option}% of {character.Stat.MaxHp} -> hp {character.Stat.CurrentHp}");
        Assert.Equal(100 + BigInteger.DoubleMultiplication(character.Stat.MaxHp, heal.option * 0.01), character.Stat.CurrentHp);
    }

    [Fact]
    public void ActiveSkillHitsEveryEnemyAndThenCoolsDown()
    {
        DungeonNormal dungeon = NewGame();
        Click("UICharacterView.Tab 1");
        UICharacterPassiveCell cell = UnityEngine.Object.FindObjectsOfType<UICharacterPassiveCell>()
            .First(c => Field<Passive>(c, "m_currentPassive").data.condition_type == (int)PassiveConditionType.kCharacterActiveSkill);
        Passive skill = Field<Passive>(cell, "m_currentPassive");
        Assert.Null(Host.Find("UIActiveSkill"));
        Assert.True(Play(() => User.IsEnoughCost(CostType.kGold, skill.GetLevelUpCost()), 120f));
        cell.Purchase();
        Assert.Equal(1, skill.level);
        Assert.NotNull(Host.Find("UIActiveSkill"));

        Assert.True(Play(() => dungeon.GetState() == DungeonState.kPlay && Enemies(dungeon).All(e => !e.IsDie()), 30f));
        Character character = User.userPlayer.GetCharacter();
        var hits = new List<BigInteger>();
        foreach (Creature enemy in Enemies(dungeon)) enemy.GetDamaged += hits.Add;
        Click("UIActiveSkill.OnClickSkillButton");
        Assert.Equal(CreatureState.kSkill, character.GetState());
        Assert.Equal(Enemies(dungeon).Count, hits.Count);
        Assert.True(skill.cooltime > DateTime.Now.AddSeconds(skill.data.cooltime - 5));

        Assert.True(Play(() => character.GetState() != CreatureState.kSkill, 10f));
        Click("UIActiveSkill.OnClickSkillButton");
        Assert.NotEqual(CreatureState.kSkill, character.GetState());
    }

    [Fact]
    public void WipedPartyOpensTheRevivePopupAndPayingCrystalsRevivesIt()
    {
        DungeonNormal dungeon = NewGame();
        Replay(dungeon, LastStage);
        Assert.True(Play(() => Host.Find("UIBattleFailedPopup") != null, 60f));
        Character character = User.userPlayer.GetCharacter();
        Assert.True(character.IsDie());

        double cost = Data.GlobalValueDataStorage.GlobalValueData.battle_gold_revive_cost;
        Click("UIBattleFailedPopup.OkayButtonClicked");
        Assert.NotNull(Host.Find("UIBattleFailedPopup"));
        Assert.True(character.IsDie());

        User.AddCost(CostType.kCrystal, cost);
        BigInteger crystals = User.Crystal;
        Click("UIBattleFailedPopup.OkayButtonClicked");
        Assert.Null(Host.Find("UIBattleFailedPopup"));
        Assert.Equal(crystals - new BigInteger(cost.ToString("0")), User.Crystal);
        Assert.False(character.IsDie());
        Assert.Equal(LastStage, dungeon.Level);
    }

    [Fact]
    public void RevivePopupClosesByItselfAndTheDungeonDropsStages()
    {
        DungeonNormal dungeon = NewGame();
        Replay(dungeon, LastStage);
        Assert.True(Play(() => Host.Find("UIBattleFailedPopup") != null, 60f));
        int level = dungeon.Level;
        PlayerLoop.RunSeconds((float)Data.GlobalValueDataStorage.GlobalValueData.auto_revive_time - 1);
        Assert.NotNull(Host.Find("UIBattleFailedPopup"));
        Assert.True(Play(() => dungeon.GetState() == DungeonState.kPlay && dungeon.Level != level, 5f));
        Assert.Equal(level - GameConstant.NumberOfDecreaseLevel_NormalDungeonFailed, dungeon.Level);
        Assert.False(User.userPlayer.GetCharacter().IsDie());
    }

    [Fact]
    public void ReplayRestartsTheStageWithFreshMonsters()
    {
        DungeonNormal dungeon = NewGame();
        Assert.True(Play(() => Enemies(dungeon).Any(e => e.IsDie()), 30f));
        List<Creature> before = Enemies(dungeon);
        dungeon.ShouldReset();
        Assert.Equal(DungeonState.kReplay, dungeon.GetState());
        Assert.True(Play(() => dungeon.GetState() == DungeonState.kPlay, 10f));
        Assert.Equal(1, dungeon.Level);
        Assert.NotSame(before, Enemies(dungeon));
        Assert.All(Enemies(dungeon), e => Assert.Equal(e.Stat.MaxHp, e.Stat.CurrentHp));
    }

    [Fact]
    public void PetsInThePartyReviveWhenTheirReviveTimePasses()
    {
        DungeonNormal dungeon = NewGame();
        User.AddReward(new RandomTableTargetData { target = (int)CostType.kPet, option = 100003, count = 1 });
        Click("UIGame.TabOnSound 1");
        Click("UIPetView.Tab Party");
        UIPetParty party = (UIPetParty)Host.Find("UIPetParty");
        party.GetComponentsInChildren<UIPetSimpleListCell>(false).First().OnClickPetCell();
        party.SaveButton();
        Assert.True(Play(() => User.userPlayer.GetCreatureGroup().GetCreatures().Count == 2, 10f));
        var pet = (PetCreature)User.userPlayer.GetCreatureGroup().GetCreatures()[1];

        Replay(dungeon, LastStage);
        Assert.True(Play(() => pet.GetState() == CreatureState.kDying, 60f));
        int cooltime = pet.Pet.data.gradeData[pet.Pet.grade].revive_cooltime;
        Assert.InRange((pet.GetReviveTime() - ClientTimeManager.Instance.UtcTime).TotalSeconds, cooltime - 5, cooltime);
        PlayerLoop.RunSeconds(1f);
        Assert.True(pet.IsDie());

        pet.Pet.reviveTime = ClientTimeManager.Instance.UtcTime;
        Assert.True(Play(() => !pet.IsDie(), 1f));
        Assert.Equal(pet.Stat.MaxHp, pet.Stat.CurrentHp);
    }

    // The dungeon tab, the dungeon's list cell, its first stage's join button: the join action's checks follow.
    private static void JoinSpecialDungeon(DungeonType type)
    {
        Click("UIGame.TabOnSound 3");
        UnityEngine.Object.FindObjectsOfType<UIDungeonListCell>().First(c => Field<BattleTotalListData>(c, "m_battleTotalListData").dungeon_type == (int)type).JoinButtonClicked();
        PlayerLoop.RunFrames(2);
        UnityEngine.Object.FindObjectsOfType<UIDungeonDetailCell>().First(c => Field<int>(c, "m_index") == 0).JoinButtonClicked();
        PlayerLoop.RunFrames(2);
    }

    // Joins with the party as it is (the party popup's cancel) and waits for the special dungeon's play.
    private static Dungeon EnterSpecialDungeon(DungeonType type)
    {
        JoinSpecialDungeon(type);
        Click("UISpecialDungeonPartyInfoPopup.CancelButtonClicked");
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon().GetDungeonType() == type && DungeonManager.Instance.GetCurrentDungeon().GetState() == DungeonState.kPlay, 10f));
        return DungeonManager.Instance.GetCurrentDungeon();
    }

    [Fact]
    public void GoldDungeonClearUsesATicketPaysTheClearRewardAndReturnsToTheNormalDungeon()
    {
        DungeonNormal dungeon = NewGame();
        int tickets = User.GetDungeonTicketInfo(DungeonType.kGold).current;
        BattleTotalData data = Data.BattleTotalDataStorage.BattleTotalDataDict[DungeonType.kGold][0];
        EnterSpecialDungeon(DungeonType.kGold);
        var payments = new List<string>();
        BigInteger last = User.Gold;
        User.GoldChanged += gold => { payments.Add((gold - last).ToString()); last = gold; };

        Assert.True(Play(() => Host.Find("UIDungeonClearPopup") != null, 60f));
        m_out.WriteLine($"gold dungeon 1: payments {string.Join(",", payments)}, clear reward {data.clear_cost}, tickets {tickets} -> {User.GetDungeonTicketInfo(DungeonType.kGold).current}");
        Assert.Contains(data.clear_cost.ToString("0"), payments);
        Assert.Equal(tickets - 1, User.GetDungeonTicketInfo(DungeonType.kGold).current);
        Assert.Equal(1, ClientSaveData.LoadSpecialDungeonClearStage(DungeonType.kGold));

        Click("UIDungeonClearPopup.OkayButtonClicked");
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon() == dungeon && dungeon.GetState() == DungeonState.kPlay, 20f));
    }

    [Fact]
    public void SpecialDungeonTimeLimitEndsInTheFailedPopupWithoutUsingATicket()
    {
        DungeonNormal dungeon = NewGame();
        Dungeon special = EnterSpecialDungeon(DungeonType.kSoulStone);
        foreach (Creature enemy in Enemies(special)) enemy.Stat.InitializeStats(0, 100000, 100, true);
        PlayerLoop.RunSeconds((float)Data.GlobalValueDataStorage.GlobalValueData.battle_soulstone_stage_timer - 1);
        Assert.Null(Host.Find("UIBattleFailedPopup"));
        Assert.True(Play(() => Host.Find("UIBattleFailedPopup") != null, 2f));
        Assert.Equal(DungeonState.kStop, special.GetState());

        Click("UIBattleFailedPopup.CancelButtonClicked");
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon() == dungeon && dungeon.GetState() == DungeonState.kPlay, 20f));
        Assert.Equal((int)User.GetTicketMaxCount(DungeonType.kSoulStone), User.GetDungeonTicketInfo(DungeonType.kSoulStone).current);
        Assert.Equal(0, ClientSaveData.LoadSpecialDungeonClearStage(DungeonType.kSoulStone));
    }

    [Fact]
    public void SpecialDungeonNeedsATicketAndTicketsAreBoughtWithCrystals()
    {
        NewGame();
        DSClientData.DungeonTicketInfo info = User.GetDungeonTicketInfo(DungeonType.kSoulStone);
        info.current = 0;
        info.nextChargeTime = ClientTimeManager.Instance.UtcTime.AddHours(1);
        ClientSaveData.SaveDungeonTicketInfo(DungeonType.kSoulStone, info);
        JoinSpecialDungeon(DungeonType.kSoulStone);
        Assert.Equal(Data.StringBagStorage.GetString("popup_desc_notenoughdungeonticket"), StartTests.Alert());
        Click("UIAlertPopup.OkayButtonClicked");
        Assert.Equal(DungeonType.kNormal, DungeonManager.Instance.GetCurrentDungeon().GetDungeonType());

        double cost = Data.GlobalValueDataStorage.GlobalValueData.battle_soulstone_energy_reset_cost;
        User.AddCost(CostType.kCrystal, cost);
        BigInteger crystals = User.Crystal;
        Click("UIDungeonDetail.OnClickPurchaseTicketButton");
        Click("UISellPopup.OnClickOkayButton");
        Assert.Equal(crystals - new BigInteger(cost.ToString("0")), User.Crystal);
        Assert.Equal((int)User.GetTicketMaxCount(DungeonType.kSoulStone), User.GetDungeonTicketInfo(DungeonType.kSoulStone).current);
    }

    [Fact]
    public void MonsterAttackCountsKillsUntilTheEggFallsAndSetsTheRankingScore()
    {
        DungeonNormal dungeon = NewGame();
        Click("UIGame.TabOnSound 4");
        Click("UICompetitionView.OnClickMonsterAttackButton");
        Assert.True(Play(() => Host.Find("UICompetitionMonsterAttackView") != null, 5f));
        Assert.DoesNotContain("{", Host.Screen()); // today's buff shows its number
        Click("UICompetitionView.OnClickJoinButton");
        Click("UISpecialDungeonPartyInfoPopup.CancelButtonClicked");
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon() is DungeonMonsterAttack attack && attack.GetState() == DungeonState.kPlay, 5f));
        var monsterAttack = (DungeonMonsterAttack)DungeonManager.Instance.GetCurrentDungeon();
        Assert.Equal((BigInteger)(long)Data.GlobalValueDataStorage.GlobalValueData.monsterbattle_object_hp, monsterAttack.GetObjectCreature().Stat.CurrentHp);
        Assert.Equal(20, Enemies(monsterAttack).Count);

        Assert.True(Play(() => Host.Find("UIMonsterAttackEndPopup") != null, 120f));
        Assert.True(monsterAttack.GetObjectCreature().IsDie());
        Assert.True(monsterAttack.KillCount > 0);
        Assert.Equal(20, Enemies(monsterAttack).Count);
        m_out.WriteLine($"monster attack: {monsterAttack.KillCount} kills");
        SPASProtocol.RankingInfo ranking = null;
        User.userRanking.GetMyRankingInfo("monsterattack_season2", r => ranking = r);
        Assert.True(Play(() => ranking != null, 5f));
        Assert.Equal(monsterAttack.KillCount, (int)ranking.Score);

        Click("UIMonsterAttackEndPopup.OkayButtonClicked");
        Click("UICompetitionView.OnClickForceOutDungeonButton");
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon() == dungeon && dungeon.GetState() == DungeonState.kPlay, 20f));
    }

    // Puts the pet into the pet war party, fights the listed opponent of that index and waits for the result popup.
    private static Dungeon FightPetWar(Pet pet, Func<DSClientData.PetWarOpponentListData, int> opponent)
    {
        Click("UIGame.TabOnSound 4");
        Click("UICompetitionView.OnClickPetWarPartyButton");
        UIPetParty party = (UIPetParty)Host.Find("UIPetParty");
        party.GetComponentsInChildren<UIPetSimpleListCell>(false)[User.userPet.pets.IndexOf(pet)].OnClickPetCell();
        party.SaveButton();
        Assert.True(Play(() => Host.Find("UIAlertPopup") != null, 5f));
        Click("UIAlertPopup.OkayButtonClicked");
        Assert.True(Play(() => Host.Find("UICompetitionPetWarView") != null && ClientSaveData.LoadPetWarOpponentListData() != null, 10f));
        Click("UICompetitionPetWarView.OnClickSelectButton " + opponent(ClientSaveData.LoadPetWarOpponentListData()));
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon() is DungeonPet started && started.GetState() == DungeonState.kPlay, 20f));
        Dungeon petWar = DungeonManager.Instance.GetCurrentDungeon();
        Assert.All(petWar.GetUser().GetCreatureGroup().GetCreatures(), c => Assert.IsType<PetWarCreature>(c));
        Assert.True(Play(() => Host.Find("UIPetWarResultPopup") != null, 120f));
        return petWar;
    }

    private static string PetWarResult(string text) => Host.Find("UIPetWarResultPopup").transform.Find(text).GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void PetWarEndsWhenASideIsWipedAndShowsTheResult()
    {
        NewGame();
        User.AddReward(new RandomTableTargetData { target = (int)CostType.kPet, option = 100003, count = 1 });
        Dungeon petWar = FightPetWar(User.userPet.pets.First(), _ => 0);
        bool userWiped = petWar.GetUser().GetCreatureGroup().GetCreatures().All(c => c.IsDie());
        Assert.True(userWiped || Enemies(petWar).All(c => c.IsDie()));
        string result = PetWarResult("m_textDescription");
        m_out.WriteLine($"pet war: user wiped {userWiped}, result {result}");
        Assert.Equal(Data.StringBagStorage.GetString(userWiped ? "popup_desc_petwardefeat" : "popup_desc_petwarvictory"), result);
        DSClientData.PetWarOpponentListData opponents = ClientSaveData.LoadPetWarOpponentListData();
        Assert.Equal(userWiped ? MatchingResultType.LoseOrDraw : MatchingResultType.Win, opponents.foughtFlagList[0]);

        // Leaving goes back to the normal dungeon with no error logged (its hidden renderer fades without a coroutine).
        int errors = Debug.ErrorCount;
        Click("UIPetWarResultPopup.OkayButtonClicked");
        Click("UICompetitionView.OnClickPetDungeonForceOutDungeonButton");
        Assert.True(Play(() => DungeonManager.Instance.GetCurrentDungeon() is DungeonNormal normal && normal.GetState() == DungeonState.kPlay, 20f));
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void PetWarWinRaisesTheSeasonScoreByTheRuleReward()
    {
        NewGame();
        User.AddReward(new RandomTableTargetData { target = (int)CostType.kGoldenKey, count = 100000 });
        User.AddReward(new RandomTableTargetData { target = (int)CostType.kPet, option = 100004, count = 1 });
        Pet pet = User.userPet.pets.Last();
        Click("UIGame.TabOnSound 1");
        UnityEngine.Object.FindObjectsOfType<UIPetLevelCell>()[User.userPet.pets.IndexOf(pet)].SelectInformationButton();
        PlayerLoop.RunFrames(2);
        for (int i = 0; i < 3; i++) Click("UIPetDetailView.levelUpSelected_10");
        Assert.Equal(30, pet.level);

        DSClientData.UserPetWarMatchData opponent = null;
        Dungeon petWar = FightPetWar(pet, list => { opponent = list.matchDataList[0]; return 0; });
        Assert.All(Enemies(petWar), c => Assert.True(c.IsDie()));
        Assert.Equal(Data.StringBagStorage.GetString("popup_desc_petwarvictory"), PetWarResult("m_textDescription"));

        // win: max(victory_min, atk_victory_default + min((opponent - current) / victory_range, victory_add)), from 1000 (pvp_score_default)
        GlobalValueData global = Data.GlobalValueDataStorage.GlobalValueData;
        int current = (int)global.pvp_score_default;
        int reward = (int)Math.Max(global.pvp_score_victory_min, global.pvp_score_atk_victory_default + (long)Math.Min((opponent.score - current) / global.pvp_score_victory_range, global.pvp_score_victory_add));
        SPASProtocol.RankingInfo ranking = null;
        User.userRanking.GetMyRankingInfo("petwar_season2", r => ranking = r);
        Assert.True(Play(() => ranking != null, 5f));
        m_out.WriteLine($"pet war win: opponent {opponent.decodedData.nickname} score {opponent.score}, reward {reward}, score {ranking.Score}, result {PetWarResult("m_textResult")}");
        Assert.Equal(current + reward, (int)ranking.Score);
        Assert.Equal(string.Format(Data.StringBagStorage.GetString("popup_desc_petwarresult"), current + reward, "+" + reward), PetWarResult("m_textResult"));
        Assert.Equal(MatchingResultType.Win, ClientSaveData.LoadPetWarOpponentListData().foughtFlagList[0]);
    }
}
