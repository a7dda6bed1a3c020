/*
 * Shows a message popup with a title, body, optional reward display and one or two buttons, and
 * can close itself after a countdown. DrawPopup fills the texts and picks the reward view: pet,
 * treasure and passive rewards go into the result cell, looked up by the option id, and any other
 * reward type shows a sprite and a scaled amount. When auto-close is requested, the autoClose
 * coroutine writes the remaining seconds into the OK label and reports a cancel when time runs
 * out. EnablePopup and DisablePopup restart or stop that countdown, and they show or hide the
 * bottom banner.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIAlertPopup : UIPopupBase
{
	#region ForEditor
	[SerializeField]
	Text m_textTitle;
	[SerializeField]
	Text m_textBody;
	[SerializeField]
	GameObject m_objectReward;
	[SerializeField]
	Image m_imageRewardType;
	[SerializeField]
	Text m_textReward;
	[SerializeField]
	List<Sprite> m_spriteListReward;
	[SerializeField]
	GameObject m_objectCancelButton;
	[SerializeField]
	UIGachaResultCell m_resultCell;
	[SerializeField]
	ContentSizeFitter m_sizeFitter;
	[SerializeField]
	Text m_textOkayButton;
	[SerializeField]
	Text m_textCancelButton;
	#endregion
	
	bool m_autoClose = false;
	/// <summary>
	/// Seconds left in the auto-close countdown; autoClose sets this back to 10 each time it
	/// starts.
	/// </summary>
	float m_autoCloseDelay = 10f;
	bool m_displayAD = false;
	
	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kAlert;
	}

	/// <summary>
	/// DrawPopup always rewrites the cancel label, and it rewrites the OK label unless auto-close
	/// is on, so call this after DrawPopup for the labels to stay.
	/// </summary>
	public void SetButtonText (string okayButton, string cancelButton)
	{
		m_textOkayButton.text = okayButton;
		m_textCancelButton.text = cancelButton;
	}

	public void DrawPopup (string title, string body, bool enableRewardUI, CostType rewardType, double amount, int option, bool useTwoButton, bool autoClose = false)
	{
		m_autoClose = autoClose;
	
		m_textTitle.text = title;
		m_textBody.text = body;
		
		m_objectCancelButton.SetActive(useTwoButton);

		// Both reward views are hidden first, so a reused popup does not keep showing a reward
		// from an earlier call.
		m_objectReward.gameObject.SetActive(false);
		m_resultCell.gameObject.SetActive(false);
		if(enableRewardUI)
		{
			if(rewardType == CostType.kPet)
			{
				PetData petData = LogicDataManager.Instance.PetDataStorage.PetDataDict[option];
				m_resultCell.SetPetData(petData);
				m_resultCell.gameObject.SetActive(true);
			}
			else if(rewardType == CostType.kTreasure)
			{
				TreasureData treasureData = LogicDataManager.Instance.TreasureDataStorage.TreasureDataDict[option];
				m_resultCell.SetTreasureData(treasureData);
				m_resultCell.gameObject.SetActive(true);
			}
			else if(rewardType == CostType.kPassive)
			{
				PassiveData passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[option];
				m_resultCell.SetPassiveData(passiveData);
				m_resultCell.gameObject.SetActive(true);
			}
			else
			{
				// The sprite list is indexed by the enum value minus one, so a reward type whose
				// value is 1 uses element 0.
				m_imageRewardType.sprite = m_spriteListReward[(int)rewardType - 1];
				m_textReward.text = CommonLogic.ConvertScalingNumber(amount, rewardType);
				m_objectReward.gameObject.SetActive(true);
			}
		}

		// Labels come from the string bag when it is enabled; otherwise English fallbacks are
		// used.
		if(null != LogicDataManager.Instance && LogicDataManager.Instance.EnableStringBag == true)
		{
			m_textCancelButton.text = LogicDataManager.Instance.StringBagStorage.GetString("button_cancel");
		}
		else
		{
			m_textCancelButton.text = "Cancel";
		}

		if (autoClose == true)
		{
			// Coroutines are stopped and started by name, so stopping first keeps two countdowns
			// from running at once.
			StopCoroutine("autoClose");
			StartCoroutine("autoClose");
		}
		else
		{
			// With auto-close on, the coroutine writes the OK label instead, with the seconds
			// appended.
			if(null != LogicDataManager.Instance && LogicDataManager.Instance.EnableStringBag == true)
			{
				m_textOkayButton.text = LogicDataManager.Instance.StringBagStorage.GetString("button_ok");
			}
			else
			{
				m_textOkayButton.text = "OK";
			}
		}
	}

	public void SetDisplayAD ()
	{
		m_displayAD = true;
		
		ADManager.Instance.ShowBottomBanner();
	}

	public override void EnablePopup ()
	{
		// Re-enabling starts the countdown over from the full 10 seconds, because autoClose resets
		// the delay.
		if(m_autoClose == true)
		{
			StopCoroutine("autoClose");
			StartCoroutine("autoClose");
		}
		// The banner comes back only if SetDisplayAD was called, but DisablePopup hides it either
		// way.
		if(m_displayAD == true)
		{
			ADManager.Instance.ShowBottomBanner();
		}
	}
	
	public override void DisablePopup ()
	{
		if(m_autoClose == true)
		{
			StopCoroutine("autoClose");
		}
		ADManager.Instance.HideBottomBanner();
	}

	IEnumerator autoClose ()
	{
		m_autoCloseDelay = 10f;
		while(m_autoCloseDelay > 0f)
		{
			// The "n0" format rounds to a whole number, so 9.6 seconds left shows as "10".
			m_textOkayButton.text = string.Format("{0}\n({1})", LogicDataManager.Instance.StringBagStorage.GetString("button_ok"), m_autoCloseDelay.ToString("n0"));

			yield return null;

			// Unscaled time keeps the countdown running even when the game's time scale is paused.
			m_autoCloseDelay -= Time.unscaledDeltaTime;
		}
		
		// Running out of time counts as a cancel, not an OK.
		buttonClickEvent((int)ButtonType.kCancel, true);
	}
	
	/***********************************************************
	* @brief cancel button event when clicked in editor
	* @param none
	* @return none
	***********************************************************/
	public void CancelButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

		buttonClickEvent((int)ButtonType.kCancel, true);
	}

	/***********************************************************
	* @brief ok button event when clicked in editor
	* @param none
	* @return none
	***********************************************************/
	public void OkayButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		buttonClickEvent((int)ButtonType.kOk, true);
	}
}
