/*
 * Displays one store entry, either a pet product or a summon, and forwards clicks to callbacks.
 * SetSelectedEvent stores the callbacks. SetProduct or SetSummon then fills the shared icon,
 * grade, symbol, name and description widgets from the LogicDataManager tables and shows either
 * the cost button or the free button. isProduct, set by whichever of the two ran last, decides
 * which id Select and OnClickCellButton report. While the free button is shown, Update counts down
 * to the summon's free time every frame.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIPetStoreCell : MonoBehaviour
{
	/// <summary>
	/// Set only by SetProduct; SetSummon leaves it unchanged.
	/// </summary>
	private int m_productId;
	private int m_summonId;
	/// <summary>
	/// Kept from SetSummon so Update can read its enableGachaTime for the free-button countdown.
	/// </summary>
	private DSClientData.StoreSummonInfo m_summonInfo;

	[SerializeField] private Image m_imageBackground;
	
	[SerializeField] private Image m_petIcon;
	[SerializeField] private CostButton m_button;
	[SerializeField] private Button m_freeButton;

	[SerializeField] private Text m_textName;
	[SerializeField] private Text m_textDescription;
	[SerializeField] private List<Sprite> m_spriteListGrade;
	[SerializeField] private Image m_imageGrade;

	[SerializeField] private List<Sprite> m_spriteListBorder;
	[SerializeField] private Image m_imageBorder;

	[SerializeField] private Image m_imageSymbolBackground;
	[SerializeField] private Image m_imageSymbol;
	[SerializeField] private List<Sprite> m_spriteListSymbol;
	
	[SerializeField] private GameObject m_objectCooltime;
	[SerializeField] private Text m_textCooltime;
	
	/// <summary>
	/// Receives the product or summon id when the cost or free button is used.
	/// </summary>
	private Action<int> m_selected;
	/// <summary>
	/// Receives the id plus isProduct when the cell itself is clicked.
	/// </summary>
	private Action<int, bool> m_cellSelected;

	/// <summary>
	/// True after SetProduct and false after SetSummon; it picks which id the click handlers pass
	/// on.
	/// </summary>
	private bool isProduct;

	private bool m_shouldUpdatingFreeTimer = false;

	public void SetSelectedEvent(Action<int> selected, Action<int, bool> cellSelected)
	{
		m_selected = selected;
		m_cellSelected = cellSelected;
	}

	/// <summary>
	/// The product id must exist in StoreProductDataDict, or the lookup throws. Only pet-type
	/// products get their visuals and cost filled in. For any other type, the icon, grade, symbol,
	/// name, description and cost button keep what was set before, though the button swap at the
	/// end still happens.
	/// </summary>
	public void SetProduct(int productId, Sprite defaultCellBackground)
	{
		m_productId = productId;
		m_shouldUpdatingFreeTimer = false;
		isProduct = true;

		m_imageBackground.sprite = defaultCellBackground;

		var storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[productId];

		var costType = (CostType)storeProductData.type;
		if (costType == CostType.kPet)
		{
			var petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[storeProductData.type_id];
			
			setIcon(petData.portrait);
			setGrade(petData.base_grade);
			setSymbolMark(petData.symbol);
			setName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(petData.name));
						
			m_button.SetButton(Select);
			// The shown cost is what CalculatePurchasePetCost returns for the pet's symbol and the
			// table cost_value, not the raw table value.
			m_button.SetCost((CostType)storeProductData.cost_type, TMonoSingleton<UserManager>.Instance.userPlayer.CalculatePurchasePetCost((SymbolType)petData.symbol, storeProductData.cost_value));

			if (petData.pet_type == 1)
			{
				// With pet_level fixed at 1 the exponent is 0, so each Math.Pow factor is 1 and
				// the shown values equal the base-grade attack and hp. For example, attack 50 with
				// attack_add 110 still shows 50.
				var gradeData = petData.gradeData[petData.base_grade];
				int pet_level = 1; 
				var attackPower = gradeData.attack * Math.Pow(gradeData.attack_add * 0.01, pet_level - 1);
				var hp = gradeData.hp * Math.Pow(gradeData.hp_add * 0.01, pet_level - 1);

				setDescription($"<color=#A52D32FF>{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower")} {CommonLogic.ConvertScalingNumber(attackPower)}</color>   <color=#0380CBFF>{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health")} {CommonLogic.ConvertScalingNumber(hp)}</color>");
			}
			else
			{
				setDescription($"<color=#635F5EFF>{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(petData.desc)}</color>");
			}
		}

		// Products always use the paid button; hiding the free button also keeps Update's
		// countdown from running.
		m_freeButton.gameObject.SetActive(false);
		m_button.gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs only while the free button is active, which only SetSummon arranges. It subtracts the
	/// client's UTC time from enableGachaTime and formats the result as hours, minutes and seconds.
	/// The button stays non-interactable until that difference reaches zero.
	/// </summary>
	private void Update()
	{
		if (m_freeButton.gameObject.activeSelf)
		{
			var coolTime = m_summonInfo.enableGachaTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

			// After the free time has passed, this turns the object on each frame and the block
			// below turns it off again in the same call, so it ends every frame hidden.
			if (!m_objectCooltime.activeSelf)
			{
				m_objectCooltime.SetActive(true);
			}

			m_freeButton.interactable = coolTime.TotalSeconds <= 0;
			m_textCooltime.text = $"{coolTime.Hours:00}:{coolTime.Minutes:00}:{coolTime.Seconds:00}";

			if (coolTime.TotalSeconds <= 0)
			{
				if (m_objectCooltime.activeSelf)
				{
					m_objectCooltime.SetActive(false);
				}

				m_shouldUpdatingFreeTimer = false;
			}
		}
	}

	/// <summary>
	/// The summon id must exist in StoreSummonDataDict and its product in RandomTableDataDict, or
	/// the lookups throw.
	/// </summary>
	public void SetSummon(int summonId, DSClientData.StoreSummonInfo summonInfo, Sprite defaultCellBackground)
	{
		m_shouldUpdatingFreeTimer = false;
		isProduct = false;

		m_imageBackground.sprite = defaultCellBackground;

		m_summonId = summonId;
		m_summonInfo = summonInfo;
		// Passing 0 hides the grade, border and symbol images, since summons have none.
		setGrade(0);
		setSymbolMark(0);

		var data = TMonoSingleton<LogicDataManager>.Instance.StoreSummonDataStorage.StoreSummonDataDict[summonId];
		var tableData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[data.product];

		setIcon(data.icon);
		setName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.name));
		setDescription($"<color=#635F5EFF>{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.desc)}</color>");

		if (data.bonus_product != 0)
		{
			RandomTableData bonusTableData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[data.bonus_product];
		}

		// Free summons show only the free button, and the countdown in Update then decides when it
		// can be pressed. Otherwise the table cost_value is shown as is, without the adjustment
		// that pet products get.
		if (data.free_able == 1)
		{
			m_shouldUpdatingFreeTimer = summonInfo.enableGachaTime > TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			m_button.gameObject.SetActive(false);
			m_freeButton.gameObject.SetActive(true);
		}
		else
		{
			m_button.SetButton(Select);
			m_button.SetCost((CostType)data.cost_type, data.cost_value);

			m_button.gameObject.SetActive(true);
			m_freeButton.gameObject.SetActive(false);
		}
	}

	private void setIcon(string iconName)
	{
		m_petIcon.sprite = Resources.Load<Sprite>($"Icon/{iconName}");
	}

	private void setName(string name)
	{
		m_textName.text = name;
	}
	
	private void setDescription(string description)
	{
		m_textDescription.text = description;
	}

	/// <summary>
	/// Grade g uses index g - 1 in both sprite lists, so both lists need at least g entries. Grades
	/// 1 to 5 get a 104-unit border and grades from 6 up get 110.
	/// </summary>
	private void setGrade(int grade)
	{
		// 1성이상부터는 등급표시
		if (grade > 0)
		{
			CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[grade - 1], true, 0.7f, 1f);

			float slotSize = grade < 6 ? 104 : 110;

			CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[grade - 1], slotSize, slotSize);
		}
		else
		{
			CommonLogic.DisableSprite(m_imageGrade);
			CommonLogic.DisableSprite(m_imageBorder);
		}
	}
	
	/// <summary>
	/// Symbol n uses index n - 1 of m_spriteListSymbol; 0 hides the mark and its background.
	/// </summary>
	private void setSymbolMark(int symbol)
	{
		if (symbol == 0)
		{
			m_imageSymbolBackground.enabled = false;
			m_imageSymbol.enabled = false;
		}
		else
		{
			m_imageSymbol.sprite = m_spriteListSymbol[symbol - 1];

			m_imageSymbolBackground.enabled = true;
			m_imageSymbol.enabled = true;
		}
	}

	/// <summary>
	/// Plays the button sound, then reports the id through the same path as the cost button.
	/// </summary>
	public void OnClickFreeButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		Select();
	}

	/// <summary>
	/// Does nothing until SetSelectedEvent has supplied a callback.
	/// </summary>
	public void Select()
	{
		if (m_selected != null)
		{
			if (isProduct)
				m_selected(m_productId);
			else
				m_selected(m_summonId);
		}
	}

	/// <summary>
	/// Passes isProduct along so the receiver can tell product ids from summon ids.
	/// </summary>
	public void OnClickCellButton()
	{
		if (m_cellSelected != null)
			m_cellSelected(isProduct ? m_productId : m_summonId, isProduct);
	}
}
