/*
 * Hosts the pet screen's level and party tabs plus the detail, upgrade and material-selection
 * overlays. OnEnable hooks tabChanged to the TabView and opens the level tab. Each tab change
 * closes every overlay and initializes the chosen tab's view. A tab switch requested through
 * TabOnSound first passes CheckChangePartyView, which can ask whether to save unsaved party edits.
 * The view also answers the back button, innermost overlay first, and sells extra pet inventory
 * slots for crystals.
 */
using System;
using PelbeLor.Library;
using UnityEngine;

public class UIPetView : MonoBehaviour
{
	/// <summary>
	/// The values double as TabView tab indices and as positions in TabButtons.
	/// </summary>
	public enum TabType
	{
		Level = 0,
		Party,
	}

	[SerializeField] private TabView m_tabView;

	[SerializeField] private UIPetLevel m_levelView;
	[SerializeField] private UIPetDetailView m_detailView;
	[SerializeField] private UIPetParty m_partyView;
	[SerializeField] private UIPetUpgradeView m_upgradeView;
	[SerializeField] private UIPetSelectMaterial m_selectMaterialView;

	/// <summary>
	/// Every enable reopens the level tab; OnDisable removes the handler so re-enabling does not
	/// attach it twice.
	/// </summary>
	private void OnEnable()
	{
		m_tabView.TabChanged += tabChanged;
		m_tabView.Tab((int) TabType.Level);
	}

	private void OnDisable()
	{
		m_tabView.TabChanged -= tabChanged;
	}

	public void EnablePartyButton(bool enable)
	{
		m_tabView.TabButtons[(int) TabType.Party].interactable = enable;
	}

	public void Tab(TabType type)
	{
		m_tabView.Tab((int) type);
	}

	public void TabOnSound(int tabType)
	{
		// Outside normal dungeons the party tab is refused with a tooltip and no tab change
		// happens.
		if(tabType == (int)TabType.Party && TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType () != DungeonType.kNormal)
		{
			TooltipTextComponent.DrawTooltipText (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString ("ui_desc_specialdungeonrestrictionfunction"));
		}
		else
			CheckChangePartyView(() =>
			{
				// The switch waits in this callback so a pending party-save prompt can run first.
				m_tabView.Tab(tabType, true);
			});
	}

	/// <summary>
	/// Runs taskDone at once unless the party tab is open with unsaved changes. In that case a
	/// popup appears. Button index 1 saves the party without running taskDone, so the tab stays.
	/// Any other index discards the edits by reinitializing the party view and then runs taskDone.
	/// </summary>
	public void CheckChangePartyView(Action taskDone)
	{
		if (m_tabView.CurrentActiveTabIndex == (int)TabType.Party)
		{
			if (m_partyView.CheckPartyChanged())
			{
				var uiPopup = new PopupViewDelegate();

				uiPopup.ButtonClicked += (index) =>
				{
					if (index == 1)
					{
						m_partyView.SaveButton();
					}
					else
					{
						m_partyView.Initialize();

						if (taskDone != null)
							taskDone();
					}
				};

				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
					TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_currentpartychanged"),
					TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_currentpartychanged"),
					uiPopup, true, false);
			}
			else
			{
				if (taskDone != null)
					taskDone();
			}
		}
		else
		{
			if (taskDone != null)
				taskDone();
		}
	}
	

	public void Initialize()
	{
		m_tabView.Initialize();
	}

	/// <summary>
	/// Refreshes only the views that are currently active.
	/// </summary>
	public void RefreshView()
	{
		if (m_levelView.gameObject.activeSelf)
		{
			m_levelView.RefreshScrollView();
		}

		if (m_partyView.gameObject.activeSelf)
		{
			m_partyView.RefreshCells();
		}
	}

	/// <summary>
	/// Closes one overlay per press, from the innermost outward, and returns true when something
	/// handled the press. With no overlay open the level view decides, and false leaves the back
	/// press to the caller.
	/// </summary>
	public bool OnBackPressed()
	{
		if (m_selectMaterialView.gameObject.activeSelf)
		{
			m_selectMaterialView.Display(false);

			return true;
		}

		if (m_upgradeView.gameObject.activeSelf)
		{
			m_upgradeView.Display(false);

			return true;
		}

		if (m_detailView.gameObject.activeSelf)
		{
			m_detailView.Display(false);

			return true;
		}

		if (m_levelView.gameObject.activeSelf)
		{
			return m_levelView.OnBackPressed();
		}

		return false;
	}

	private void tabChanged(int tabIndex, bool refresh)
	{
		// Overlays close first so none stays open over the newly chosen tab.
		m_detailView.Display(false);
		m_upgradeView.Display(false);
		m_selectMaterialView.Display(false);

		switch ((TabType) tabIndex)
		{
			case TabType.Level:
				m_levelView.Initialize();
				(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
				break;
			case TabType.Party:
				m_partyView.Initialize();
				(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
				break;
		}
	}

	/// <summary>
	/// The slot price comes from GlobalValueData and is paid in crystal. On confirm (index 1) with
	/// enough crystal, the purchase count goes up and the crystal is deducted. Analytics and the
	/// cost change are then logged and the level view's slots refreshed. A shortage shows the
	/// crystal popup.
	/// </summary>
	public void OnClickAddPetInventoryButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		var costType = CostType.kCrystal;
		var cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pet_inventory_add_price;

		var popup = new PopupViewDelegate();
		popup.ButtonClicked += (index) =>
		{
			if (index == 1)
			{
				if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
				{
					ClientSaveData.AddPetInventorySlotPurchasedCount();
					TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
					
					DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_InventorySlot_Pet, string.Empty, cost);
					
					TMonoSingleton<UserManager>.Instance.ChangeCost(new ConsumeCostData()
					{
						type = costType,
						cost = -cost,
						description = "펫 슬롯 구매",
						option = string.Empty
					});
					
					m_levelView.UpdateInventorySlots();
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
		};

		TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_addpetslot"),
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_pet_slotcount"),
			false, CostType.kGold, 0, true, costType, cost, popup, false);
	}
}
