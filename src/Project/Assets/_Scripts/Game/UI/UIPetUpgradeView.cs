/*
 * Shows a pet's current grade beside its next grade, gathers the material pets the upgrade needs,
 * and performs the upgrade. SetPet must come first, because SetMaterials, the upgrade handler and
 * the material button all read m_pet's gradeData at its current grade. A successful upgrade
 * consumes the cost and the materials, then grades up and saves the pet. A 2.5-second effect plays
 * after that, and then Display(false) closes the view and refreshes the detail view with the
 * upgraded pet.
 */
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIPetUpgradeView : MonoBehaviour
{
	[SerializeField] private Image m_imagePortrait;

	[SerializeField] private Image m_imageGrade;

	[SerializeField] private Image m_imageSymbol;

	[SerializeField] private Image m_imageBorder;

	[SerializeField] private Image m_imageUpgradePortrait;

	[SerializeField] private Image m_imageUpgradeGrade;

	[SerializeField] private Image m_imageUpgradeSymbol;

	[SerializeField] private Image m_imageUpgradeBorder;

	[SerializeField] private List<Sprite> m_spriteListBorder;

	[SerializeField] private List<Sprite> m_spriteListSymbol;

	[SerializeField] private List<Sprite> m_spriteListGrade;

	[SerializeField] private List<UIPetSimpleListCell> m_materialPetList;

	[SerializeField] private Text m_textDescription;

	[SerializeField] private CostButton m_costButton;

	[SerializeField] private Animator m_effectAnimator;

	[SerializeField] private UIPetDetailView m_detailView;
	[SerializeField] private UIPetSelectMaterial m_selectMaterialView;

	private Pet m_pet;

	private List<Pet> m_materials;

	/// <summary>
	/// temp records whether the view was visible before the change, so the detail view is refreshed
	/// only when an open view is actually closed.
	/// </summary>
	public void Display(bool display)
	{
		var temp = gameObject.activeSelf;
		gameObject.SetActive(display);

		// Closing puts the game cost bar back to gold, golden key and crystal, replacing the
		// upgrade cost type that SetPet placed in the middle slot.
		if (!display)
		{
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);

			if (m_pet != null)
			{
				if (temp)
					m_detailView.SetPet(m_pet, true);
			}
		}
		else
		{
			// Reopening undoes playEffect: the cost button returns and the effect object is
			// hidden.
			m_costButton.gameObject.SetActive(true);
			m_effectAnimator.gameObject.SetActive(false);
		}
	}

	public void SetPet(Pet pet)
	{
		m_pet = pet;

		var portrait = Resources.Load<Sprite>($"Icon/{pet.data.portrait}");

		CommonLogic.EnableSprite(m_imagePortrait, portrait);
		CommonLogic.EnableSprite(m_imageUpgradePortrait, portrait);

		// Current grade g uses sprite index g - 1 and the preview uses index g, the next grade's
		// sprite. For example, a grade 3 pet shows indices 2 and 3, so each list needs an entry
		// for grade g + 1.
		CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[pet.grade - 1], true, 1f, 1f);
		CommonLogic.EnableSprite(m_imageUpgradeGrade, m_spriteListGrade[pet.grade], true, 1f, 1f);

		CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[pet.data.symbol - 1]);
		CommonLogic.EnableSprite(m_imageUpgradeSymbol, m_spriteListSymbol[pet.data.symbol - 1]);

		// Both borders are sized by the current grade: 133 below grade 6 and 144 from grade 6.
		float slotSize = pet.grade < 6 ? 133 : 144;

		CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[pet.grade - 1], slotSize, slotSize);
		CommonLogic.EnableSprite(m_imageUpgradeBorder, m_spriteListBorder[pet.grade], slotSize, slotSize);

		m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_gradeuppet");
		// gradeData at the current grade holds the cost of reaching the next grade, adjusted by
		// CalculateGradeUpPetCost for the pet's symbol.
		m_costButton.SetCost((CostType)pet.data.gradeData[pet.grade].gradeup_cost_type, TMonoSingleton<UserManager>.Instance.userPlayer.CalculateGradeUpPetCost((SymbolType)pet.data.symbol, pet.data.gradeData[pet.grade].gradeup_cost));
		m_costButton.SetButton(upgradeButtonSelected);

		(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, (CostType)pet.data.gradeData[pet.grade].gradeup_cost_type, CostType.kCrystal);
	}

	/// <summary>
	/// Slots up to the required count are shown, filled with the given pets in order and left empty
	/// past the end of the list; any further slots are hidden. For example, with 2 needed, 1
	/// material and 4 slots: slot 0 holds the pet, slot 1 is empty, slots 2 and 3 are hidden, and
	/// the button condition is false.
	/// </summary>
	public void SetMaterials(List<Pet> materials)
	{
		m_materials = materials;

		int needMaterialCount = m_pet.data.gradeData[m_pet.grade].gradeup_pet_cost;

		for (var i = 0; i < m_materialPetList.Count; i++)
		{
			if (i < needMaterialCount)
			{
				if (i < materials.Count)
					m_materialPetList[i].SetPet(materials[i], i == 0, 110f);
				else
					m_materialPetList[i].SetPet(null, i == 0);

				m_materialPetList[i].gameObject.SetActive(true);
			}
			else
				m_materialPetList[i].gameObject.SetActive(false);
		}

		if (m_pet != null)
			m_costButton.SetAdjustEnableCondition(materials.Count >= needMaterialCount);
		else
			m_costButton.SetAdjustEnableCondition(false);
	}

	/// <summary>
	/// Checks materials first and then currency. Either failure only shows a message and changes
	/// nothing.
	/// </summary>
	private void upgradeButtonSelected()
	{
		var gradeData = m_pet.data.gradeData[m_pet.grade];
		var costType = (CostType)gradeData.gradeup_cost_type;
		double costValue = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateGradeUpPetCost((SymbolType)m_pet.data.symbol, gradeData.gradeup_cost);
		int needMaterialCount = gradeData.gradeup_pet_cost;
    	
		if (m_materials.Count >= needMaterialCount)
		{
			if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, costValue))
			{
				TMonoSingleton<UserManager>.Instance.AddCost(costType, -costValue);

				// Every chosen material pet is removed, even if more than needMaterialCount were
				// passed.
				for (var i = 0; i < m_materials.Count; i++)
					TMonoSingleton<UserManager>.Instance.userPet.RemovePet(m_materials[i]);

				// Logged before GradeUp so the option text holds the old and new grade, for
				// example the id followed by [3 -> 4].
				TMonoSingleton<UserManager>.Instance.ChangeCost(new ConsumeCostData
				{
					type = costType,
					cost = -costValue,
					description = "펫 진화",
					option = string.Format("{0}[{1} -> {2}]", m_pet.id, m_pet.grade, m_pet.grade + 1)
				});

				m_pet.GradeUp();
				// Saving after GradeUp stores the new grade.
				m_pet.SavePetData();

				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kGradeUpPet, 1);

				playEffect();
			}
			else
			{
				if (costType == CostType.kCrystal)
				{
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
				}
				else
				{
					TooltipTextComponent.PlayCostNotEnoughMessage(costType);
				}
			}
		}
		else
		{
			TooltipTextComponent.DrawTooltipText(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_petupgraderequirematerials"));
		}
	}

	private void playEffect()
	{
		// Hiding the cost button keeps it from being pressed again during the effect;
		// Display(true) brings it back.
		m_costButton.gameObject.SetActive(false);
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.spinFeverGage), null, 1f, -1f, false, 0f);
		StartCoroutine(playEffectRoutine());
	}

	private IEnumerator playEffectRoutine()
	{
		m_effectAnimator.gameObject.SetActive(true);
		m_effectAnimator.Play("Upgrade_effect", 0, 0);

		// Counting down with unscaled delta time keeps the 2.5 seconds independent of
		// Time.timeScale.
		float delay = 2.5f;

		while (delay > 0f)
		{
			delay -= Time.unscaledDeltaTime;
			yield return null;
		}

		Display(false);
	}

	public void OnClickCloseButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
		Display(false);
	}

	public void OnClickSelectMaterialButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		int needMaterialCount = m_pet.data.gradeData[m_pet.grade].gradeup_pet_cost;
		// Passes the current materials and the required count so the selection view can start from
		// the existing choice.
		m_selectMaterialView.Initialize(m_pet, m_materials, needMaterialCount);
		m_selectMaterialView.Display(true);
	}
}
