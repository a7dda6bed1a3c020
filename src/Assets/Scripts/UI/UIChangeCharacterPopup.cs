/*
 * A character select screen that shows a preview model, symbol marks, a status sprite and a
 * description, and lets the player buy a character or switch to one. DrawPopup starts from the
 * saved current character, and the portrait buttons choose CharacterStartId + index.
 * generateCurrentCharacter replaces the preview instance and registers it with the sprite sorting
 * manager at a raised minimum order. Each way out (back, cancel, change) removes it again and
 * resets the minimum order to 0. Buying goes through purchaseCharacter, which charges the cost,
 * records it and adds the new character; changeCharacter writes the chosen id into every saved
 * party.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIChangeCharacterPopup : UIPopupBase
{
	#region ForEditor
	[SerializeField]
	Button 	m_buttonChange;
	[SerializeField]
	CostButton 	m_buttonPurchase;
	[SerializeField]
	Text 	m_textDescription;
	
	[SerializeField]
	List<Image>	m_imageListSelect;

	[SerializeField]
	Transform	m_parent;
	
	[SerializeField]
	List<GameObject> m_objectSymbols;
	[SerializeField]
	Image	m_imageStatus;
	[SerializeField]
	List<Sprite> m_spriteListStatus;
	#endregion
	
	int m_currentCharacterId;
	
	GameObject m_currentCharacter;
	
	/// <summary>
	/// Preview scales indexed by the character's symbol minus one, so symbol 2 gives 110.
	/// </summary>
	float[] m_characterScaleArray = {80.6f, 110.0f, 94.6f, 106.0f};

	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kChangeCharacter;
	}

	public override void EnablePopup ()
	{
		base.EnablePopup();
		
		if(null != m_currentCharacter)
		{
			m_currentCharacter.SetActive(true);
		}
	}

	public override void DisablePopup ()
	{
		base.DisablePopup();
		
		if(null != m_currentCharacter)
		{
			m_currentCharacter.SetActive(false);
		}
	}
	
	public void DrawPopup ()
	{
		m_currentCharacterId = ClientSaveData.LoadCurrentCharacter(GameConstant.CharacterStartId);
		
		generateCurrentCharacter();
		updateUIs();
	}

	public void OnClickCharacterPortraitButton (int index)
	{
		// For example, index 2 selects the character whose id is CharacterStartId + 2.
		m_currentCharacterId = GameConstant.CharacterStartId + index;
		
		generateCurrentCharacter();
		updateUIs();
	}

	/// <summary>
	/// Replaces the preview model with the one for m_currentCharacterId and scales its parent from
	/// the scale table.
	/// </summary>
	void generateCurrentCharacter ()
	{
		if(null != m_currentCharacter)
		{
			// The old preview is removed from the sorting manager before it is destroyed, so the
			// manager keeps no destroyed object. DestroyImmediate removes it before the new one is
			// created.
			TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_currentCharacter);

			GameObject.DestroyImmediate(m_currentCharacter);
		}
		
		// The prefab is loaded from Resources at Creature/{id}_UI.
		m_currentCharacter = InstantiationHelper.Instantiate(Resources.Load<GameObject>(string.Format("Creature/{0}_UI", m_currentCharacterId)), m_parent, true);

		// The minimum sorting order stays at 60 while the popup is open; back, cancel and change
		// set it back to 0.
		TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(60);
		TMonoSingleton<SpriteSortingManager>.Instance.PushFront(m_currentCharacter, SpriteSortingManager.SortingType.kZ);
		
		CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId];
	
		int arrayIndex = characterData.symbol - 1;
		
		float scale = m_characterScaleArray[arrayIndex];
		
		m_parent.localScale = new Vector3(scale, scale, 1.0f);
	}

	/// <summary>
	/// Updates every indicator from the selected character's symbol: only the matching select image
	/// and symbol object are on.
	/// </summary>
	void updateUIs ()
	{
		CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId];
		
		int arrayIndex = characterData.symbol - 1;
		
		for (int i = 0; i < m_imageListSelect.Count; i++)
		{
			m_imageListSelect[i].enabled = (i == arrayIndex);
		}
		
		for (int i = 0; i < m_objectSymbols.Count; i++)
		{
			m_objectSymbols[i].SetActive(i == arrayIndex);
		}
		
		CommonLogic.EnableSprite(m_imageStatus, m_spriteListStatus[arrayIndex]);
		
		string desc = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId].desc);
		
		m_textDescription.text = desc;

		Hero purchasedHero = TMonoSingleton<UserManager>.Instance.userHero.FindHero(m_currentCharacterId);
		// A character the player does not own gets the purchase button with its cost; an owned one
		// gets the change button.
		if(null == purchasedHero)
		{
			m_buttonPurchase.SetButton(purchaseCharacterEvent);
			m_buttonPurchase.SetCost((CostType)characterData.cost_type, characterData.cost);
			
			m_buttonChange.gameObject.SetActive(false);
			m_buttonPurchase.gameObject.SetActive(true);
		}
		else
		{
			m_buttonChange.gameObject.SetActive(true);
			m_buttonPurchase.gameObject.SetActive(false);
		}
	}

	public override bool OnBackPressed ()
	{
		if(m_currentCharacter != null)
		{
			TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_currentCharacter);
		}
		
        TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(0);
        
		return base.OnBackPressed();
	}

	/***********************************************************
	* @brief cancel button event when clicked in editor
	* @param none
	* @return none
	***********************************************************/
	public void CancelButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

		if(m_currentCharacter != null)
		{
			TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_currentCharacter);
		}
		
        TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(0);
        buttonClickEvent((int)ButtonType.kCancel, true);
	}

	void purchaseCharacterEvent ()
	{
		CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId];
		
		CostType costType = (CostType)characterData.cost_type;
		
		// A crystal price asks for confirmation first, and button 1 in the sell popup goes ahead
		// with the purchase. Other cost types are bought at once.
		if(costType == CostType.kCrystal)
		{
			PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
			popupViewDelegate.ButtonClicked += delegate (int index) {
				if (index == 1)
				{
					purchaseCharacter(m_currentCharacterId);
				}
			};
			
			TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_purchasestoreitem"), false, CostType.kGold, 0, true, costType, characterData.cost, popupViewDelegate);
		}
		else
		{
			purchaseCharacter(m_currentCharacterId);
		}
	}

	void purchaseCharacter (int characterDataId)
	{
		// Reads m_currentCharacterId rather than the parameter, so the character currently on
		// screen is the one bought.
		CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId];
		
		CostType type = (CostType)characterData.cost_type;
		if(TMonoSingleton<UserManager>.Instance.IsEnoughCost(type, characterData.cost) == true)
		{
			// The cost is deducted with a negative AddCost, then ChangeCost records the same
			// negative amount as a consumption entry.
			TMonoSingleton<UserManager>.Instance.AddCost(type, -characterData.cost);
			
			ConsumeCostData consumeCostData = default(ConsumeCostData);
			consumeCostData.type = type;
			consumeCostData.cost = -characterData.cost;
			consumeCostData.description = "캐릭터 구매";
			consumeCostData.option = string.Empty;
			TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
			

			Hero purchasedHero = TMonoSingleton<UserManager>.Instance.userHero.FindHero(m_currentCharacterId);
			// Adding only happens if the character is not owned yet, then the buttons switch to
			// change.
			if(null == purchasedHero)
			{
				addNewCharacter(m_currentCharacterId);
				
				updateUIs();
			}
		}
		else
		{
			// A shortfall shows a popup only for crystals; other cost types fail without any
			// message.
			if(type == CostType.kCrystal)
			{
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
			}
		}
	}

	/***********************************************************
	* @brief submit button event when clicked in editor
	* @param none
	* @return none
	***********************************************************/
	public void OkayButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		changeCharacter();
	}
	
	void changeCharacter ()
	{
		// Switching is allowed only in the normal dungeon; elsewhere an information alert is
		// shown.
		if(TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
		{
			if(m_currentCharacter != null)
			{
				TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_currentCharacter);
			}
			
			TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(0);
			
			
			PlayerPartyData playerPartyData = ClientSaveData.LoadPlayerPartyData();
			// Slot 0 of every dungeon type's saved party gets the new character id.
			foreach(DungeonType type in System.Enum.GetValues(typeof(DungeonType)))
			{
				if(playerPartyData.PartyMembers.ContainsKey(type))
				{
					playerPartyData.PartyMembers[type].creatureIds[0] = (ulong)m_currentCharacterId;
				}
			}
			
			// This reads the normal dungeon's party directly, so the saved data must have a
			// kNormal entry.
			TMonoSingleton<UserManager>.Instance.ChangeUserParty(DungeonType.kNormal, DungeonType.kNormal, playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds);
			TMonoSingleton<UserManager>.Instance.playerPartyData = playerPartyData;
			
			ClientSaveData.SavePlayerPartyData(playerPartyData);
			
			
			ClientSaveData.SaveCurrentCharacter(m_currentCharacterId);
			
			
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).TotalRefreshView();
			
			
			// If the user information popup is open, it is redrawn to show the new character.
			IUIPopUp popup = TMonoSingleton<UIManager>.Instance.PopupController.GetCurrentPopup(UIPopupType.kUserInformation);
			if(popup != null)
			{
				UIUserInformationPopup uiUserInformationPopup = popup as UIUserInformationPopup;
				uiUserInformationPopup.DrawPopup();
			}
		
			buttonClickEvent((int)ButtonType.kOk, true);
		}
		else
		{
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("ui_message_specialdungeonplaying"), null);
		}
	}
	
	/// <summary>
	/// Builds the save record for a new character (level 1, gear level 0, one level 0 passive for
	/// each passive group entry), saves it, and registers a Hero built from it.
	/// </summary>
	void addNewCharacter (int characterId)
	{
		DSClientData.CharacterGrowthInfo characterGrowthInfo = new DSClientData.CharacterGrowthInfo();
		characterGrowthInfo.dataId = characterId;
		characterGrowthInfo.level = 1;
		characterGrowthInfo.weaponLevel = 0;
		characterGrowthInfo.armorLevel = 0;

		CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[characterId];
		
		List<PassiveGroupData> list = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[characterData.passive_group];
		for(int i = 0; i < list.Count; i++)
		{
			DSClientData.PassiveSkillInfo info = new DSClientData.PassiveSkillInfo();
			info.id = list[i].passive_id;
			info.level = 0;
			
			characterGrowthInfo.passiveInfos.Add(info);
		}

		
		DSClientData.CharacterGrowthInfoList characterGrowthInfoList = ClientSaveData.LoadCharacterGrowthInfoList();
		// If loading returns null, a new list is started.
		if(characterGrowthInfoList == null)
		{
			characterGrowthInfoList = new DSClientData.CharacterGrowthInfoList();
		}
		
		characterGrowthInfoList.characterGrowthInfoList.Add(characterGrowthInfo);

		ClientSaveData.SaveCharacterGrowthInfoList(characterGrowthInfoList);
		
		
		Hero hero = new Hero(characterGrowthInfo);
		
		TMonoSingleton<UserManager>.Instance.userHero.AddHero(hero);
	}
}
