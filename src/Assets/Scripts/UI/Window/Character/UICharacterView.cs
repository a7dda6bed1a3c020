/*
 * Character screen showing the lead hero's name, level, portrait and stats, with buttons to raise
 * its level by 1, 10 or 100, and tabs for the equipment and skill subviews. The static levelUpType
 * records what was last levelled and is shared with the skill view. It controls whether
 * multi-level buttons appear and which skill cell is highlighted. ResetView is the common refresh,
 * called on tab change, a level-1 dungeon event, character change, and by both subviews after
 * purchases. A coroutine refreshes attack and health text about once per real-time second while
 * enabled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using PelbeLor.Library;
using System;

public class UICharacterView : MonoBehaviour
{
    public enum TabType
    {
        Equipment = 0,
        Passive = 1,
    }

    public enum LevelUpType
    {
        Empty = 0,
        CharacterLevel = 1,
        Equipment = 2,
        Skill = 3,
    }

    /// <summary>
    /// Static, so every instance and UICharacterSkillView read and write the same value.
    /// </summary>
    public static LevelUpType levelUpType;

    #region SerializeField
	
    [SerializeField]
    private TabView m_tabView;

    [SerializeField]
    private UICharacterEquipmentView m_characterEquipmentView;
    [SerializeField]
    private UICharacterSkillView m_characterSkillView;

	[SerializeField]
	private Text m_textLevel;
	[SerializeField]
	private Text m_textAttack;
	[SerializeField]
	private Text m_textHealth;

    [SerializeField]
    private Image m_imagePortrait;
    [SerializeField]
    private Image m_imageSymbolMark;
    [SerializeField]
    private List<Sprite> m_spriteListSymbol;

    [SerializeField]
    private CostButton m_costButton_levelUp_1;
    [SerializeField]
    private CostButton m_costButton_levelUp_10;
    [SerializeField]
    private CostButton m_costButton_levelUp_100;

    [SerializeField]
    private Image m_imageMAX;
    [SerializeField]
    private Text m_textName;

    #endregion

    private Hero m_currentHero;
	private int m_characterId;
    private TabType m_currentTabType;

	/// <summary>
	/// Seconds between stat text refreshes.
	/// </summary>
	private float m_characterStatUpdateDelay = 1f;

	public void Initialize()
	{
		m_tabView.Initialize();
        m_tabView.TabChanged += tabChanged;
		m_tabView.Tab((int)TabType.Equipment);

		// Both subviews receive ResetView as their refresh callback.
		m_characterEquipmentView.Initialize(ResetView);
        m_characterSkillView.Initialize(ResetView);
		
		m_costButton_levelUp_1.SetName("+Lv.1");
		m_costButton_levelUp_1.SetButton(levelUp_Character_1);
		m_costButton_levelUp_10.SetButton(levelUp_Character_10);
        m_costButton_levelUp_100.SetButton(levelUp_Character_100);
	}

    public void Tab(int index)
    {
        m_tabView.Tab(index);
    }

    private void tabChanged(int index, bool refresh)
    {
        m_currentTabType = (TabType)index;

        ResetView();
    }

	private void OnEnable()
    {
		// Restarted by string name, since StopCoroutine with a string only stops coroutines
		// started by that name. Unsubscribing in OnDisable keeps the handler from being added
		// twice.
		StopCoroutine("autoUpdateCharacterStatsRoutine");
		StartCoroutine("autoUpdateCharacterStatsRoutine");

		Dungeon.LevelChanged += levelChanged;
    }

    private void OnDisable()
    {
        StopCoroutine("autoUpdateCharacterStatsRoutine");

		Dungeon.LevelChanged -= levelChanged;
    }

	private IEnumerator autoUpdateCharacterStatsRoutine()
	{
		var timer = m_characterStatUpdateDelay;

		while (true)
		{
            // Paused while timeScale is 0. Dividing deltaTime by timeScale gives real frame time,
            // so at timeScale 2 a 0.032 delta counts as 0.016 s.
            if (Time.timeScale > 0)
            {
                if (timer <= 0f)
                {
                    updateCharacterStats();
                    timer = m_characterStatUpdateDelay;
                }
                else if (Time.timeScale > 0f)
                    timer -= Time.deltaTime / Time.timeScale;
            }

			yield return null;
		}
	}

    private void updateCharacterStats()
    {
		if (TMonoSingleton<UserManager>.Instance.userPlayer != null)
		{
            var character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCharacter();
            if (character != null)
            {
                m_textAttack.text = $"{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower")} : {CommonLogic.ConvertScalingNumber(character.Stat.GetCurrentStat(CreatureStatType.Attack))}";
                m_textHealth.text = $"{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health")} : {CommonLogic.ConvertScalingNumber(character.Stat.MaxHp)}";
            }
		}
    }

    private void levelChanged(int level)
    {
        // Refreshes only when level 1 is reported outside a scene load.
        if (!TMonoSingleton<SceneManager>.Instance.IsLoading && level == 1)
        {
			ResetView();
        }
    }

	public void CharacterChanged()
	{
        ResetView();
	}

    public void ResetView(bool resetLevelUpType = true)
    {
        // True clears levelUpType, hiding multi-level buttons and skill highlights. Purchases pass
        // false to keep them.
        if (resetLevelUpType)
            levelUpType = LevelUpType.Empty;

        RefreshView();

        // Only the visible tab's subview is refreshed.
        if (m_currentTabType == TabType.Equipment)
            m_characterEquipmentView.RefreshView();
        else
            m_characterSkillView.RefreshView(resetLevelUpType);
    }

    public void RefreshView()
    {
        setCharacter();
        updateCharacterStats();
    }

	private void setCharacter()
	{
        setCurrentHero();

		m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_currentHero.data.name);
		m_textLevel.text = $"Lv.{m_currentHero.level}";

        CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>($"Icon/character/portrait_{m_currentHero.data.symbol}"));
        // Symbol values start at 1, so symbol 1 uses list index 0.
        CommonLogic.EnableSprite(m_imageSymbolMark, m_spriteListSymbol[m_currentHero.data.symbol - 1]);

        if (TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterMaxLevel <= m_currentHero.level)
        {
            m_imageMAX.gameObject.SetActive(true);
            m_costButton_levelUp_1.gameObject.SetActive(false);
            m_costButton_levelUp_10.gameObject.SetActive(false);
            m_costButton_levelUp_100.gameObject.SetActive(false);
        }
        else
        {
            m_imageMAX.gameObject.SetActive(false);
            var characterLevelDict = TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterLevelDataDict;
            var maxLevel = TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterMaxLevel;

        	// Single-level cost and its cost type come from the entry for the next level.
        	var characterLevelUpData = characterLevelDict[m_currentHero.level + 1];
            var levelUpCostType = (CostType)characterLevelUpData.levelup_cost_type;
    		m_costButton_levelUp_1.SetCost(levelUpCostType, characterLevelUpData.levelup_cost);
            m_costButton_levelUp_1.gameObject.SetActive(true);
            
        	// The +10 and +100 buttons appear only right after a character level-up.
        	if (levelUpType == LevelUpType.CharacterLevel)
            {
                // Caps at the levels left. At level 95 with max 100, addLevel is 5, so the button
                // reads "+5" and costs levels 96 to 100.
                var addLevel = Math.Min(maxLevel - m_currentHero.level, 10);
        		var lastLevel = m_currentHero.level + addLevel;
        		var levelUpCost_10 = 0d;
        		for (var i = m_currentHero.level + 1; i <= lastLevel; i++)
        			levelUpCost_10 += characterLevelDict[i].levelup_cost;

                // Shown only when it adds more than one level and is affordable. The +100 button
                // needs more than 10.
                if (addLevel > 1 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(levelUpCostType, levelUpCost_10))
        		{
        			m_costButton_levelUp_10.SetCost(levelUpCostType, levelUpCost_10);
                    m_costButton_levelUp_10.SetName($"+{addLevel}");
        			m_costButton_levelUp_10.gameObject.SetActive(true);
        		}
        		else
        		{
        			m_costButton_levelUp_10.gameObject.SetActive(false);
        		}

                addLevel = Math.Min(maxLevel - m_currentHero.level, 100);
                lastLevel = m_currentHero.level + addLevel;
                var levelUpCost_100 = 0d;
                for (var i = m_currentHero.level + 1; i <= lastLevel; i++)
                    levelUpCost_100 += characterLevelDict[i].levelup_cost;
                if (addLevel > 10 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(levelUpCostType, levelUpCost_100))
        		{
        			m_costButton_levelUp_100.SetCost(levelUpCostType, levelUpCost_100);
                    m_costButton_levelUp_100.SetName($"+{addLevel}");
        			m_costButton_levelUp_100.gameObject.SetActive(true);
        		}
        		else
        		{
        			m_costButton_levelUp_100.gameObject.SetActive(false);
        		}

                // The multi-level buttons hide again after 3 seconds.
                autoCloseMultiLevelUpButtons();
            }
        	else
        	{
        		m_costButton_levelUp_10.gameObject.SetActive(false);
                m_costButton_levelUp_100.gameObject.SetActive(false);
        	}
        }
    }

    private void autoCloseMultiLevelUpButtons()
    {
        // Restarting means each new level-up starts a fresh 3-second window.
        StopCoroutine("autoCloseButtons");
        StartCoroutine("autoCloseButtons");
    }

    private IEnumerator autoCloseButtons()
    {
        // WaitForSeconds uses scaled time, so game speed changes the delay.
        yield return new WaitForSeconds(3);
        
        m_costButton_levelUp_10.gameObject.SetActive(false);
        m_costButton_levelUp_100.gameObject.SetActive(false);
    }

	private void levelUp_Character_1()
	{
        if (levelUpCharacter(1))
        {

        }
	}

	private void levelUp_Character_10()
	{
        // Caps at the levels left before max.
        var addLevel = Math.Min(TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterMaxLevel - m_currentHero.level, 10);
        if (levelUpCharacter(addLevel))
        {

        }
	}

    private void levelUp_Character_100()
    {
        var addLevel = Math.Min(TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterMaxLevel - m_currentHero.level, 100);
        if (levelUpCharacter(addLevel))
        {

        }
    }

    private bool levelUpCharacter(int addLevel)
    {
        // Set first, so the ResetView(false) after a successful level-up keeps it and setCharacter
        // shows the multi-level buttons.
        levelUpType = LevelUpType.CharacterLevel;

        var characterLevelDict = TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterLevelDataDict;
        var lastLevel = m_currentHero.level + addLevel;
        // The cost type of the next level is used for the whole range, and per-level costs are
        // summed, e.g. levels 11 to 20 for addLevel 10 from level 10.
        var levelUpCostType = (CostType)characterLevelDict[m_currentHero.level + 1].levelup_cost_type;
        var levelUpCost = 0d;
        for (var i = m_currentHero.level + 1; i <= lastLevel; i++)
            levelUpCost += characterLevelDict[i].levelup_cost;

        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(levelUpCostType, levelUpCost))
        {
            TMonoSingleton<UserManager>.Instance.AddCost(levelUpCostType, -levelUpCost);
        	m_currentHero.LevelUp(addLevel);

            logCurrency(levelUpCostType, levelUpCost, addLevel);

            this.ResetView(false);
            
            return true;
        }
        
        TooltipTextComponent.PlayCostNotEnoughMessage(levelUpCostType);
        return false;
    }

    private void logCurrency(CostType type, double cost, int addLevel)
    {
        var consumeCostData = new ConsumeCostData();
        consumeCostData.type = type;
        consumeCostData.cost = -cost;
        // Description carries the number of levels gained, and no option is set.
        consumeCostData.description = $"캐릭터 레벨업 [{addLevel}]";
        TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
    }

    private void setCurrentHero()
    {
        // Same lead-hero lookup as UICharacterSkillView: the first normal-dungeon party member.
        var partyMembers = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds;
        var heroId = partyMembers[0];
        m_currentHero = TMonoSingleton<UserManager>.Instance.userHero.FindHero(heroId);
    }
}
