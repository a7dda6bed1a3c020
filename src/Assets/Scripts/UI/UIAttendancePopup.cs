/*
 * Shows the reward days for one attendance entry and lets the player claim a reward into the local
 * mailbox. DrawPopup stores the list and the entry, looks up the attendance data by the entry's
 * id, and connects the looping scroll view to updateCell. updateCell builds each row from the
 * received count and from whether the last check came before today's reset. A claim in
 * cellSelected saves a mail post, raises the count, stamps the check time, saves the list, redraws
 * the rows and shows a confirmation alert. RefillCells and RefreshCells read the stored data, so
 * DrawPopup has to run before them.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIAttendancePopup : UIPopupBase
{
	#region ForEditor
	[SerializeField]
	LoopVerticalScrollRect 	m_scrollRect;

	[SerializeField]
	Text		m_textTitle;
	[SerializeField]
	Text		m_textDescription;

	[SerializeField]
	Sprite		m_spriteBackground1;
	[SerializeField]
	Sprite		m_spriteBackground2;
	#endregion
	
	/// <summary>
	/// The whole list is saved after a claim, so the claim is stored only if m_info is one of its
	/// entries.
	/// </summary>
	DSClientData.AttendanceInfoList m_list;
	DSClientData.AttendanceInfo 	m_info;
	AttendanceData					m_data;
	
	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kAttendance;
	}
	
	public override void EnablePopup ()
	{
		ADManager.Instance.ShowBottomBanner();
	}
	
	public override void DisablePopup ()
	{
		ADManager.Instance.HideBottomBanner();
	}
	
	public void DrawPopup (DSClientData.AttendanceInfoList list, DSClientData.AttendanceInfo info)
	{
		m_list = list;
		m_info = info;
		
		m_data = LogicDataManager.Instance.AttendanceDataStorage.AttendanceDataDict[info.id];

		m_textTitle.text = LogicDataManager.Instance.StringBagStorage.GetString(m_data.name);
		// The localized description is used as a format string, with the reset hour offset as its
		// {0}.
		m_textDescription.text = string.Format(LogicDataManager.Instance.StringBagStorage.GetString(m_data.desc), ClientTimeManager.Instance.ResetTimeUTCParallaxHours);
		
		m_scrollRect.prefabName = "Attendance Cell";
		
		// There is one row for each reward entry.
		m_scrollRect.totalCount = m_data.attendance_reward.Count;
		m_scrollRect.SetUpdateCellEvent(updateCell);
	}
	
	public void RefillCells ()
	{
		m_scrollRect.totalCount = m_data.attendance_reward.Count;
		
		// Rebuilds the rows starting from index 0, while RefreshCells redraws the rows already
		// shown.
		m_scrollRect.RefillCells(0);
	}
	
	public void RefreshCells ()
	{
		m_scrollRect.totalCount = m_data.attendance_reward.Count;

		m_scrollRect.RefreshCells();
	}

	void updateCell (GameObject cellObject, int index)
	{
		UIAttendanceCell cell = cellObject.GetComponent<UIAttendanceCell>();

		cell.SetSelectedEvent(cellSelected);
		// Backgrounds alternate: odd indexes use the second sprite and even indexes the first, so
		// index 3 uses background 2.
		cell.SetBackgroundSprite(index % 2 != 0 ? m_spriteBackground2 : m_spriteBackground1);
		// The last argument is true when nothing has been claimed since today's reset, which means
		// a claim is still open today.
		cell.SetAttendanceRewardData(index, m_data.attendance_reward[index], m_info.receivedCount, m_info.lastCheckTime < ClientTimeManager.Instance.TodayResetTime);
	}

	void cellSelected (int index)
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		MailData mailData = LogicDataManager.Instance.MailDataStorage.MailDataDict[m_data.mail_type];
		
		AttendanceRewardData rewardData = m_data.attendance_reward[index];
		
		DSClientData.PostInfo postInfo = new DSClientData.PostInfo();
		postInfo.titleKey = mailData.name;
		postInfo.messageKey = mailData.desc;
		postInfo.rewardInfo = new DSClientData.PostRewardInfo();
		postInfo.rewardInfo.id = rewardData.reward_id;
		postInfo.rewardInfo.costType = rewardData.reward_type;
		postInfo.rewardInfo.amount = rewardData.reward_count;
		// The post expires time_limit seconds after the current UTC time.
		postInfo.expiredTime = ClientTimeManager.Instance.UtcTime.AddSeconds(mailData.time_limit);
		
		// The saved posts are loaded, added to and saved again, so existing mail is kept.
		DSClientData.PostInfoList postInfoList = ClientSaveData.LoadPostInfoList();
		postInfoList.postInfoList.Add(postInfo);
		ClientSaveData.SavePostInfoList(postInfoList);
		
		(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage(true);
		
		
		//update view data
		m_info.receivedCount++;
		m_info.lastCheckTime = ClientTimeManager.Instance.UtcTime;
		
		ClientSaveData.SaveAttendanceInfoList(m_list);

		RefreshCells();

		// The confirmation text comes from the name and popup keys of mail data entry 1.
		MailData messageData = LogicDataManager.Instance.MailDataStorage.MailDataDict[1];
		UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString(messageData.name), LogicDataManager.Instance.StringBagStorage.GetString(messageData.popup), null);
	}

	public void CancelButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

		buttonClickEvent((int)ButtonType.kCancel, true);
	}

	/// <summary>
	/// Before closing, the game screen's settings badge is lit if today's attendance is still
	/// unclaimed.
	/// </summary>
	protected override void buttonClickEvent (int index, bool destroy = true)
	{
		(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewSettingImage(m_info.lastCheckTime < ClientTimeManager.Instance.TodayResetTime);
		
		base.buttonClickEvent(index, destroy);
	}

	public void OkayButtonClicked ()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip (AudioClipType.bt_activeSkill));

		buttonClickEvent((int)ButtonType.kOk, true);
	}
}
