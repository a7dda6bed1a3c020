/*
 * Drives one pet-passive row: it shows the passive's icon, level and formatted description, and
 * picks which state to show: locked by grade, capped by pet level, maxed, or upgradable. It also
 * sells level-ups, one, up to ten or up to a hundred at a time. SetPassive stores the passive, the
 * pet and their flags, which display10LevelUpButton and the click handlers later read. Each
 * purchase checks the balance, deducts and logs the cost, levels the passive, saves the pet, plays
 * feedback and then raises the callback. The bulk buttons appear only for a short while, because a
 * coroutine hides them after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System;

public class UIPassiveCell : MonoBehaviour 
{
	[SerializeField]
	private Image m_imagePassiveIcon;

	[SerializeField]
	private Text m_textTip;

	[SerializeField]
	private Text m_textLevel;

	[SerializeField]
	private Text m_textName;

	[SerializeField]
	private Text m_textDescription;

	[SerializeField]
	private CostButton m_costButton;

	[SerializeField]
	private CostButton m_costButton_10;

	[SerializeField]
	private CostButton m_costButton_Max;

	[SerializeField]
	private Text m_textMAX;

	[SerializeField]
	private Text m_textLimit;

	[SerializeField]
	private Button m_buttonDisabled;

	[SerializeField]
	private Image m_imageRequireGrade;

	[SerializeField]
	private List<Sprite> m_spriteListGrade;
	
	private Passive m_passive;
	private Pet m_pet;
	private bool m_enable;
	private int m_requireGrade;
	private bool m_isMaxLevel;
	private bool m_enable10LevelUpButton;

	/// <summary>
	/// Raised with the passive id after each successful purchase, so the owner can refresh its
	/// view.
	/// </summary>
	private Action<int> m_levelUpPassiveEvent;

	public void SetLevelUpPassiveEvent(Action<int> levelUpPassiveEvent)
	{
		m_levelUpPassiveEvent = levelUpPassiveEvent;
	}

    /// <summary>
    /// Stops the timer that hides the bulk buttons, so it does not run on after the row is
    /// disabled.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine("levelUpButtonDisableTimer");
    }

	/// <summary>
	/// Preview mode: it fills text and lock state from static data and stores no Passive or Pet. If
	/// enable10LevelUpButton is true it calls display10LevelUpButton, which reads m_passive and
	/// m_pet; only SetPassive assigns those, so an earlier SetPassive call is needed.
	/// </summary>
	public void SetPassiveData(PassiveData data, string name, int level, int currentGrade, int requireGrade, bool enable10LevelUpButton)
	{
		m_enable10LevelUpButton = enable10LevelUpButton;

		CommonLogic.EnableSprite(m_imagePassiveIcon, Resources.Load<Sprite>(string.Format("Icon/{0}", data.icon)));
		// A level of zero or less shows no level label.
		m_textLevel.text = level <= 0 ? string.Empty : string.Format("Lv.{0}", level);
		m_textName.text = name;
		// The localized description is a format string whose placeholders {0}, {1} and {2} take
		// the option, condition and time values for the given level.
		m_textDescription.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.desc),
			CommonLogic.GetCurrentPassiveOptionValue(data, level),
			CommonLogic.GetCurrentPassiveConditionValue(data, level),
			CommonLogic.GetCurrentPassiveTimeValue(data, level));

		m_textMAX.gameObject.SetActive(false);
		m_textLimit.gameObject.SetActive(false);
		m_costButton.gameObject.SetActive(false);

		if (enable10LevelUpButton)
			display10LevelUpButton();
		else
		{
			m_costButton_10.gameObject.SetActive(false);
			m_costButton_Max.gameObject.SetActive(false);
		}

		// requireGrade is 1-based: grade 1 uses the first sprite in m_spriteListGrade, so it must
		// lie between 1 and the list's count.
		if (currentGrade >= requireGrade)
		{
			m_buttonDisabled.gameObject.SetActive(false);
			m_textTip.text = string.Format("Lv.{0}/<size=12>{1}</size>", level, data.max_level);
		}
		else
		{
			m_buttonDisabled.gameObject.SetActive(true);
			CommonLogic.EnableSprite(m_imageRequireGrade, m_spriteListGrade[requireGrade - 1], true);
			m_textTip.text = string.Empty;
		}
	}

	/// <summary>
	/// Live mode. The row is locked when enable is false. It is capped when the passive level has
	/// reached the pet level, showing MAX at the grade's max level and the limit label below it.
	/// Otherwise it shows the +Lv.1 button priced for the current level.
	/// </summary>
	public void SetPassive(Passive passive, string name, bool enable, int requireGrade, Pet pet, bool isMaxLevel, bool enable10LevelUpButton)
	{
		m_enable10LevelUpButton = enable10LevelUpButton;
		m_enable = enable;
		m_requireGrade = requireGrade;
		m_isMaxLevel = isMaxLevel;

		m_pet = pet;
		m_passive = passive;

		var level = passive.level;

		CommonLogic.EnableSprite(m_imagePassiveIcon, Resources.Load<Sprite>(string.Format("Icon/{0}", passive.data.icon)));
		m_textName.text = name;
		// The tip shows the passive level over the pet level, since the pet level caps the
		// passive.
		m_textTip.text = string.Format("Lv.{0}/<size=15>{1}</size>", level, pet.level);
		m_textDescription.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passive.data.desc),
			CommonLogic.GetCurrentPassiveOptionValue(passive.data, level),
			CommonLogic.GetCurrentPassiveConditionValue(passive.data, level),
			CommonLogic.GetCurrentPassiveTimeValue(passive.data, level));

		if (enable)
		{
			if (level >= pet.level)
			{
				if (level >= pet.data.gradeData[pet.grade].max_level)
				{
					m_textMAX.gameObject.SetActive(true);
					m_textLimit.gameObject.SetActive(false);
				}
				else
				{
					m_textMAX.gameObject.SetActive(false);
					m_textLimit.gameObject.SetActive(true);
				}

				m_costButton.gameObject.SetActive(false);
				m_costButton_10.Display(false);
				m_costButton_Max.Display(false);
			}
			else
			{
				m_textMAX.gameObject.SetActive(false);
				m_textLimit.gameObject.SetActive(false);

				// Crystal costs grow linearly per level. Other cost types grow geometrically, with
				// levelup_cost_add read as a percent.
				var costType = (CostType)m_passive.data.levelup_cost_type;
				switch (costType)
				{
					case CostType.kCrystal:
						{
							// Example: levelup_cost 100 and levelup_cost_add 10 at level 3 gives
							// 100 + 10*3 = 130.
							double cost = m_passive.data.levelup_cost + m_passive.data.levelup_cost_add * m_passive.level;
							m_costButton.SetCost(costType, cost);
						}
						break;

					default:
						{
							// Example: levelup_cost 100 and levelup_cost_add 110 at level 2 gives
							// 100 * 1.1^2 = 121.
							var cost = m_passive.data.levelup_cost * System.Math.Pow(m_passive.data.levelup_cost_add * 0.01, m_passive.level);
							m_costButton.SetCost(costType, cost);
						}
						break;
				}

				m_costButton.SetButton(levelUpButtonClicked);
				m_costButton.SetName("+Lv.1");
				m_costButton.gameObject.SetActive(true);

				if (enable10LevelUpButton)
					display10LevelUpButton();
				else
				{
					m_costButton_10.gameObject.SetActive(false);
					m_costButton_Max.gameObject.SetActive(false);
				}
			}

			m_buttonDisabled.gameObject.SetActive(false);
		}
		else
		{
			CommonLogic.EnableSprite(m_imageRequireGrade, m_spriteListGrade[requireGrade - 1], true);
			m_buttonDisabled.gameObject.SetActive(true);
			m_textMAX.gameObject.SetActive(false);
			m_textLimit.gameObject.SetActive(false);
			m_costButton.gameObject.SetActive(false);
			m_costButton_10.gameObject.SetActive(false);
			m_costButton_Max.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Recomputes the single-step price from the current level at click time rather than reusing
	/// the shown value. The level-up, save and callback run only after the cost has been deducted.
	/// </summary>
	private void levelUpButtonClicked()
	{
		var type = (CostType)m_passive.data.levelup_cost_type;
		double cost = type == CostType.kCrystal ? m_passive.data.levelup_cost + m_passive.data.levelup_cost_add * m_passive.level : m_passive.data.levelup_cost * System.Math.Pow(m_passive.data.levelup_cost_add * 0.01, m_passive.level);

		if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(type, cost))
		{
			TMonoSingleton<UserManager>.Instance.AddCost(type, -cost);
			DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(type), AnalyticsAction.LevelUp_Passive_Pet, m_passive == null ? string.Empty : m_passive.id.ToString(), cost);

			TMonoSingleton<UserManager>.Instance.ChangeCost(new ConsumeCostData()
				{
					type = type,
					cost = -cost,
					description = "패시브 레벨업",
					option = m_passive.id.ToString()
				});

			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(m_passive, 1);

			if (m_pet != null)
				m_pet.SavePetData();

			TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

			var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
			effect.transform.SetParent(m_imagePassiveIcon.transform);
			effect.transform.localPosition = Vector3.zero;
			effect.Play();

			// This check runs after LevelUpPassive, so it counts the step that reached max level.
			if (m_passive.IsMaxLevel())
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelPetPassive, 1);

			TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpPetPassive, 1);

			if (m_levelUpPassiveEvent != null)
				m_levelUpPassiveEvent(m_passive.id);
		}
		else
		{
			if (type == CostType.kCrystal)
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
			else
				TooltipTextComponent.PlayCostNotEnoughMessage(type);
		}
	}

	/// <summary>
	/// Prices the +10 and +Max buttons by summing each step's single-level price, at (level - 1),
	/// from the next level up to the target. Both targets are capped by the pet level. Example:
	/// passive level 5 with pet level 12 gives levelup10 = levelupMax = 12 and 7 steps. The +7
	/// button shows if affordable, but Max needs more than 10 steps, so it stays hidden.
	/// </summary>
	private void display10LevelUpButton()
	{
		if (m_passive.IsMaxLevel())
		{
			m_costButton_10.Display(false);
			m_costButton_Max.Display(false);
			return;
		}

		// Restarting the timer gives the freshly shown buttons a full five seconds.
		StopCoroutine("levelUpButtonDisableTimer");
		StartCoroutine("levelUpButtonDisableTimer");

		var type = (CostType)m_passive.data.levelup_cost_type;

		double cost = 0f;
		double cost_max = 0f;
		var levelup10 = Mathf.Min(m_passive.level + 10, m_pet.level);
		var levelupMax = Mathf.Min(m_passive.level + 100, m_pet.level);

		if (type == CostType.kCrystal)
		{
			for (var level = m_passive.level + 1; level <= levelupMax; ++level)
			{
				// One loop computes both totals: the ten-step total stops adding at levelup10,
				// while the Max total runs on to levelupMax.
				if (level <= levelup10)
					cost += m_passive.data.levelup_cost + (m_passive.data.levelup_cost_add * (level - 1));

				cost_max += m_passive.data.levelup_cost + (m_passive.data.levelup_cost_add * (level - 1));
			}
		}
		else
		{
			for (var level = m_passive.level + 1; level <= levelupMax; ++level)
			{
				if (level <= levelup10)
					cost += m_passive.data.levelup_cost * System.Math.Pow(m_passive.data.levelup_cost_add * 0.01, (level - 1));

				cost_max += m_passive.data.levelup_cost * System.Math.Pow(m_passive.data.levelup_cost_add * 0.01, (level - 1));
			}
		}

		// A single step is already covered by the +Lv.1 button, so this button needs at least two
		// steps and a balance that covers the whole sum.
		if (levelup10 - m_passive.level > 1 &&
			TMonoSingleton<UserManager>.Instance.IsEnoughCost(type, cost))
		{
			m_costButton_10.SetName(string.Format("+Lv.{0}", levelup10 - m_passive.level));
			m_costButton_10.SetCost(type, cost);
			m_costButton_10.SetButton(levelUpButtonClicked_10);
			m_costButton_10.Display(true, true);
		}
		else
			m_costButton_10.Display(false);

		if (levelupMax - m_passive.level > 10 &&
			TMonoSingleton<UserManager>.Instance.IsEnoughCost(type, cost_max))
		{
			m_costButton_Max.SetName(string.Format("+Lv.{0}", levelupMax - m_passive.level));
			m_costButton_Max.SetCost(type, cost_max);
			m_costButton_Max.SetButton(levelUpButtonClicked_Max);
			m_costButton_Max.Display(true, true);
		}
		else
			m_costButton_Max.Display(false);
	}

	/// <summary>
	/// Recomputes the ten-step sum with the same formula display10LevelUpButton uses. It buys
	/// levelupMax - level levels at once and counts that many level-up missions.
	/// </summary>
	private void levelUpButtonClicked_10()
	{
		var type = (CostType)m_passive.data.levelup_cost_type;
		double cost = 0f;
		var levelupMax = Mathf.Min(m_passive.level + 10, m_pet.level);

		if (type == CostType.kCrystal)
		{
			for (var level = m_passive.level + 1; level <= levelupMax; ++level)
				cost += m_passive.data.levelup_cost + m_passive.data.levelup_cost_add * (level - 1);
		}
		else
		{
			for (var level = m_passive.level + 1; level <= levelupMax; ++level)
				cost += m_passive.data.levelup_cost * System.Math.Pow(m_passive.data.levelup_cost_add * 0.01, (level - 1));
		}

		if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(type, cost))
		{
			var repeat = levelupMax - m_passive.level;
			TMonoSingleton<UserManager>.Instance.AddCost(type, -cost);
			DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(type), AnalyticsAction.LevelUp_Passive_Pet, m_passive == null ? string.Empty : m_passive.id.ToString(), cost);

			TMonoSingleton<UserManager>.Instance.ChangeCost(new ConsumeCostData()
				{
					type = type,
					cost = -cost,
					description = string.Format("패시브 레벨업 ({0})", repeat),
					option = m_passive.id.ToString()
				});

			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(m_passive, repeat);

			if (m_pet != null)
				m_pet.SavePetData();

			TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

			var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
			effect.transform.SetParent(m_imagePassiveIcon.transform);
			effect.transform.localPosition = Vector3.zero;
			effect.Play();

			if (m_passive.IsMaxLevel())
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelPetPassive, 1);

			TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpPetPassive, repeat);

			if (m_levelUpPassiveEvent != null)
				m_levelUpPassiveEvent(m_passive.id);
		}
		else
		{
			if (type == CostType.kCrystal)
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
			else
				TooltipTextComponent.PlayCostNotEnoughMessage(type);
		}
	}

	/// <summary>
	/// Same as the ten-step purchase, but it buys up to 100 levels, still capped by the pet level.
	/// </summary>
	private void levelUpButtonClicked_Max()
	{
		var type = (CostType)m_passive.data.levelup_cost_type;
		double cost = 0f;
		var levelupMax = Mathf.Min(m_passive.level + 100, m_pet.level);

		if (type == CostType.kCrystal)
		{
			for (var level = m_passive.level + 1; level <= levelupMax; ++level)
				cost += m_passive.data.levelup_cost + m_passive.data.levelup_cost_add * (level - 1);
		}
		else
		{
			for (var level = m_passive.level + 1; level <= levelupMax; ++level)
				cost += m_passive.data.levelup_cost * System.Math.Pow(m_passive.data.levelup_cost_add * 0.01, (level - 1));
		}

		if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(type, cost))
		{
			var repeat = levelupMax - m_passive.level;
			TMonoSingleton<UserManager>.Instance.AddCost(type, -cost);
			DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(type), AnalyticsAction.LevelUp_Passive_Pet, m_passive == null ? string.Empty : m_passive.id.ToString(), cost);

			TMonoSingleton<UserManager>.Instance.ChangeCost(new ConsumeCostData()
				{
					type = type,
					cost = -cost,
					description = string.Format("패시브 레벨업 ({0})", repeat),
					option = m_passive.id.ToString()
				});

			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(m_passive, repeat);

			if (m_pet != null)
				m_pet.SavePetData();

			TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

			var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
			effect.transform.SetParent(m_imagePassiveIcon.transform);
			effect.transform.localPosition = Vector3.zero;
			effect.Play();

			if (m_passive.IsMaxLevel())
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelPetPassive, 1);

			TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpPetPassive, repeat);

			if (m_levelUpPassiveEvent != null)
				m_levelUpPassiveEvent(m_passive.id);
		}
		else
		{
			if (type == CostType.kCrystal)
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
			else
				TooltipTextComponent.PlayCostNotEnoughMessage(type);
		}
	}

    /// <summary>
    /// Started and stopped by its string name, which is what lets the StopCoroutine calls with that
    /// name find it. After five seconds it hides both bulk buttons.
    /// </summary>
    private IEnumerator levelUpButtonDisableTimer()
    {
        yield return new  WaitForSeconds(5f);
        m_costButton_10.gameObject.SetActive(false);
        m_costButton_Max.gameObject.SetActive(false);

    }        
}
