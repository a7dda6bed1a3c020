/*
 * Draws one pet icon cell (portrait, grade badge, grade border, symbol, level text, selection and
 * death marks) and reports taps to a callback set by its owner. SetPet fills the cell from a Pet
 * or blanks it for null. SetPetInfo fills it from static pet data looked up by id. Update keeps
 * the death mark matched to the stored pet on every frame.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIPetSimpleListCell : MonoBehaviour
{
	[SerializeField]
	private Image m_imagePortrait;

	[SerializeField]
	private Image m_imageGrade;

	[SerializeField]
	private List<Sprite> m_spriteListGrade;

	[SerializeField]
	private Image m_imageBorder;

	[SerializeField]
	private List<Sprite> m_spriteListBorder;

	[SerializeField]
	private GameObject m_objectDieMark;

	[SerializeField]
	private Image m_imageSelected;

	[SerializeField]
	private Text m_textLevel;

	[SerializeField]
	private Image m_imageSymbol;

	[SerializeField]
	private List<Sprite> m_spriteListSymbol;

	[SerializeField]
	private Image m_imageSymbolBackground;

	[SerializeField]
	private Image m_imageLevelBackground;

	private Pet m_pet;

	/// <summary>
	/// Set by SetClickEvent and invoked with the stored pet on tap; an empty cell passes null.
	/// </summary>
	private Action<Pet> m_clicked;

	public void SetUIMaterial(Material material)
	{
		// The symbol and level background images keep their own material.
		m_imagePortrait.material = material;
		m_imageSymbol.material = material;
		m_imageBorder.material = material;
		m_imageGrade.material = material;
	}

	public void SetPetInfo(int dataId, int level, int grade, float borderSize = 100f, float gradeSize = 0.7f)
	{
		// Grade and symbol are 1-based, so grade 1 uses the first sprite of each grade list.
		PetData petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[dataId];
		CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", petData.portrait)), false, 1f, 1f);
		CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[grade - 1], true, gradeSize, 1f);
		// Grades 6 and above get a border 1% larger, e.g. 100 becomes 101.
		borderSize = ((grade < 6) ? borderSize : (borderSize * 1.01f));
		CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[grade - 1], borderSize, borderSize);
		// SetPetInfo does not change the stored pet, so Update still drives this mark from
		// whatever SetPet last stored.
		m_objectDieMark.gameObject.SetActive(false);
		// A level of 0 hides the level text.
		if (level == 0)
		{
			m_textLevel.enabled = false;
			if (null != m_imageLevelBackground)
			{
				m_imageLevelBackground.enabled = false;
			}
		}
		else
		{
			m_textLevel.text = string.Format("Lv.{0}", level);
			m_textLevel.enabled = true;
			if (null != m_imageLevelBackground)
			{
				m_imageLevelBackground.enabled = true;
			}
		}
		CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[petData.symbol - 1], false, 1f, 1f);
		if (null != m_imageSymbolBackground)
		{
			m_imageSymbolBackground.enabled = true;
		}
		if (null != m_imageLevelBackground)
		{
			m_imageLevelBackground.enabled = true;
		}
		// The selection highlight is always cleared here.
		m_imageSelected.enabled = false;
	}

	public void SetPet(Pet pet, bool selected = false, float borderSize = 100f, bool enableDieMark = true)
	{
		m_pet = pet;
		if (pet == null)
		{
			// A null pet blanks every visual, giving an empty-slot look.
			CommonLogic.DisableSprite(m_imagePortrait);
			CommonLogic.DisableSprite(m_imageGrade);
			CommonLogic.DisableSprite(m_imageBorder);
			m_objectDieMark.gameObject.SetActive(false);
			m_textLevel.text = string.Empty;
			CommonLogic.DisableSprite(m_imageSymbol);
			if (null != m_imageSymbolBackground)
			{
				m_imageSymbolBackground.enabled = false;
			}
			if (null != m_imageLevelBackground)
			{
				m_imageLevelBackground.enabled = false;
			}
		}
		else
		{
			CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", pet.data.portrait)), false, 1f, 1f);
			CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[pet.grade - 1], true, 0.7f, 1f);
			borderSize = ((pet.grade < 6) ? borderSize : (borderSize * 1.01f));
			CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[pet.grade - 1], borderSize, borderSize);
			// enableDieMark only sets the starting state; while a pet is stored, Update then sets
			// the mark from CanRevive alone.
			m_objectDieMark.gameObject.SetActive(enableDieMark && !pet.CanRevive());
			m_textLevel.text = string.Format("Lv.{0}", pet.level);
			CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[pet.data.symbol - 1], false, 1f, 1f);
			if (null != m_imageSymbolBackground)
			{
				m_imageSymbolBackground.enabled = true;
			}
			if (null != m_imageLevelBackground)
			{
				m_imageLevelBackground.enabled = true;
			}
		}
		m_imageSelected.enabled = selected;
	}

	public void SetForceDied()
	{
		// While a pet is stored, Update resets this mark on the next frame to match CanRevive.
		m_objectDieMark.gameObject.SetActive(true);
	}

	public void SetClickEvent(Action<Pet> clicked)
	{
		m_clicked = clicked;
	}

	private void Update()
	{
		if (m_pet != null)
		{
			// SetActive runs only when the state differs, so it is not called every frame.
			bool flag = !m_pet.CanRevive();
			if (flag != m_objectDieMark.activeSelf)
			{
				m_objectDieMark.SetActive(flag);
			}
		}
	}

	public void OnClickPetCell()
	{
		if (m_clicked != null)
		{
			m_clicked(m_pet);
		}
	}
}
