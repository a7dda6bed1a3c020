/*
 * Hosts the store tabs: OnEnable subscribes to tab changes and opens tab 0, and each tab change
 * re-initializes that tab's store and sets which three currencies the game UI's cost bar shows.
 * Initialize prepares the tab view and the stores up front, while the pet store is initialized
 * when its tab is chosen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIMainStoreView : MonoBehaviour {

	[SerializeField]
	TabView m_tabView;
	[SerializeField]
	UINormalStore m_normal;
	[SerializeField]
	UIPetStore m_petStore;
	[SerializeField]
	UIItemStore m_item;
	[SerializeField]
	UIBuffStore m_buff;
	[SerializeField]
	UICrystalStore m_crystal;
	[SerializeField]
	UIPackageStore m_package;

	/// <summary>
	/// Values are the tab indices compared in tabChanged.
	/// </summary>
	public enum TabType{
		Normal,
		Pet,
		Buff,
		Crystal,
		Package
	}

	public UIBuffStore GetBuffStore() {
		return m_buff;
	}

	void OnEnable() {
		m_tabView.TabChanged += tabChanged;
		m_tabView.Tab(0,false);
	}

	/// <summary>
	/// Unsubscribing stops a disabled view from reacting to tab changes.
	/// </summary>
	void OnDisable() {
		m_tabView.TabChanged -= tabChanged;
	}

	public void Initialize() {
		m_tabView.Initialize();
		m_normal.Initialize();
		m_item.Initialize();
		m_buff.Initialize();
		m_crystal.Initialize();
		m_package.Initialize();
	}

	public void TabRefresh(){
		m_tabView.Tab(m_tabView.CurrentActiveTabIndex);
	}

	public void RefreshView() {
		// CompareTo(false) is positive only when activeSelf is true, so the pet list refreshes
		// only while it is shown.
		if (0 < m_petStore.gameObject.activeSelf.CompareTo(false)) {
			m_petStore.RefreshScrollView();
		}
	}

	public bool OnBackPressed() {
		return false;
	}

	private void tabChanged(int tabIndex, bool refresh) {
		if (tabIndex == (int)TabType.Normal) {
			m_normal.Initialize();
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display (CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
		} else if (tabIndex == (int)TabType.Pet) {
			m_petStore.Initialize();
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display (CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
		} else if (tabIndex == (int)TabType.Buff) {
			// The buff tab shows soul stones where the other tabs show golden keys.
			m_buff.Initialize();
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display (CostType.kGold, CostType.kSoulStone, CostType.kCrystal);
		} else if (tabIndex == (int)TabType.Crystal) {
			m_crystal.Initialize();
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display (CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
		} else if (tabIndex == (int)TabType.Package) {
			m_package.Initialize();
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display (CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
		}
	}

	public void Tab(int index){
		m_tabView.Tab(index,false);
	}
}
