/*
 * Shows the player's pets in a recycling vertical scroll view with two modes. In normal mode each
 * cell can stat-level, revive or incubate a pet. In sell mode the player checks pets to sell for a
 * reward currency. Initialize binds the cell callback, applies the saved sort and records which
 * pets sit in party slots. RefreshScrollView then picks the data source (the full pet list, or a
 * filtered list for sale), swaps the matching cell callback and toggles the empty view.
 * Normal-mode cells read UserManager's pet list by index, so that list's order is the display
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIPetLevel : MonoBehaviour
{
	#region Fields
	[SerializeField]
	LoopVerticalScrollRect	m_scrollRect;
	[SerializeField]
	GameObject	m_objectEmptyView;
	[SerializeField]
	Text		m_textPetInventory;
	[SerializeField]
	UIPetDetailView m_petDetailView;
	[SerializeField]
	UIPetUpgradeView m_petUpgradeView;
	[SerializeField]
	Sprite m_spriteFirstCellBackground;
	[SerializeField]
	Sprite m_spriteSecondCellBackground;
	
	/// <summary>
	/// 파티에 셋팅된 펫들. 레벨업 버튼 활성화를 위해 가지고 있는다.
	/// </summary>
	List<Pet> m_equippedPets;

	[SerializeField]
	RectTransform m_scrollRectTransform;
	[SerializeField]
	GameObject m_objectChangeSellModeButton;
	[SerializeField]
	Text m_textSelect;
	[SerializeField]
	Text m_textSoulStone;
	[SerializeField]
	GameObject m_objectSellModeUIs;
	/// <summary>
	/// Pets that can be sold: rebuilt on every sell-mode refresh, holding only kPet entries that
	/// are in no party slot. updateCellForSellMode indexes into this list.
	/// </summary>
	List<Pet> m_petsForSellMode;
	/// <summary>
	/// Pets checked for sale. cellChecked toggles entries, and every displaySellMode call clears
	/// it, including the call made after a completed sale.
	/// </summary>
	List<Pet> m_sellPetList = new List<Pet>();
	bool m_isSellMode = false;

	[SerializeField]
	GameObject m_objectSortMenu;
	[SerializeField]
	GameObject m_objectSortMenuDisableBackground;

	/// <summary>
	/// Indexed by the integer value of PetSortType. sortPetList uses the same index for
	/// m_textListSortMenu, so that list needs at least as many entries.
	/// </summary>
	[SerializeField]
	List<Image> m_imageListSortMenu;
	[SerializeField]
	List<Text> m_textListSortMenu;
	[SerializeField]
	Sprite m_spriteEnableMenu;
	[SerializeField]
	Sprite m_spriteDisableMenu;
	[SerializeField]
	Color m_colorEnableMenu;
	[SerializeField]
	Color m_colorDisableMenu;

	[SerializeField]
	Text m_textCurrentType;

	/// <summary>
	/// Sort direction: flips when the same sort button is pressed again and resets to descending
	/// when a different type is chosen.
	/// </summary>
	bool m_sortTypeDesc = true;
	/// <summary>
	/// Last applied sort type; OnClickPetSortButtons compares the clicked button's integer against
	/// it to decide whether to flip direction.
	/// </summary>
	PetSortType m_currentSortType;
	#endregion // Fields

	#region Methods
	/// <summary>
	/// Returns true when the back press was consumed by leaving sell mode, and false otherwise so
	/// the caller can handle it. displaySellMode skips its own refresh, so only RefillCells runs,
	/// once.
	/// </summary>
	public bool OnBackPressed()
	{
		if ( m_isSellMode )
		{
			displaySellMode( false, false);
			RefreshScrollView(true);
			return true;
		}
		return false;
	}

	public void Initialize()
	{
		m_scrollRect.SetUpdateCellEvent(updateCell);
		
		m_scrollRect.prefabName = "PetLevel Cell";
		m_scrollRect.totalCount = UserManager.Instance.userPet.pets.Count;
		
		// The saved sort type is cast straight to PetSortType and always applied descending; only
		// the type is persisted, not the direction.
		sortPetList((PetSortType)ClientSaveData.LoadPetLevelSortType(), true);

		// 현재 착용 중인 멤버들에 대해서만 레벨업 버튼을 활성화
		m_equippedPets = new List<Pet>( UserManager.Instance.userPet.pets );
		// Gathers every non-zero creature id across all party members, since zero marks an empty
		// slot. m_equippedPets is assigned only here, so later party changes are not reflected
		// until Initialize runs again.
		List<ulong> currentPartyMemberInstanceIds = new List<ulong>(  );
		foreach ( PartyMemberData partyMemberData in UserManager.Instance.playerPartyData.PartyMembers.Values )
		{
			for ( int memberIndex = 0; memberIndex < partyMemberData.creatureIds.Count; memberIndex++ )
			{
				if ( partyMemberData.creatureIds[memberIndex] != 0 )
				{
					currentPartyMemberInstanceIds.Add( partyMemberData.creatureIds[memberIndex] );
				}
			}
		}
		// 삭제 대상
		m_equippedPets.RemoveAll( x => !currentPartyMemberInstanceIds.Contains( x.instanceId ));

		// Starts in normal mode without an internal refresh, so the single RefreshScrollView(true)
		// below does the refill.
		displaySellMode( false, false );
		RefreshScrollView(true);
		UpdateInventorySlots( );
	}

	/// <summary>
	/// Both handlers are static events, so OnDisable removes exactly what is added here. A disabled
	/// panel therefore stops receiving refresh calls.
	/// </summary>
	void OnEnable()
	{
		UserPet.NewPetAdded += newPetAdded;
		Passive.PassiveStatusChangedAboutPetStats += this.passiveStatusChangedAboutPetStats;
	}

	void OnDisable()
	{
		UserPet.NewPetAdded -= newPetAdded;
		Passive.PassiveStatusChangedAboutPetStats -= this.passiveStatusChangedAboutPetStats;
	}

	void newPetAdded(Pet pet)
	{
		// 펫을 획득하면 스크롤뷰를 리프레시한다.
		RefreshScrollView(false);
	}

	void passiveStatusChangedAboutPetStats()
	{
		// 패시브로 인해 변경된 펫 스텟을 리프레시한다
		RefreshScrollView(false);
	}

	/// <summary>
	/// isRefill true calls RefillCells(0), which rebuilds from the first item and is used after
	/// mode changes. false calls RefreshCells, which rebinds the existing cells after data changes.
	/// </summary>
	public void RefreshScrollView(bool isRefill  = false)
	{
		// Any refresh closes the sort menu.
		displaySortButton(false);
		if ( m_isSellMode )
		{
			m_petsForSellMode = new List<Pet>(UserManager.Instance.userPet.pets);

			//encounter/formation 에 해당하는 펫은 판매리스트에서 뺀다. (판매불가)
			List<ulong> currentPartyMemberInstanceIds = new List<ulong>(  );
			foreach ( PartyMemberData partyMemberData in UserManager.Instance.playerPartyData.PartyMembers.Values )
			{
				for ( int memberIndex = 0; memberIndex < partyMemberData.creatureIds.Count; memberIndex++ )
				{
					if ( partyMemberData.creatureIds[memberIndex] != 0 )
					{
						currentPartyMemberInstanceIds.Add( partyMemberData.creatureIds[memberIndex] );
					}
				}
			}
			// Example: pets A (kPet, in a party), B (kPet) and C (another type) leave only B for
			// sale.
			m_petsForSellMode.RemoveAll( x => x.petType != PetType.kPet || currentPartyMemberInstanceIds.Contains( x.instanceId ) );

			// The callback must change together with totalCount, because updateCell indexes the
			// full list and updateCellForSellMode indexes the filtered list.
			m_scrollRect.totalCount = m_petsForSellMode.Count;
			m_scrollRect.SetUpdateCellEvent(updateCellForSellMode);
		}
		else
		{
			m_scrollRect.totalCount = UserManager.Instance.userPet.pets.Count;
			m_scrollRect.SetUpdateCellEvent(updateCell);
		}
		// With zero items the scroll view is hidden and the empty view is shown instead of
		// refilling.
		if (m_scrollRect.totalCount > 0)
		{
			m_scrollRect.gameObject.SetActive(true);
			m_objectEmptyView.SetActive(false);

			if (isRefill == true)
			{
				m_scrollRect.RefillCells(0);
			}
			else
			{
				m_scrollRect.RefreshCells();
			}
		}
		else
		{
			m_scrollRect.gameObject.SetActive(false);
			m_objectEmptyView.SetActive(true);
		}
		UpdateInventorySlots( );
	}

	/// <summary>
	/// index points into UserManager's full pet list. Backgrounds alternate by parity, so indices 0
	/// and 2 get the first sprite and 1 and 3 the second. The last SetPet argument is true only for
	/// pets in m_equippedPets.
	/// </summary>
	void updateCell(GameObject cellObject, int index)
	{
		UIPetLevelCell cell = cellObject.GetComponent<UIPetLevelCell>();
		cell.SetLevelUpSelectedEvent( levelUpSelected, levelUpSelected_10, levelUpSelected_Max );
		cell.SetReviveSelectedEvent(reviveSelected);
		cell.SetIncubationSelectedEvent( incubationSelected );
		cell.SetSelectedEvent(cellSelected);
		cell.SetCheckedEvent(cellChecked);

		Pet		pet = UserManager.Instance.userPet.pets[index];
		cell.SetPet(pet, (index % 2 != 0) ? m_spriteSecondCellBackground : m_spriteFirstCellBackground, false, false, m_equippedPets.Contains( pet ) );
	}

	/// <summary>
	/// Indices at or beyond m_petsForSellMode.Count leave the cell untouched.
	/// </summary>
	void updateCellForSellMode(GameObject cellObject, int index)
	{
		if ( index < m_petsForSellMode.Count )
		{
			UIPetLevelCell cell = cellObject.GetComponent<UIPetLevelCell>();
			cell.SetLevelUpSelectedEvent( levelUpSelected, levelUpSelected_10, levelUpSelected_Max );
			cell.SetReviveSelectedEvent( reviveSelected );
			cell.SetIncubationSelectedEvent( incubationSelected );
			cell.SetSelectedEvent(cellSelectedForSellMode);
			cell.SetCheckedEvent(cellChecked);

			Pet pet = m_petsForSellMode[ index ];
			// Unlike updateCell, this passes true as the third argument, whether the pet is
			// checked in m_sellPetList as the fourth, and false as the last.
			cell.SetPet( pet, (index % 2 != 0) ? m_spriteSecondCellBackground : m_spriteFirstCellBackground, true, m_sellPetList.Contains( pet ), false);
		}
	}

	/// <summary>
	/// A held revive ticket is preferred and costs exactly one. Otherwise the currency comes from
	/// the pet's grade data, and GetReviveCost's result is parsed through its string form into a
	/// double.
	/// </summary>
	void reviveSelected( Pet pet )
	{
		if (UserManager.Instance.IsEnoughCost(CostType.kReviveTicket, 1) == true)
		{
			revive(pet, CostType.kReviveTicket, 1);
		}
		else
		{
			CostType costType = (CostType)pet.data.gradeData[ pet.grade ].revive_cost_type;
			double cost =  double.Parse( pet.GetReviveCost( ).ToString() );
			revive(pet, costType, cost);
		}
	}

	/// <summary>
	/// Only opens a confirmation popup; the cost is checked again and charged only when button
	/// index 1 is clicked.
	/// </summary>
	void revive( Pet pet, CostType type, double cost )
	{
		PopupViewDelegate new_event = new PopupViewDelegate();
		new_event.ButtonClicked += delegate (int index)
		{
			if (index == 1)
			{
				// Charging happens only when the pet is non-null and CanRevive() returns false;
				// otherwise the revive-failed alert is shown.
				if (pet != null && pet.CanRevive() == false)
				{
					if (UserManager.Instance.IsEnoughCost(type, cost) == true)
					{
						// Deducts the cost, logs analytics, records a ConsumeCostData with the
						// negated cost, then resets the pet's revive time.
						UserManager.Instance.AddCost(type, -cost);
						DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(type), AnalyticsAction.Revive_Pet, pet == null ? string.Empty : pet.id.ToString(), cost);

						ConsumeCostData loggingData;
						loggingData.type = type;
						loggingData.cost = -cost;
						loggingData.description = "펫 부활";
						loggingData.option = string.Empty;
						UserManager.Instance.ChangeCost(loggingData);

						pet.ResetReviveTime();
					}
					else if ( type == CostType.kCrystal )
					{
						// A crystal shortfall opens a dedicated popup; other currencies show a
						// tooltip.
						UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup( );
					}
					else
					{
						TooltipTextComponent.PlayCostNotEnoughMessage(type);
					}
				}
				else
				{
					UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_revivefailed"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_revivefailed"), null);
				}
			}
		};
		UIManager.Instance.PopupController.DisplaySellPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_gem_use"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_revivepet"), false, CostType.kGold, 0, true, type, cost, new_event, false);
	}

	/// <summary>
	/// Replaces the selected pet with a freshly generated one. The slot check runs first, then the
	/// pet is removed, and a new pet is drawn from the random table the old pet's data names. The
	/// result's option field is the new pet's data id. The new pet starts at level 1 with awaken 0
	/// and stat level 0.
	/// </summary>
	void incubationSelected( Pet pet )
	{
		SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip( AudioClipType.bt_activeSkill ) );

		List<Pet> petList = UserManager.Instance.userPet.pets.FindAll( x=>x.petType == PetType.kPet );
		// Only kPet entries count toward the slot limit, matching the counter in
		// UpdateInventorySlots.
		if (petList.Count >= UserManager.Instance.PetInventorySlotCount)
		{
			UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_notenoughpetslot"), null);
			return;
		}

		// 펫 차감
		UserManager.Instance.userPet.RemovePet( pet );

		//펫 생성
		RandomTableData randomTableData = LogicDataManager.Instance.RandomTableDataStorage.RandomTableDataDict[ pet.data.random_table ];
		RandomTableTargetData randomTableTargetData = randomTableData.probList.GenerateProbResult< RandomTableTargetData >( );
		
		// 보상 펫의 등급과 기본값 설정
		int rewardPetGrade = UnityEngine.Random.Range( pet.data.gacha_min_grade, pet.data.gacha_max_grade + 1 );
		PetData rewardPetData = LogicDataManager.Instance.PetDataStorage.PetDataDict[ randomTableTargetData.option ];
		
		// 펫 세이브 정보 생성
		DSClientData.PetGrowthInfo tempGrowthInfo = new DSClientData.PetGrowthInfo( );
		tempGrowthInfo.instanceId = ClientSaveData.GetNextPetInstanceId( );
		tempGrowthInfo.dataId = randomTableTargetData.option;
		// A drawn grade of zero or less, such as when both bounds are 0, falls back to the new
		// pet's base_grade.
		tempGrowthInfo.grade = rewardPetGrade <= 0 ? rewardPetData.base_grade : rewardPetGrade;
		tempGrowthInfo.petLevel = 1;
		tempGrowthInfo.awaken = 0;
		tempGrowthInfo.statLevel = 0;
		tempGrowthInfo.reviveTime = ClientTimeManager.Instance.UtcTime;

		Pet newPet = new Pet( tempGrowthInfo );
		
		// 팝업 생성
		List< Pet > tempPetList = new List<Pet>{ newPet };

		// The popup is shown before AddPet, and it receives incubationSelected itself as a
		// callback.
		UIManager.Instance.PopupController.DisplayIncubationResultPopup( tempPetList, pet, incubationSelected );

		// 펫 삽입
		UserManager.Instance.userPet.AddPet( newPet );

		// 펫 획득 미션 (일일)
		RefreshScrollView(false);
		// The daily mission count rises by one per incubation.
		TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kAddPetCount, 1 );
	}

	/// <summary>
	/// Shows the count of kPet entries against slot capacity, for example "12 / 30"; other pet
	/// types are not counted.
	/// </summary>
	public void UpdateInventorySlots( )
	{
		List<Pet> petList = UserManager.Instance.userPet.pets.FindAll( x=>x.petType == PetType.kPet );
		m_textPetInventory.text = string.Format("{0} / {1}", petList.Count, UserManager.Instance.PetInventorySlotCount);
	}

	/// <summary>
	/// Only kPet entries open the detail view; other types are ignored.
	/// </summary>
	void cellSelected(Pet pet)
	{
		if (pet.petType == PetType.kPet)
		{
			m_petDetailView.SetPet(pet);
			m_petDetailView.Display(true);
		}
	}

	/// <summary>
	/// Behaves exactly like cellSelected.
	/// </summary>
	void cellSelectedForSellMode(Pet pet)
	{
		if (pet.petType == PetType.kPet)
		{
			m_petDetailView.SetPet(pet);
			m_petDetailView.Display(true);
		}
	}
	/// <summary>
	/// Records the spend as a negative amount, with the level count in the description and the pet
	/// id in the option field.
	/// </summary>
	void logCurrencyPetStatLevelUp( CostType type , double cost, int addLevel, int petId )
	{
		ConsumeCostData loggingData;
		loggingData.type = type;
		loggingData.cost = -cost;
		loggingData.description = string.Format( "펫 스탯강화 ({0})", addLevel );
		loggingData.option = petId.ToString( );
		UserManager.Instance.ChangeCost(loggingData);
	}

	/// <summary>
	/// The effect is parented to the portrait, placed at its local origin, then played.
	/// </summary>
	void playLevelUpEffect(GameObject portraitObject)
	{
		SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip( AudioClipType.feverSet ) );
		EffectFunc effect = EffectManager.Instance.GetEffect(EffectType.LvUp_effect);
		
		effect.transform.SetParent(portraitObject.transform);
		effect.transform.localPosition = Vector3.zero;
		effect.Play();
	}

	/// <summary>
	/// Cost is CalculateRequireCost over the range statLevel to statLevel+1, using the status
	/// data's cost parameters. If affordable, the currency is deducted and logged before the level
	/// rises and is saved. The cell is then rebound and the effect plays on its icon.
	/// </summary>
	void levelUpSelected( Pet pet, UIPetLevelCell cell )
	{
		PetStatusData statusData = pet.statusData;
		CostType		costType = (CostType)statusData.levelup_cost_type;

		double	requiredCost = CommonLogic.CalculateRequireCost(pet.statLevel, pet.statLevel + 1, statusData.levelup_cost, statusData.levelup_cost_add, statusData.levelup_cost_add_decrease, (int)statusData.levelup_cost_add_decrease_range);
		if ( UserManager.Instance.IsEnoughCost(costType, requiredCost) )
		{
			UserManager.Instance.AddCost(costType, -requiredCost);
			logCurrencyPetStatLevelUp( costType ,requiredCost, 1, pet.id);

			pet.StatLevelUp( 1 );
			pet.SavePetData();

			cell.EnableLevelUpButton( true );
			cell.SetPet(pet, null, false, false, m_equippedPets.Contains( pet ));
			playLevelUpEffect(cell.m_ImageIcon.gameObject);
		}
		else
		{
			if ( costType == CostType.kCrystal )
			{
				UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup( );
			}
			else
			{
				TooltipTextComponent.PlayCostNotEnoughMessage(costType);
			}
		}
	}

	/// <summary>
	/// Levels up by at most 10, capped by the levels left before GetStatMaxLevel. Example: stat
	/// level 95 with max 100 gives adjustCount 5, and the cost spans 95 to 100.
	/// </summary>
	void levelUpSelected_10( Pet pet, UIPetLevelCell cell )
	{
		int	adjustCount = Math.Min(pet.GetStatMaxLevel() - pet.statLevel, 10);
		int	adjustedLevel = pet.statLevel + adjustCount;

		PetStatusData statusData = pet.statusData;
		CostType		costType = (CostType)statusData.levelup_cost_type;
		
		double	requiredCost = CommonLogic.CalculateRequireCost(pet.statLevel, adjustedLevel, statusData.levelup_cost, statusData.levelup_cost_add, statusData.levelup_cost_add_decrease, (int)statusData.levelup_cost_add_decrease_range);
		if ( UserManager.Instance.IsEnoughCost(costType, requiredCost) )
		{
			UserManager.Instance.AddCost(costType, -requiredCost);
			logCurrencyPetStatLevelUp( costType ,requiredCost, adjustCount, pet.id);

			pet.StatLevelUp( adjustCount );
			pet.SavePetData();

			cell.EnableLevelUpButton( true );
			cell.SetPet(pet, null, false, false, m_equippedPets.Contains( pet ));
			playLevelUpEffect(cell.m_ImageIcon.gameObject);
		}
		else
		{
			if ( costType == CostType.kCrystal )
			{
				UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup( );
			}
			else
			{
				TooltipTextComponent.PlayCostNotEnoughMessage(costType);
			}
		}
	}

	/// <summary>
	/// Same flow as the 10-level version, but capped at 100 levels per press. Example: stat level
	/// 20 with max 300 gives 100 levels, priced from 20 to 120.
	/// </summary>
	void levelUpSelected_Max( Pet pet, UIPetLevelCell cell )
	{
		int	adjustCount = Math.Min(pet.GetStatMaxLevel() - pet.statLevel, 100);
		int	adjustedLevel = pet.statLevel + adjustCount;

		PetStatusData statusData = pet.statusData;
		CostType		costType = (CostType)statusData.levelup_cost_type;

		double requiredCost = CommonLogic.CalculateRequireCost(pet.statLevel, adjustedLevel, statusData.levelup_cost, statusData.levelup_cost_add, statusData.levelup_cost_add_decrease, (int)statusData.levelup_cost_add_decrease_range);
		if (UserManager.Instance.IsEnoughCost(costType, requiredCost) == true)
		{
			UserManager.Instance.AddCost(costType, -requiredCost);
			logCurrencyPetStatLevelUp( costType ,requiredCost, adjustCount, pet.id);

			pet.StatLevelUp( adjustCount );
			pet.SavePetData();
		
			cell.EnableLevelUpButton( true );
			cell.SetPet(pet, null, false, false, m_equippedPets.Contains( pet ));
			playLevelUpEffect(cell.m_ImageIcon.gameObject);
		}
		else
		{
			if ( costType == CostType.kCrystal )
			{
				UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup( );
			}
			else
			{
				TooltipTextComponent.PlayCostNotEnoughMessage(costType);
			}
		}
	}

	/// <summary>
	/// Always clears the checked selection. Sell mode lowers the scroll rect's top edge by 67.8
	/// units to make room for the sell UI. The cost view's middle currency becomes SoulStone in
	/// sell mode and GoldenKey otherwise.
	/// </summary>
	void displaySellMode( bool isSellMode, bool refreshCells = true)
	{
		m_isSellMode = isSellMode;
		m_sellPetList.Clear( );

		if ( isSellMode )
		{
			m_scrollRectTransform.offsetMax = new Vector2(0, -67.8f);
			m_objectChangeSellModeButton.SetActive( false );

			m_objectSellModeUIs.SetActive(true);
			( UIManager.Instance.GetUI( UIType.kGame ) as UIGame ).costView.Display( CostType.kGold, CostType.kSoulStone, CostType.kCrystal );
			// Shows zero selected, because the selection was cleared above.
			updateSeletTexts( );
		}
		else
		{
			m_scrollRectTransform.offsetMax = Vector2.zero;
			m_objectChangeSellModeButton.SetActive( true );

			m_objectSellModeUIs.SetActive(false);
			( UIManager.Instance.GetUI( UIType.kGame ) as UIGame ).costView.Display( CostType.kGold, CostType.kGoldenKey, CostType.kCrystal );
		}

		if (refreshCells == true)
		{
			RefreshScrollView( );
		}
	}

	/// <summary>
	/// Toggles the pet's membership in the sale selection, then recomputes the count and reward
	/// texts.
	/// </summary>
	void cellChecked( Pet pet )
	{
		if ( m_sellPetList.Contains( pet ) )
		{
			m_sellPetList.Remove( pet );
		}
		else
		{
			m_sellPetList.Add( pet );
		}

		updateSeletTexts();
	}

	/// <summary>
	/// Each pet yields sell_reward × (1 + rate × 0.01) + flat bonus. Example: reward 100, rate 20
	/// and flat 5 give 100 × 1.2 + 5 = 125, and the sum is shown scaled.
	/// </summary>
	void updateSeletTexts()
	{
		m_textSelect.text = string.Format(LogicDataManager.Instance.StringBagStorage.GetString("ui_sellpet_selectioncount"), m_sellPetList.Count);
		
		double soulStone = 0;
		for ( int i = 0; i < m_sellPetList.Count; i++ )
		{
			double reward = m_sellPetList[i].data.gradeData[ m_sellPetList[i].grade ].sell_reward;
			soulStone += reward * ( 1 + ( UserManager.Instance.userPlayer.adjustRewardSoulStoneFromSoldPetRateValue * 0.01 ) ) + UserManager.Instance.userPlayer.adjustRewardSoulStoneFromSoldPetValue;
		}
		m_textSoulStone.text = string.Format("{0} : {1}", LogicDataManager.Instance.StringBagStorage.GetString("ui_sellpet_getsoulstone"), CommonLogic.ConvertScalingNumber(soulStone));
	}

	/// <summary>
	/// Same exit sequence as OnBackPressed, but it plays a sound and does not check the current
	/// mode.
	/// </summary>
	public void OnClickSellModeBackButton( )
	{
		SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip( AudioClipType.bt_activeSkill ) );

		displaySellMode( false, false );
		RefreshScrollView( true );
	}

	/// <summary>
	/// Enters sell mode and refills from the first item.
	/// </summary>
	public void OnClickChangeSellModeButton()
	{
		SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip( AudioClipType.bt_activeSkill ) );

		displaySellMode( true, false );
		RefreshScrollView( true );
	}

	/// <summary>
	/// The reward currency comes from the first selected pet's grade data and is applied to the
	/// whole sum. The total uses the same formula as updateSeletTexts. Pets are removed and the
	/// reward is added only when confirmation button 1 is clicked.
	/// </summary>
	public void OnClickSellButton()
	{
		SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip( AudioClipType.bt_activeSkill ) );

		if ( m_sellPetList.Count > 0 )
		{
			CostType costType = (CostType)m_sellPetList[ 0 ].data.gradeData[ m_sellPetList[ 0 ].grade ].sell_reward_type;

			double totalCost = 0;
			for ( int i = 0; i < m_sellPetList.Count; i++ )
			{
				double temp = m_sellPetList[ i ].data.gradeData[ m_sellPetList[ i ].grade ].sell_reward;
				totalCost += temp * ( 1 + ( UserManager.Instance.userPlayer.adjustRewardSoulStoneFromSoldPetRateValue * 0.01 ) ) + UserManager.Instance.userPlayer.adjustRewardSoulStoneFromSoldPetValue;
			}

			PopupViewDelegate new_event = new PopupViewDelegate();
			new_event.ButtonClicked += delegate (int buttonIndex)
			{
				if (buttonIndex == 1)
				{
					for ( int i = 0; i < m_sellPetList.Count; i++ )
					{
						UserManager.Instance.userPet.RemovePet( m_sellPetList[i] );
					}

					UserManager.Instance.AddCost(costType, totalCost);
					// Logged before displaySellMode clears m_sellPetList, so the count is the
					// number of pets sold.
					DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(costType), AnalyticsAction.Sell_Pet, m_sellPetList.Count.ToString(), totalCost);
					
					//화면 리프레시
					displaySellMode( true, false );
					RefreshScrollView( true );

					ConsumeCostData loggingData;
					loggingData.type = costType;
					loggingData.cost = totalCost;
					loggingData.description = "펫 판매";
					loggingData.option = string.Empty;
					UserManager.Instance.ChangeCost(loggingData);
				}
			};
			UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_sellpet"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_sellpet"),
				costType, totalCost, 0, new_event, true);
		}
		else
		{
			// With nothing selected, a tooltip is shown instead of the popup.
			TooltipTextComponent.DrawTooltipText(LogicDataManager.Instance.StringBagStorage.GetString("ui_selectpetforsale"));
		}
	}
	
	/// <summary>
	/// Sort types without a case return an empty string.
	/// </summary>
	string getSortTypeString(PetSortType type)
	{
		string temp = string.Empty;

		switch (type)
		{
		case PetSortType.Level:
			temp = LogicDataManager.Instance.StringBagStorage.GetString("ui_sorttype_level");
			break;
			
		case PetSortType.Attack:
			temp = LogicDataManager.Instance.StringBagStorage.GetString("ui_sorttype_attackpower");
			break;
			
		case PetSortType.Health:
			temp = LogicDataManager.Instance.StringBagStorage.GetString("ui_sorttype_health");
			break;
			
		case PetSortType.Symbol:
			temp = LogicDataManager.Instance.StringBagStorage.GetString("ui_sorttype_symbol");
			break;
			
		case PetSortType.Type:
			temp = LogicDataManager.Instance.StringBagStorage.GetString("ui_sorttype_kindof");
			break;
		}
		
		return temp;
	}

	/// <summary>
	/// sortType is the integer of a PetSortType. Pressing Level twice sorts descending first, then
	/// ascending. The refresh keeps the current cells, and the menu is closed afterwards.
	/// </summary>
	public void OnClickPetSortButtons( int sortType )
	{
		SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip( AudioClipType.bt_activeSkill ) );

		if ((int)m_currentSortType == sortType)
		{
			m_sortTypeDesc = !m_sortTypeDesc;
		}
		else
		{
			m_sortTypeDesc = true;
		}
		
		sortPetList( (PetSortType)sortType, m_sortTypeDesc );
		RefreshScrollView( false );

		OnClickDisplaySortButton( false );
	}

	public void OnClickDisplaySortButton( bool display )
	{
		displaySortButton( display );
	}

	void displaySortButton( bool display )
	{
		m_objectSortMenu.SetActive( display );
		m_objectSortMenuDisableBackground.SetActive( display );
	}

	/// <summary>
	/// Sorts, persists the type, updates the label, and highlights only the menu entry whose index
	/// equals the enum's integer value.
	/// </summary>
	void sortPetList(PetSortType sortType, bool desc = true)
	{
		m_currentSortType = sortType;
		UserManager.Instance.userPet.SortPetList(sortType, desc);
		ClientSaveData.SavePetLevelSortType( (int)sortType );
		m_textCurrentType.text = getSortTypeString(sortType);

		int index = (int)sortType;
		for ( int i = 0; i < m_imageListSortMenu.Count; ++i )
		{
			if ( i == index )
			{
				m_imageListSortMenu[ i ].sprite = m_spriteEnableMenu;
				m_textListSortMenu[ i ].color = m_colorEnableMenu;
			}
			else
			{
				m_imageListSortMenu[ i ].sprite = m_spriteDisableMenu;
				m_textListSortMenu[ i ].color = m_colorDisableMenu;
			}
		}
	}
	#endregion // Methods
}
