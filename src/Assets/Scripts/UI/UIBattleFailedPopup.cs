/*
 * Shown when a battle is lost; it offers a paid revive, reincarnation, or giving up, and a
 * countdown gives up for the player. DrawPopup reads the countdown length from global data, sets
 * up or hides the revive cost button, and shows reincarnation only past a minimum stage in the
 * normal dungeon. The closeTimer coroutine counts down in unscaled time and then acts as if cancel
 * were pressed. Enable and Disable resume or pause that timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIBattleFailedPopup : UIPopupBase
{
	#region ForEditor
	[SerializeField]
	CostButton m_costButton;

	[SerializeField]
	Text m_textTimer;
	
	[SerializeField]
	Button m_reincarnationButton;
	
	CostType m_costType;
	double m_cost;

	/// <summary>
	/// The default is replaced in DrawPopup by the global auto_revive_time.
	/// </summary>
	double m_closeDelay = 10f;
	#endregion
	
	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kBattleFailed;
	}
	
	public void DrawPopup (CostType type, double cost)
	{
		m_closeDelay = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.auto_revive_time;
		
		m_costType = type;
		m_cost = cost;
		// If the cost type is free crystal, the revive button is hidden completely.
		if(type == CostType.kFreeCrystal)
		{
			m_costButton.gameObject.SetActive(false);
		}
		else
		{
			m_costButton.SetName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_revival"));
			m_costButton.SetButton(OkayButtonClicked);
			m_costButton.SetCost(type, cost);
			m_costButton.gameObject.SetActive(true);
		}
		

		int stage = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;
		DungeonType dungeonType = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType();
		// The check is strictly greater than: with a minimum of 30, stage 30 hides the button and
		// stage 31 shows it.
		this.m_reincarnationButton.gameObject.SetActive(stage > LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_min_stage && dungeonType == DungeonType.kNormal);
		
		StopCoroutine("closeTimer");
		StartCoroutine("closeTimer");
	}
	
	IEnumerator closeTimer ()
	{
		while(true)
		{
			// The label shows the time before this frame's subtraction, and the subtraction uses
			// unscaled time.
			m_textTimer.text = string.Format("({0}{1})", m_closeDelay.ToString("n0"), LogicDataManager.Instance.StringBagStorage.GetString("ui_seconds"));
			
			m_closeDelay -= Time.unscaledDeltaTime;
			
			yield return null;
			
			if(m_closeDelay <= 0)
			{
				CancelButtonClicked();
				
				yield break;
			}
		}
	}
	
	public void CancelButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		buttonClickEvent((int)ButtonType.kCancel, true);
	}
	
	/// <summary>
	/// Opens the reincarnation popup, and its button 1 is passed on from this popup as button index
	/// 2.
	/// </summary>
	public void OnClickReincarnationButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
		popupViewDelegate.ButtonClicked += delegate (int index) {
			if(index == 1){
                this.buttonClickEvent(2);
            }
        };
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayReincarnationPopup(popupViewDelegate, false);
    }

	/// <summary>
	/// The delay is not reset here, so after being disabled the countdown picks up from the time
	/// that was left.
	/// </summary>
	public override void EnablePopup ()
	{
		StopCoroutine("closeTimer");
		StartCoroutine("closeTimer");
	}
	
	public override void DisablePopup ()
	{
		StopCoroutine("closeTimer");
	}
	
	public void OkayButtonClicked ()
	{
		// This only checks that the player can afford the cost; nothing is deducted here, and a
		// shortfall only shows a tooltip.
		if(TMonoSingleton<UserManager>.Instance.IsEnoughCost(m_costType, m_cost) == true)
		{
			buttonClickEvent((int)ButtonType.kOk, true);
		}
		else
		{
			TooltipTextComponent.PlayCostNotEnoughMessage(m_costType);
		}
	}
}
