/*
 * Keeps a stack of open popups and builds each kind from a prefab. m_popupList runs from oldest to
 * newest, so its last entry is the top popup. Every Display method calls GeneratePopup, which
 * disables the current top and instantiates the new prefab. It then sets the depth to the list
 * count, attaches a view delegate, draws the content and only then appends the popup. Closing
 * comes back through UIPopupBase.PopupDestroyedEvent, where popupDestroyed removes the popup and
 * re-enables the new top. InitializePopupList must run before any method that touches the list,
 * and AddPopupDestroyedEvent must be subscribed for destroyed popups to leave it.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

public class UIPopupManager
{
	/// <summary>
	/// Open popups in the order they were added, with the last element the topmost. Entries leave
	/// only through popupDestroyed or ClearPopups.
	/// </summary>
	private List<IUIPopUp> m_popupList;

	/// <summary>
	/// Parent passed to the instantiation helper for every new popup, so SetPopupUIRoot has to be
	/// called before any Display method.
	/// </summary>
	private Transform m_popupUIRoot;

	/// <summary>
	/// Returns the first, oldest match by type, or null when none is open. The match need not be
	/// the top popup.
	/// </summary>
	public IUIPopUp GetCurrentPopup(UIPopupType type)
	{
		return m_popupList.Find((IUIPopUp x) => x.GetPopupType() == type);
	}

	/// <summary>
	/// Counts every tracked popup, including ones beneath the top that have had DisablePopup called
	/// on them.
	/// </summary>
	public int GetCurrentEnablePopupCount()
	{
		return m_popupList.Count;
	}

	public void SetPopupUIRoot(Transform popupUIRoot)
	{
		m_popupUIRoot = popupUIRoot;
	}

	/// <summary>
	/// Calling this again drops the references to open popups without destroying them or
	/// re-enabling anything.
	/// </summary>
	public void InitializePopupList()
	{
		m_popupList = new List<IUIPopUp>();
	}

	/// <summary>
	/// The event is static and shared by all UIPopupBase instances. Subscribing twice makes
	/// popupDestroyed run twice per destruction, so each subscribe should be paired with
	/// RemovePopupDestroyedEvent.
	/// </summary>
	public void AddPopupDestroyedEvent()
	{
		UIPopupBase.PopupDestroyedEvent += popupDestroyed;
	}

	public void RemovePopupDestroyedEvent()
	{
		UIPopupBase.PopupDestroyedEvent -= popupDestroyed;
	}

	/// <summary>
	/// Offers the back key to popups from newest to oldest, and the first that returns true ends
	/// the search. With [A, B], if B ignores ESC it returns true and A is left alone; if B is
	/// inactive and returns false, A gets the press. Returns false for an empty list or when no
	/// popup takes the press. Breaking at once also avoids reading the list after the popup has
	/// removed itself through the destroy event.
	/// </summary>
	public bool CheckShoudCloseAPopupAndClose()
	{
		int count = m_popupList.Count;
		bool result = false;
		for (int num = count - 1; num >= 0; num--)
		{
			if (m_popupList[num].OnBackPressed())
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private void addPopup(IUIPopUp newPopup)
	{
		m_popupList.Add(newPopup);
	}

	/// <summary>
	/// Forgets all entries without destroying their GameObjects or raising any event.
	/// </summary>
	public void ClearPopups()
	{
		m_popupList.Clear();
	}

	/// <summary>
	/// Runs for any destroyed UIPopupBase, even one this list never held. The Contains check makes
	/// that case a no-op for the list, but the top popup is still re-enabled. With [A, B] and B
	/// destroyed, the list becomes [A] and A.EnablePopup runs.
	/// </summary>
	private void popupDestroyed(IUIPopUp destroyedPopup)
	{
		if (m_popupList.Contains(destroyedPopup))
		{
			m_popupList.Remove(destroyedPopup);
		}
		if (m_popupList.Count > 0)
		{
			m_popupList[m_popupList.Count - 1].EnablePopup();
		}
	}

	/// <summary>
	/// Builds and enables a popup but does not add it to the list. Callers must call addPopup
	/// afterwards, or the popup is never counted, never offered the back key and never disabled
	/// under a newer one.
	/// </summary>
	private IUIPopUp GeneratePopup(UIPopupType type)
	{
		if (m_popupList.Count > 0)
		{
			m_popupList[m_popupList.Count - 1].DisablePopup();
		}
		// The prefab path drops the first character of the enum name, so kAlert loads
		// Prefabs/PopupUI/UIAlertPopup. The prefab root must carry an IUIPopUp component, since
		// the result is used without a null check.
		IUIPopUp popup = InstantiationHelper.Instantiate(TMonoSingleton<ResourceManager>.Instance.Load<GameObject>(string.Format("Prefabs/PopupUI/UI{0}Popup", type.ToString().Remove(0, 1))), m_popupUIRoot, false).GetComponent<IUIPopUp>();
		popup.EnablePopup();
		return popup;
	}

	/// <summary>
	/// The as cast relies on the kAlert prefab's component being a UIAlertPopup; any other type
	/// gives null here. A null viewDelegate is replaced by a fresh PopupViewDelegate.
	/// </summary>
	public void DisplayAlertPopup(string title, string body, PopupViewDelegate viewDelegate = null, bool useTwoButton = false, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kAlert);
		// Depth is the list count before this popup is added: with two popups open, the new one
		// gets depth 2.
		iUIPopUp.SetDepth(m_popupList.Count);
		UIAlertPopup uIAlertPopup = iUIPopUp as UIAlertPopup;
		uIAlertPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIAlertPopup.DrawPopup(title, body, false, CostType.kGold, 0.0, 0, useTwoButton, false);
		uIAlertPopup.SetDisplayAD();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Same flow as the plain alert, with the custom button labels applied after DrawPopup has run.
	/// </summary>
	public void DisplayAlertPopup(string title, string body, string okayButtonText, string cancelButtonText, PopupViewDelegate viewDelegate = null, bool useTwoButton = false, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kAlert);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIAlertPopup uIAlertPopup = iUIPopUp as UIAlertPopup;
		uIAlertPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIAlertPopup.DrawPopup(title, body, false, CostType.kGold, 0.0, 0, useTwoButton, false);
		uIAlertPopup.SetButtonText(okayButtonText, cancelButtonText);
		uIAlertPopup.SetDisplayAD();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Reward variant: passes true as DrawPopup's third argument along with the cost type, amount
	/// and option. It is the only alert overload that forwards autoClose.
	/// </summary>
	public void DisplayAlertPopup(string title, string body, CostType rewardType, double amount, int option = 0, PopupViewDelegate viewDelegate = null, bool useTwoButton = false, bool ignoreESCKey = false, bool autoClose = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kAlert);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIAlertPopup uIAlertPopup = iUIPopUp as UIAlertPopup;
		uIAlertPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIAlertPopup.DrawPopup(title, body, true, rewardType, amount, option, useTwoButton, autoClose);
		uIAlertPopup.SetDisplayAD();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// The caller's delegate is passed as given with no null fallback, and ignoreESCKey is left at
	/// its default.
	/// </summary>
	public void DisplayDungeonClearPopup(CostType rewardType, double amount, PopupViewDelegate viewDelegate)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kDungeonClear);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIDungeonClearPopup uIDungeonClearPopup = iUIPopUp as UIDungeonClearPopup;
		uIDungeonClearPopup.SetViewDelegate(viewDelegate);
		uIDungeonClearPopup.DrawPopup(rewardType, amount);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Draws from table target data instead of a cost type and amount; the delegate handling
	/// matches the overload above.
	/// </summary>
	public void DisplayDungeonClearPopup(RandomTableTargetData targetData, PopupViewDelegate viewDelegate)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kDungeonClear);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIDungeonClearPopup uIDungeonClearPopup = iUIPopUp as UIDungeonClearPopup;
		uIDungeonClearPopup.SetViewDelegate(viewDelegate);
		uIDungeonClearPopup.DrawPopup(targetData);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// ignoreESCKey is fixed to false here, whatever the caller wants.
	/// </summary>
	public void DisplayMonsterAttackEndPopup(int current, int best, PopupViewDelegate viewDelegate = null)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kMonsterAttackEnd);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIMonsterAttackEndPopup uIMonsterAttackEndPopup = iUIPopUp as UIMonsterAttackEndPopup;
		uIMonsterAttackEndPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), false);
		uIMonsterAttackEndPopup.DrawPopup(current, best);
		addPopup(iUIPopUp);
	}

	public void DisplayPetWarResultPopup(bool victory, int resultValue, int adjustValue, PopupViewDelegate viewDelegate = null)
	{
		// Result values go to DrawPopup unchanged; ESC handling is fixed the same way as the
		// monster attack popup.
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPetWarResult);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPetWarResultPopup uIPetWarResultPopup = iUIPopUp as UIPetWarResultPopup;
		uIPetWarResultPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), false);
		uIPetWarResultPopup.DrawPopup(victory, resultValue, adjustValue);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Same as the plain alert except that SetDisplayAD is never called.
	/// </summary>
	public void DisplayNoADAlertPopup(string title, string body, PopupViewDelegate viewDelegate = null, bool useTwoButton = false, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kAlert);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIAlertPopup uIAlertPopup = iUIPopUp as UIAlertPopup;
		uIAlertPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIAlertPopup.DrawPopup(title, body, false, CostType.kGold, 0.0, 0, useTwoButton, false);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// All reward and cost settings go straight to DrawPopup without any checks here.
	/// </summary>
	public void DisplaySellPopup(string title, string body, bool enableRewardObject, CostType type, double cost, bool enableCostButton, CostType costButtonType, double costButtonCost, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kSell);
		iUIPopUp.SetDepth(m_popupList.Count);
		UISellPopup uISellPopup = iUIPopUp as UISellPopup;
		uISellPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uISellPopup.DrawPopup(title, body, enableRewardObject, type, cost, enableCostButton, costButtonType, costButtonCost);
		addPopup(iUIPopUp);
	}

	public void DisplayReincarnationPopup(PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kReincarnation);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIReincarnation uIReincarnation = iUIPopUp as UIReincarnation;
		uIReincarnation.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIReincarnation.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayUserInformationPopup(PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kUserInformation);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIUserInformationPopup uIUserInformationPopup = iUIPopUp as UIUserInformationPopup;
		uIUserInformationPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIUserInformationPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayChangeCharacterPopup(PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kChangeCharacter);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIChangeCharacterPopup uIChangeCharacterPopup = iUIPopUp as UIChangeCharacterPopup;
		uIChangeCharacterPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIChangeCharacterPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplaySelectFirstCharacterPopup(PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kSelectFirstCharacter);
		iUIPopUp.SetDepth(m_popupList.Count);
		UISelectFirstCharacterPopup uISelectFirstCharacterPopup = iUIPopUp as UISelectFirstCharacterPopup;
		uISelectFirstCharacterPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uISelectFirstCharacterPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayBattleFailedPopup(CostType costType, double cost, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kBattleFailed);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIBattleFailedPopup uIBattleFailedPopup = iUIPopUp as UIBattleFailedPopup;
		uIBattleFailedPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIBattleFailedPopup.DrawPopup(costType, cost);
		addPopup(iUIPopUp);
	}

	public void DisplayCollectionPopup(int tabIndex = 0, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kCollection);
		iUIPopUp.SetDepth(m_popupList.Count);
		UICollectionPopup uICollectionPopup = iUIPopUp as UICollectionPopup;
		uICollectionPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uICollectionPopup.DrawPopup(tabIndex);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// The detail popups are filled through SetPet or SetTreasure instead of DrawPopup.
	/// </summary>
	public void DisplayCollectionPetDetailPopup(PetData data, int grade, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kCollectionPetDetail);
		iUIPopUp.SetDepth(m_popupList.Count);
		UICollectionPopupPetDetailPopup uICollectionPopupPetDetailPopup = iUIPopUp as UICollectionPopupPetDetailPopup;
		uICollectionPopupPetDetailPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uICollectionPopupPetDetailPopup.SetPet(data, grade);
		addPopup(iUIPopUp);
	}

	public void DisplayCollectionTreasureDetailPopup(TreasureData data, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kCollectionTreasureDetail);
		iUIPopUp.SetDepth(m_popupList.Count);
		UICollectionPopupTreasureDetailPopup uICollectionPopupTreasureDetailPopup = iUIPopUp as UICollectionPopupTreasureDetailPopup;
		uICollectionPopupTreasureDetailPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uICollectionPopupTreasureDetailPopup.SetTreasure(data);
		addPopup(iUIPopUp);
	}

	public void DisplayMissionPopup(int tabIndex = 0, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kMission);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIMissionPopup uIMissionPopup = iUIPopUp as UIMissionPopup;
		uIMissionPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIMissionPopup.DrawPopup(tabIndex);
		addPopup(iUIPopUp);
	}

	public void DisplayGachaResultPopup(List<Pet> results, int summonId, Action<int> selectSummonId, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kGachaResult);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIGachaResultPopup uIGachaResultPopup = iUIPopUp as UIGachaResultPopup;
		uIGachaResultPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIGachaResultPopup.DrawPopup(results, summonId, selectSummonId);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Incubation reuses the kGachaResult prefab. The DrawPopup overload that takes an egg and a
	/// re-incubation callback decides the content.
	/// </summary>
	public void DisplayIncubationResultPopup(List<Pet> results, Pet egg, Action<Pet> reIncubation, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kGachaResult);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIGachaResultPopup uIGachaResultPopup = iUIPopUp as UIGachaResultPopup;
		uIGachaResultPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIGachaResultPopup.DrawPopup(results, egg, reIncubation);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Treasure version of the gacha result, sharing the prefab with the pet versions; the element
	/// type of results picks the DrawPopup overload.
	/// </summary>
	public void DisplayGachaResultPopup(List<Treasure> results, int summonId, Action<int> selectSummonId, PopupViewDelegate viewDelegate = null, bool ignoreESCKey = false)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kGachaResult);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIGachaResultPopup uIGachaResultPopup = iUIPopUp as UIGachaResultPopup;
		uIGachaResultPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), ignoreESCKey);
		uIGachaResultPopup.DrawPopup(results, summonId, selectSummonId);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// This and the other parameterless popups always get a fresh, empty delegate, so callers
	/// cannot receive their button indexes through the manager.
	/// </summary>
	public void DisplaySettingPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kSetting);
		iUIPopUp.SetDepth(m_popupList.Count);
		UISettingPopup uISettingPopup = iUIPopUp as UISettingPopup;
		uISettingPopup.SetViewDelegate(new PopupViewDelegate());
		uISettingPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayPostBoxPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPostBox);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPostBoxPopup uIPostBoxPopup = iUIPopUp as UIPostBoxPopup;
		uIPostBoxPopup.SetViewDelegate(new PopupViewDelegate());
		uIPostBoxPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// The attendance list and the current info are handed to DrawPopup as is.
	/// </summary>
	public void DisplayAttendancePopup(DSClientData.AttendanceInfoList list, DSClientData.AttendanceInfo info)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kAttendance);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIAttendancePopup uIAttendancePopup = iUIPopUp as UIAttendancePopup;
		uIAttendancePopup.SetViewDelegate(new PopupViewDelegate());
		uIAttendancePopup.DrawPopup(list, info);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// The tutorial entries go to DrawPopup in the order given.
	/// </summary>
	public void DisplayTutorialPopup(List<TutorialData> tutorials)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kTutorial);
		iUIPopUp.SetDepth(m_popupList.Count);
		UITutorialPopup uITutorialPopup = iUIPopUp as UITutorialPopup;
		uITutorialPopup.SetViewDelegate(new PopupViewDelegate());
		uITutorialPopup.DrawPopup(tutorials);
		addPopup(iUIPopUp);
	}

	public void DisplayPurchaseGameSpeedPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPurchaseGameSpeed);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPurchaseGameSpeedPopup uIPurchaseGameSpeedPopup = iUIPopUp as UIPurchaseGameSpeedPopup;
		uIPurchaseGameSpeedPopup.SetViewDelegate(new PopupViewDelegate());
		uIPurchaseGameSpeedPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayPurchaseAttackBuffPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPurchaseAttackBuff);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPurchaseAttackBuffPopup uIPurchaseAttackBuffPopup = iUIPopUp as UIPurchaseAttackBuffPopup;
		uIPurchaseAttackBuffPopup.SetViewDelegate(new PopupViewDelegate());
		uIPurchaseAttackBuffPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayPurchaseHealthBuffPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPurchaseHealthBuff);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPurchaseHealthBuffPopup uIPurchaseHealthBuffPopup = iUIPopUp as UIPurchaseHealthBuffPopup;
		uIPurchaseHealthBuffPopup.SetViewDelegate(new PopupViewDelegate());
		uIPurchaseHealthBuffPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayCouponPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kInputCoupon);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIInputCouponPopup uIInputCouponPopup = iUIPopUp as UIInputCouponPopup;
		uIInputCouponPopup.SetViewDelegate(new PopupViewDelegate());
		uIInputCouponPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayChangeDataPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kInputChangeData);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIInputChangeDataPopup uIInputChangeDataPopup = iUIPopUp as UIInputChangeDataPopup;
		uIInputChangeDataPopup.SetViewDelegate(new PopupViewDelegate());
		uIInputChangeDataPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Uses the caller's delegate with no null fallback, unlike most methods here.
	/// </summary>
	public void DisplayTermsPopup(PopupViewDelegate viewDelegate)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kTerms);
		iUIPopUp.SetDepth(m_popupList.Count);
		UITermsPopup uITermsPopup = iUIPopUp as UITermsPopup;
		uITermsPopup.SetViewDelegate(viewDelegate);
		uITermsPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	public void DisplayGameTipPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kGameTip);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIGameTipPopup uIGameTipPopup = iUIPopUp as UIGameTipPopup;
		uIGameTipPopup.SetViewDelegate(new PopupViewDelegate());
		uIGameTipPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Builds its own delegate and shows a two-button alert. When the delegate receives index 1, it
	/// opens game tab 5 and then store tab 3; other indexes add nothing. The title and body come
	/// from the gem-shortage string keys.
	/// </summary>
	public void DisplayNotEnoughCrystalPopup()
	{
		PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
		popupViewDelegate.ButtonClicked += delegate(int index)
		{
			if (index == 1)
			{
				UIGame uIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
				uIGame.Tab(5);
				UIMainStoreView mainStoreView = uIGame.GetMainStoreView();
				mainStoreView.Tab(3);
			}
		};
		// useTwoButton is true and ignoreESCKey stays false, so the back key still reaches this
		// alert.
		DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_lack"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gem_lack"), popupViewDelegate, true);
	}

	/// <summary>
	/// Calls SetViewDelegate with one argument, so ignoreESCKey keeps its default.
	/// </summary>
	public void DisplaySpecialDungeonPartyInfoPopup(PopupViewDelegate viewDelegate, bool enableOkayButton = true, string description = "")
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kSpecialDungeonPartyInfo);
		iUIPopUp.SetDepth(m_popupList.Count);
		UISpecialDungeonPartyInfoPopup uISpecialDungeonPartyInfoPopup = iUIPopUp as UISpecialDungeonPartyInfoPopup;
		uISpecialDungeonPartyInfoPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate());
		uISpecialDungeonPartyInfoPopup.DrawPopup(enableOkayButton, description);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Passes ignoreESCKey true. If the popup keeps the base OnBackPressed, the back-key search
	/// stops here without closing it, and popups beneath never get the press.
	/// </summary>
	public void DisplayCheatingDetectorPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kCheatingDetector);
		iUIPopUp.SetDepth(m_popupList.Count);
		UICheatingDetectorPopup uICheatingDetectorPopup = iUIPopUp as UICheatingDetectorPopup;
		uICheatingDetectorPopup.SetViewDelegate(new PopupViewDelegate(), true);
		uICheatingDetectorPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Same back-key lock as the cheating detector popup.
	/// </summary>
	public void DisplayUserBannedPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kUserBanned);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIUserBannedPopup uIUserBannedPopup = iUIPopUp as UIUserBannedPopup;
		uIUserBannedPopup.SetViewDelegate(new PopupViewDelegate(), true);
		uIUserBannedPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// A null delegate is replaced here, unlike in DisplayTermsPopup.
	/// </summary>
	public void DisplaySetNicknamePopup(PopupViewDelegate viewDelegate)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kInputNickname);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIInputNicknamePopup uIInputNicknamePopup = iUIPopUp as UIInputNicknamePopup;
		uIInputNicknamePopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), false);
		uIInputNicknamePopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// The player's rank and the rank table go to DrawPopup; ignoreESCKey is fixed to false.
	/// </summary>
	public void DisplayRankingRewardPopup(long myRank, ContentsRankData rankData, PopupViewDelegate viewDelegate)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kRankingReward);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIRankingRewardPopup uIRankingRewardPopup = iUIPopUp as UIRankingRewardPopup;
		uIRankingRewardPopup.SetViewDelegate((viewDelegate != null) ? viewDelegate : new PopupViewDelegate(), false);
		uIRankingRewardPopup.DrawPopup(myRank, rankData);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// The detail list and title are drawn as given, with a fresh, empty delegate.
	/// </summary>
	public void DisplayRankingRewardDetailPopup(string title, List<ContentsRankData> data)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kRankingRewardDetail);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIRankingRewardDetailPopup uIRankingRewardDetailPopup = iUIPopUp as UIRankingRewardDetailPopup;
		uIRankingRewardDetailPopup.SetViewDelegate(new PopupViewDelegate());
		uIRankingRewardDetailPopup.DrawPopup(title, data);
		addPopup(iUIPopUp);
	}

	public void DisplayPurchasePetWarTicketPopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPurchasePetWarTicket);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPurchasePetWarTicketPopup uIPurchasePetWarTicketPopup = iUIPopUp as UIPurchasePetWarTicketPopup;
		uIPurchasePetWarTicketPopup.SetViewDelegate(new PopupViewDelegate());
		uIPurchasePetWarTicketPopup.DrawPopup();
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Only the pet data is passed on; the delegate is always a fresh, empty one.
	/// </summary>
	public void DisplayPetModelPopup(PetData data)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kPetModel);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIPetModelPopup uIPetModelPopup = iUIPopUp as UIPetModelPopup;
		uIPetModelPopup.SetViewDelegate(new PopupViewDelegate());
		uIPetModelPopup.DrawPopup(data);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Selections are reported through selectedEvent given to DrawPopup, not through the view
	/// delegate, which is empty.
	/// </summary>
	public void DisplaySelectTeamBuffPopup(Action<int> selectedEvent, int currentSelectedCollectionId)
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kSelectTeamBuff);
		iUIPopUp.SetDepth(m_popupList.Count);
		UISelectTeamBuffPopup uISelectTeamBuffPopup = iUIPopUp as UISelectTeamBuffPopup;
		uISelectTeamBuffPopup.SetViewDelegate(new PopupViewDelegate());
		uISelectTeamBuffPopup.DrawPopup(selectedEvent, currentSelectedCollectionId);
		addPopup(iUIPopUp);
	}

	/// <summary>
	/// Same construction as the other parameterless popups, with a fresh, empty delegate and the
	/// default ESC setting.
	/// </summary>
	public void DisplayChangeLanguagePopup()
	{
		IUIPopUp iUIPopUp = GeneratePopup(UIPopupType.kChangeLanguage);
		iUIPopUp.SetDepth(m_popupList.Count);
		UIChangeLanguagePopup uIChangeLanguagePopup = iUIPopUp as UIChangeLanguagePopup;
		uIChangeLanguagePopup.SetViewDelegate(new PopupViewDelegate());
		uIChangeLanguagePopup.DrawPopup();
		addPopup(iUIPopUp);
	}
}
