/*
 * Collection screen with two tabs, one for pet collections and one for treasures. DrawPopup builds
 * a per-collection list of owned-pet flags and a snapshot of the treasure table, sets up both
 * scroll views and opens the requested tab. On each tab switch, the shared cost button is set to a
 * daily reward, worked out from the grades of collected pets or from the number of owned
 * treasures. That button can be clicked only while the last claim for the tab is older than
 * today's reset time. Pet cells grant a one-time reward per completed collection and can show a
 * floating passive-skill panel that closes on vertical scroll. Closing the popup recalculates the
 * collection red dot on the game UI.
 */
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICollectionPopup : UIPopupBase
{
	[SerializeField]
	private TabView m_tabView;
	[SerializeField]
	private LoopVerticalScrollRect m_scrollRect_treasure;
	[SerializeField]
	private LoopVerticalScrollRect m_scrollRect_pet;
	[SerializeField]
	private Text m_textCurrentCount;
	[SerializeField]
	private CostButton m_costButton;
	[SerializeField]
	private Text m_textDescription;
	[SerializeField]
	private RectTransform m_rectTransformSkillDescription;
	[SerializeField]
	private Image m_imageSkillIcon;
	[SerializeField]
	private Text m_textSkillName;
	[SerializeField]
	private Text m_textSkillDescription;
	/// <summary>
	/// One entry per collection in CollectionDataDict, in enumeration order; a pet cell's index is
	/// an index into this list.
	/// </summary>
	private List<PetCollection> m_petCollectionList;
	/// <summary>
	/// Snapshot of every treasure table entry; treasure cell indices and the total in the count
	/// label refer to this list.
	/// </summary>
	private List<TreasureData> m_treasureData;
	/// <summary>
	/// Cached last daily-claim times, loaded in DrawPopup and updated when a claim is confirmed;
	/// checkEnableRewardButton reads this copy, not the save.
	/// </summary>
	private DSClientData.LastCollectionRewardGainedTime m_rewardGainedTime;
	/// <summary>
	/// Tab that the shared cost button, count label and description currently serve; set by
	/// tabChanged.
	/// </summary>
	private TabType m_currentTab;
    /// <summary>
    /// Last scroll position seen by OnScrollScrollRect, used to detect vertical movement.
    /// </summary>
    Vector2 beforeScrollRect = Vector2.zero;
    public override UIPopupType GetPopupType()
	{
		return UIPopupType.kCollection;
	}

	public override void EnablePopup()
	{
		ADManager.Instance.ShowBottomBanner();
	}

	public override void DisablePopup()
	{
		ADManager.Instance.HideBottomBanner();
	}

	/// <summary>
	/// Back also recalculates the red dot on the game screen, so a claim made here is shown after
	/// the popup closes.
	/// </summary>
	public override bool OnBackPressed()
	{
		checkRedDotImage();
		return base.OnBackPressed();
	}

	public void DrawPopup(int tabIndex)
	{
		Dictionary<int, CollectionData> collectionDataDict = LogicDataManager.Instance.CollectionDataStorage.CollectionDataDict;
		m_scrollRect_pet.totalCount = collectionDataDict.Count;
		m_scrollRect_pet.SetUpdateCellEvent(updatePetCell);
		m_scrollRect_pet.prefabName = "PetCollection Cell";
		m_petCollectionList = new List<PetCollection>();
		// item is a struct reused across iterations; Add stores a copy, and petCollections gets a
		// new list each time, so entries never share a flag list.
		PetCollection item = default(PetCollection);
		using (Dictionary<int, CollectionData>.Enumerator enumerator = collectionDataDict.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, CollectionData> current = enumerator.Current;
				item.petCollections = new List<bool>();
				// One flag per pet id, true when the user's collection info holds that id: pet_ids
				// [101,102,103] with 101 and 103 collected gives [true,false,true], which is not
				// complete.
				for (int i = 0; i < current.Value.pet_ids.Count; i++)
				{
					DSClientData.PetCollectionInfo petCollectionInfo = TMonoSingleton<UserManager>.Instance.userPet.petCollectionInfoList.petCollectionInfoList.Find((DSClientData.PetCollectionInfo x) => x.dataId == current.Value.pet_ids[i]);
					if (petCollectionInfo != null)
					{
						item.petCollections.Add(true);
					}
					else
					{
						item.petCollections.Add(false);
					}
				}
				item.petCollectionDataId = current.Key;
				// The rewarded state comes from client save data, keyed by the collection id.
				item.rewarded = ClientSaveData.CheckPetCollectionRewarded(current.Key);
				m_petCollectionList.Add(item);
			}
		}
		m_treasureData = new List<TreasureData>();
		foreach (TreasureData value in LogicDataManager.Instance.TreasureDataStorage.TreasureDataDict.Values)
		{
			m_treasureData.Add(value);
		}
		// The treasure scroll gets its count and callback before any tab is opened, because
		// tabChanged refills it.
		m_scrollRect_treasure.totalCount = m_treasureData.Count;
		m_scrollRect_treasure.SetUpdateCellEvent(updateTreasureCell);
		m_rewardGainedTime = ClientSaveData.LoadLastCollectionRewardGainedTime();
		m_scrollRect_treasure.prefabName = "Collection Cell";
		m_costButton.DoNotCheckCurrentCurrency();
		// The handler is attached before Initialize and Tab, so a tab selection made there reaches
		// tabChanged.
		m_tabView.TabChanged += tabChanged;
		m_tabView.Initialize(false);
		m_tabView.Tab(tabIndex, false);
		checkEnableRewardButton();
	}

	private void tabChanged(int index, bool refresh)
	{
		// Any index other than kPet (0) is handled as the treasure tab.
		m_currentTab = (TabType)index;
        if (m_currentTab == TabType.kPet)
        {
			CostType collection_pet_reward_type = (CostType)(int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_pet_reward_type;
			double num = 0.0;
			Dictionary<int, double> collection_pet_reward_dafult_Grade = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_pet_reward_dafult_Grade;
			List<DSClientData.PetCollectionInfo> petCollectionInfoList = TMonoSingleton<UserManager>.Instance.userPet.petCollectionInfoList.petCollectionInfoList;
			// The daily pet reward is the sum of per-grade values over every collected pet: two
			// collected pets of base grade 1 and 3, with table values 10 and 30, give 40. Every
			// collected dataId must exist in PetDataDict and every base_grade in the grade table,
			// or the dictionary indexer throws.
			for (int i = 0; i < petCollectionInfoList.Count; i++)
			{
				PetData petData = LogicDataManager.Instance.PetDataStorage.PetDataDict[petCollectionInfoList[i].dataId];
				num += collection_pet_reward_dafult_Grade[petData.base_grade];
			}
			m_costButton.SetCost(collection_pet_reward_type, num);
			m_costButton.SetButton(getPetReward);
			((Component)m_costButton).gameObject.SetActive(true);
			// Counts collections whose flags are all true; a collection with no pet ids counts as
			// complete, since TrueForAll on an empty list returns true.
			List<PetCollection> list = m_petCollectionList.FindAll((PetCollection x) => x.petCollections.TrueForAll((bool y) => y));
			m_textCurrentCount.text = $"{((list == null) ? 0 : list.Count)} / {m_petCollectionList.Count}";
			m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString("message_collection_pet_desc");
			m_scrollRect_pet.RefillCells();
		}
		else
		{
			CostType collection_treasure_reward_type = (CostType)(int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_treasure_reward_type;
			// The daily treasure reward scales with the number of owned treasures: a default of 5
			// with 4 owned treasures gives 20, and with none it is 0.
			double num2 = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_treasure_reward_dafult * TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count;
			m_costButton.SetCost(collection_treasure_reward_type, num2);
			m_costButton.SetButton(getTreasureReward);
			((Component)m_costButton).gameObject.SetActive(true);
			m_textCurrentCount.text = $"{TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count} / {m_treasureData.Count}";
			m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString("message_collection_treasure_desc");
		}
		// Runs on either tab; the helper skips the refill when the treasure table is empty.
		RefillCells_TreasureScrollView();
		checkEnableRewardButton();
	}

	/// <summary>
	/// These helpers touch a scroll view only when it has cells, so an empty table leaves it
	/// untouched.
	/// </summary>
	public void RefillCells_TreasureScrollView()
	{
		if (m_scrollRect_treasure.totalCount > 0)
		{
			m_scrollRect_treasure.RefillCells();
		}
	}

	public void RefreshCells_TreasureScrollView()
	{
		if (m_scrollRect_treasure.totalCount > 0)
		{
			m_scrollRect_treasure.RefreshCells();
		}
	}

	public void RefreshCells_PetScrollView()
	{
		if (m_scrollRect_pet.totalCount > 0)
		{
			m_scrollRect_pet.RefreshCells();
		}
	}

	/// <summary>
	/// The pet scroll calls this for each cell it shows; the click handlers and content are rebound
	/// on every call, so a cell displays whatever index it is given.
	/// </summary>
	private void updatePetCell(GameObject cellObject, int index)
	{
		UIPetCollectionCell component = cellObject.GetComponent<UIPetCollectionCell>();
		component.SetClickEvent(onClickPetCollectionCellCollectButton, onClickPetCollectionCellPassiveButton);
		component.SetPet(index, m_petCollectionList[index].petCollectionDataId, m_petCollectionList[index].petCollections, m_petCollectionList[index].rewarded);
	}

	/// <summary>
	/// Grants a collection's one-time reward only when every pet in it is collected and it was not
	/// yet rewarded; otherwise the click does nothing.
	/// </summary>
	private void onClickPetCollectionCellCollectButton(int index, GameObject cellObject)
	{
		PetCollection petCollection = m_petCollectionList[index];
		if (petCollection.petCollections.TrueForAll((bool x) => x))
		{
			petCollection = m_petCollectionList[index];
			if (!petCollection.rewarded)
			{
				petCollection = m_petCollectionList[index];
				// The rewarded mark is saved first, then the struct copy is changed and written
				// back. The indexer returns a copy, so setting a field on it alone would leave the
				// list unchanged.
				ClientSaveData.SavePetCollectionRewarded(petCollection.petCollectionDataId);
				petCollection = m_petCollectionList[index];
				petCollection.rewarded = true;
				m_petCollectionList[index] = petCollection;
				CollectionData collectionData = LogicDataManager.Instance.CollectionDataStorage.CollectionDataDict[m_petCollectionList[index].petCollectionDataId];
				// AddCost credits the reward; ChangeCost then receives a record of the same type
				// and amount, with the collection id as its option.
				TMonoSingleton<UserManager>.Instance.AddCost((CostType)collectionData.reward_type, collectionData.reward_cost);
				ConsumeCostData consumeCostData;
				consumeCostData = default(ConsumeCostData);
				consumeCostData.type = (CostType)collectionData.reward_type;
				consumeCostData.cost = collectionData.reward_cost;
				consumeCostData.description = "도감 수집보상";
				petCollection = m_petCollectionList[index];
				consumeCostData.option = petCollection.petCollectionDataId.ToString();
				TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_mail_reward"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward"), (CostType)collectionData.reward_type, collectionData.reward_cost, 0, null);
				// Redraws the visible pet cells so this one shows its new rewarded state.
				RefreshCells_PetScrollView();
			}
		}
	}

	/// <summary>
	/// Shows a collection's passive skill in a panel moved under the clicked cell; a passive_id of
	/// 0, or an id missing from PassiveDataDict, leaves the panel as it was.
	/// </summary>
	private void onClickPetCollectionCellPassiveButton(int index, GameObject cellObject)
	{
		Dictionary<int, CollectionData> collectionDataDict = LogicDataManager.Instance.CollectionDataStorage.CollectionDataDict;
		CollectionData collectionData;
		PetCollection petCollection = m_petCollectionList[index];
		collectionData = collectionDataDict[petCollection.petCollectionDataId];
		if (collectionData.passive_id != 0 && LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict.TryGetValue(collectionData.passive_id, out PassiveData result))
		{
			CommonLogic.EnableSprite(m_imageSkillIcon, Resources.Load<Sprite>($"Icon/{result.icon}"));
			m_textSkillName.text = LogicDataManager.Instance.StringBagStorage.GetString(result.name);
			// The description string is formatted with the passive's option, condition and time
			// values at level 1, as arguments 0, 1 and 2.
			m_textSkillDescription.text = string.Format(LogicDataManager.Instance.StringBagStorage.GetString(result.desc), CommonLogic.GetCurrentPassiveOptionValue(result, 1), CommonLogic.GetCurrentPassiveConditionValue(result, 1), CommonLogic.GetCurrentPassiveTimeValue(result, 1));
			// With worldPositionStays false the panel keeps its local layout, so it sits at the
			// same offset inside whichever cell was clicked.
			m_rectTransformSkillDescription.SetParent(cellObject.transform, false);
			((Component)m_rectTransformSkillDescription).gameObject.SetActive(true);
		}
	}
    /// <summary>
    /// Closes the skill panel when the vertical scroll value changes; a change in x alone leaves it
    /// open. The new value is stored on every call either way.
    /// </summary>
    public void OnScrollScrollRect(Vector2 v2)
    {
        if (beforeScrollRect.y != v2.y)
        {
            CloseSkillDescription();
        }
        beforeScrollRect = v2;
    }

    public void CloseSkillDescription()
	{
		if (((Component)m_rectTransformSkillDescription).gameObject.activeSelf)
		{
			((Component)m_rectTransformSkillDescription).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A treasure cell is marked owned when the user's treasure list has an entry whose data equals
	/// this table entry.
	/// </summary>
	private void updateTreasureCell(GameObject cellObject, int index)
	{
		UICollectionCell component = cellObject.GetComponent<UICollectionCell>();
		component.SetClickEvent(cellSelected);
		Treasure treasure = TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Find((Treasure x) => x.data == m_treasureData[index]);
		component.SetTreasure(index, m_treasureData[index], treasure != null);
	}

	private void cellSelected(int index)
	{
		TMonoSingleton<UIManager>.Instance.PopupController.DisplayCollectionTreasureDetailPopup(m_treasureData[index]);
	}

	/// <summary>
	/// Buttons 0 and 1 are reported to the base as cancel and okay; both update the red dot before
	/// the popup reacts.
	/// </summary>
	public void CancelButtonClicked()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null);
		checkRedDotImage();
		buttonClickEvent(0, true);
	}

	public void OkayButtonClicked()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null);
		checkRedDotImage();
		buttonClickEvent(1, true);
	}

	/// <summary>
	/// The red dot is on while a daily reward is still claimable. That means a pet claim before
	/// today's reset with at least one kPet pet, or a treasure claim before the reset with at least
	/// one treasure. Pets claimed yesterday with 2 pets owned gives true even if treasures were
	/// claimed today. Claim times are reloaded from the save here, not taken from the cached field.
	/// </summary>
	private void checkRedDotImage()
	{
		DateTime todayResetTime = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
		DSClientData.LastCollectionRewardGainedTime lastCollectionRewardGainedTime = ClientSaveData.LoadLastCollectionRewardGainedTime();
		List<Pet> list = TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) => x.petType == PetType.kPet);
		int num = (list == null) ? 0 : list.Count;
		int count = TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count;
		bool flag = (((lastCollectionRewardGainedTime.pet < todayResetTime) && (num > 0)) || ((lastCollectionRewardGainedTime.treasure < todayResetTime) && (count > 0)));
		UIGame uIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
		// If GetUI gives no UIGame, the dot is left unchanged.
		if ((UnityEngine.Object)uIGame != (UnityEngine.Object)null)
		{
			uIGame.EnableNewCollectionImage(flag);
		}
	}

	/// <summary>
	/// The cost button is clickable only while the cached last claim for the current tab is earlier
	/// than today's reset time.
	/// </summary>
	private void checkEnableRewardButton()
	{
		if (m_currentTab == TabType.kPet)
		{
			m_costButton.SetInteractable(m_rewardGainedTime.pet < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime);
		}
		else
		{
			m_costButton.SetInteractable(m_rewardGainedTime.treasure < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime);
		}
	}

	/// <summary>
	/// Recomputes the same sum as tabChanged. A zero reward shows fail2 and an already claimed day
	/// shows fail1. Otherwise a confirmation alert opens, and its button callback does the grant.
	/// </summary>
	private void getPetReward()
	{
		CostType costType = (CostType)(int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_pet_reward_type;
		double rewardAmount = 0.0;
		Dictionary<int, double> collection_pet_reward_dafult_Grade = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_pet_reward_dafult_Grade;
		List<DSClientData.PetCollectionInfo> petCollectionInfoList = TMonoSingleton<UserManager>.Instance.userPet.petCollectionInfoList.petCollectionInfoList;
		for (int i = 0; i < petCollectionInfoList.Count; i++)
		{
			PetData petData = LogicDataManager.Instance.PetDataStorage.PetDataDict[petCollectionInfoList[i].dataId];
			rewardAmount += collection_pet_reward_dafult_Grade[petData.base_grade];
		}
		bool flag = m_rewardGainedTime.pet < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
		if (rewardAmount > 0.0)
		{
			if (flag)
			{
				PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
				// The grant happens only when the alert's button is clicked. It credits the amount
				// computed above, stamps the claim with the current UTC time, saves it and
				// disables the button through checkEnableRewardButton.
				popupViewDelegate.ButtonClicked += delegate
				{
					TMonoSingleton<UserManager>.Instance.AddCost(costType, rewardAmount);
					m_rewardGainedTime.pet = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
					ClientSaveData.SaveLastCollectionRewardGainedTime(m_rewardGainedTime);
					checkEnableRewardButton();
					ConsumeCostData consumeCostData;
					consumeCostData = default(ConsumeCostData);
					consumeCostData.type = costType;
					consumeCostData.cost = rewardAmount;
					consumeCostData.description = "펫도감 보상";
					consumeCostData.option = string.Empty;
					TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
				};
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward"), costType, rewardAmount, 0, popupViewDelegate);
			}
			else
			{
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward_fail1"));
			}
		}
		else
		{
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward_fail2"));
		}
	}

	/// <summary>
	/// Same flow as getPetReward but for treasures; the grant also logs an analytics event with the
	/// added amount.
	/// </summary>
	private void getTreasureReward()
	{
		CostType costType = (CostType)(int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_treasure_reward_type;
		double rewardAmount = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.collection_treasure_reward_dafult * TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count;
		bool flag = m_rewardGainedTime.treasure < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
		if (rewardAmount > 0.0)
		{
			if (flag)
			{
				PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
				popupViewDelegate.ButtonClicked += delegate
				{
					TMonoSingleton<UserManager>.Instance.AddCost(costType, rewardAmount);
					DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(costType), AnalyticsAction.CollectionReward, string.Empty, rewardAmount);
					m_rewardGainedTime.treasure = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
					ClientSaveData.SaveLastCollectionRewardGainedTime(m_rewardGainedTime);
					checkEnableRewardButton();
					ConsumeCostData consumeCostData;
					consumeCostData = default(ConsumeCostData);
					consumeCostData.type = costType;
					consumeCostData.cost = rewardAmount;
					consumeCostData.description = "유물도감 보상";
					consumeCostData.option = string.Empty;
					TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
				};
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward"), costType, rewardAmount, 0, popupViewDelegate);
			}
			else
			{
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward_fail1"));
			}
		}
		else
		{
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_getcollectionreward_fail2"));
		}
	}

	/// <summary>
	/// Values match the tab indices: 0 is the pet tab and 1 the treasure tab.
	/// </summary>
	public enum TabType
	{
		kPet,
		kTreasure
	}

	/// <summary>
	/// Per-collection view state: the collection id, one owned flag per pet id in table order, and
	/// whether the one-time reward was claimed.
	/// </summary>
	public struct PetCollection
	{
		public int petCollectionDataId;

		public List<bool> petCollections;

		public bool rewarded;
	}
}
