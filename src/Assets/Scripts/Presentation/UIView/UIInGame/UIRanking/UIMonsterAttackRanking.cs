/*
 * Shows the monster attack season ranking. It has a recycled scroll list of ranked users, the
 * player's own rank, score and reward band, a pet party panel for a tapped row, and a countdown to
 * the next reset. Initialize must run first: it pulls the ranking list, hooks updateCell into the
 * scroll rect, caches the time unit strings and requests the player's own entry, whose callback
 * feeds SetMyScore. Tapping a row calls onClickPetPartyButton, which moves and fills the one
 * shared pet panel; scrolling or tapping the same row closes it through closePetPartyUI. The
 * countdown coroutine runs only while the object is enabled.
 */
using SPASProtocol;
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMonsterAttackRanking : MonoBehaviour
{
	#region CONSTRUCTORS

	#endregion

	#region METHODS
	public void Initialize() {

		// A null list is allowed here; the total count below falls back to zero for it.
		m_rankingInfos = TMonoSingleton<UserManager>.Instance.userRanking.ServerRankingInfoDict["monsterattack_season2"];

		m_scrollRect.SetUpdateCellEvent(updateCell);
		m_scrollRect.prefabName = "StageRanking Cell";
		m_scrollRect.totalCount = m_rankingInfos == null ? 0 : m_rankingInfos.Count;

		// UI Desc
		m_textScoreName.text = LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_rank_killmonster");

		// Hides any panel left open and sets the selected index to -1, so the first tap on any row
		// opens the panel.
		closePetPartyUI();

		// Cached once, so the countdown coroutine reuses these strings instead of looking them up
		// every frame.
		remainigTimeString = LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_rank_resettime");
		days = LogicDataManager.Instance.StringBagStorage.GetString("ui_days");
		hours = LogicDataManager.Instance.StringBagStorage.GetString("ui_hours");
		minutes = LogicDataManager.Instance.StringBagStorage.GetString("ui_minutes");
		seconds = LogicDataManager.Instance.StringBagStorage.GetString("ui_seconds");

		// 내 랭킹 설정 부분
		TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("monsterattack_season2", myRankingInfo => {

			long totalUsers = TMonoSingleton<UserManager>.Instance.userRanking.ServerRankingLengthDict["monsterattack_season2"];
			// With no entry of their own, the player is shown as rank 0 and score 0, which
			// SetMyScore prints as "-".
			if (myRankingInfo == null) {
				SetMyScore(0, 0, totalUsers);
			}
			else {
				SetMyScore(myRankingInfo.Rank, myRankingInfo.Score, totalUsers);
			}
		});

		RefillCells(0);
	}

	public void SetMyScore(long myRank, double score, long totalUsers) {
		// Rank 0 means unranked and prints "-".
		m_textMyRanking.text = $"{LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_rank")} : {(myRank == 0 ? "-" : myRank.ToString())}";

		// The format "0" rounds to a whole number, so a score of 1234.6 prints as 1235; a score of
		// exactly 0 prints "-".
		m_textMyScore.text = $"{LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_rank_killmonster")} : {(score == 0 ? "-" : score.ToString("0"))}";

		// Picks the reward band for this rank from the table entry keyed 2, the same entry the
		// reward detail popup receives. A null result means the rank falls in no band.
		ContentsRankData contentsRankData = CommonLogic.GetRankingReward(myRank, totalUsers, LogicDataManager.Instance.ContentsRankDataStorage.ContentsRankDataDict[2]);

		// 보상 정보 표시
		if (!(contentsRankData is null)) {  // null 아니면 내 순위가 속한 구간 있을 때
			List<PackageTableTargetData> packageTableTargetDataList = LogicDataManager.Instance.PackageTableDataStorage.PackageTableDataDict[contentsRankData.rank_reward].packageTableTargetList;

			// Slots are filled in order and the rest are hidden. With 3 slots and 2 package
			// targets, slots 0 and 1 show rewards and slot 2 is hidden. Targets beyond the last
			// slot are not shown.
			for (int i = 0; i < m_rankingRewardList.Count; ++i) {
				if (i < packageTableTargetDataList.Count) {
					m_rankingRewardList[i].SetReward((CostType)packageTableTargetDataList[i].type, packageTableTargetDataList[i].count, packageTableTargetDataList[i].id);
					m_rankingRewardList[i].gameObject.SetActive(true);
				}
				else {
					m_rankingRewardList[i].gameObject.SetActive(false);
				}
			}
		}
		else {  // null 이면 비표시 처리 해주는 부분
			for (int i = 0; i < m_rankingRewardList.Count; ++i) {
				m_rankingRewardList[i].gameObject.SetActive(false);
			}
		}
	}

	public void RefreshCells() {
		m_scrollRect.RefreshCells();
	}

	public void RefillCells(int startIndex = 0) {
		m_scrollRect.RefillCells(startIndex);
	}

	private void updateCell(GameObject cellObject, int index) {
		// Skips any index the scroll rect asks for past the end of the list.
		if (index < m_rankingInfos .Count) {
			UIStageRankingCell cell = cellObject.GetComponent<UIStageRankingCell>();
			// Passes the same two ranking type keys that onClickPetPartyButton searches for this
			// user's data.
			cell.SetUser(index, m_rankingInfos[index], "monsterattackrankingtype_season2", "defaultrankingtype_season2");
			cell.SetButtonEvent(onClickPetPartyButton);
		}
	}

	private void onClickPetPartyButton(int index, GameObject cellObject) {
		// Stops scroll inertia. Any further vertical change that reaches OnScrollScrollRect would
		// close the panel that was just opened.
		m_scrollRect.StopMovement();

		// 파티완료 버튼과 선택된 셀이라면
		if (m_currentSelectedPetPartyIndex == index) {
			// A second tap on the row that is already open acts as a toggle and closes the panel.
			closePetPartyUI();
		}
		// 선택안된 셀이면
		else {
			// 펫 정보창 위치 Y만 이동
			Vector3 position = m_rectTransformPetParty.position;
			Vector3 cellPosition = cellObject.transform.position;
			// Only Y follows the tapped row; X and Z keep the panel's own position.
			position.y = cellPosition.y;

			m_rectTransformPetParty.position = position;
			m_currentSelectedPetPartyIndex = index;
			// User data is searched under the season ranking type first, and under the default
			// type only when that returns null.
			OtherUserServerDataInfo otherUserServerDataInfo = TMonoSingleton<UserManager>.Instance.userRanking.FindUserDataInfo("monsterattackrankingtype_season2", m_rankingInfos[index].UserID);
			// If neither lookup finds the user, no slots are refilled and the panel is not
			// activated here.
			if (otherUserServerDataInfo == null) {
				otherUserServerDataInfo = TMonoSingleton<UserManager>.Instance.userRanking.FindUserDataInfo("defaultrankingtype_season2", m_rankingInfos[index].UserID);
				// 펫 정보 갱신
				if (otherUserServerDataInfo != null) {
					// Both slot lists are read with the same index, so the empty-slot list must be
					// at least as long as the pet slot list. A user with 2 pets shown on 4 slots
					// gets 2 filled slots and 2 empty markers.
					for (int i = 0; i < m_simplePetSlotList.Count; ++i) {
						if (i < otherUserServerDataInfo.decodedData.petInfos.Count) {
							m_simplePetSlotList[i].SetPetInfo(otherUserServerDataInfo.decodedData.petInfos[i].dataId, otherUserServerDataInfo.decodedData.petInfos[i].level, otherUserServerDataInfo.decodedData.petInfos[i].grade);
							m_simplePetSlotList[i].gameObject.SetActive(true);
							m_objectListEmptyPetPartySlot[i].gameObject.SetActive(false);
						}
						else {
							m_simplePetSlotList[i].gameObject.SetActive(false);
							m_objectListEmptyPetPartySlot[i].gameObject.SetActive(true);
						}
					}
					m_rectTransformPetParty.gameObject.SetActive(true);
				}
			}
			else {
				// 펫 정보 갱신
				for (int i = 0; i < m_simplePetSlotList.Count; ++i) {
					// The fill matches the fallback branch: each pet gets a filled slot with its
					// empty marker hidden, and the remaining slots show only the marker.
					if (i < otherUserServerDataInfo.decodedData.petInfos.Count) {
						m_simplePetSlotList[i].SetPetInfo(otherUserServerDataInfo.decodedData.petInfos[i].dataId, otherUserServerDataInfo.decodedData.petInfos[i].level, otherUserServerDataInfo.decodedData.petInfos[i].grade);
						m_simplePetSlotList[i].gameObject.SetActive(true);
						m_objectListEmptyPetPartySlot[i].gameObject.SetActive(false);
					}
					else {
						m_simplePetSlotList[i].gameObject.SetActive(false);
						m_objectListEmptyPetPartySlot[i].gameObject.SetActive(true);
					}
				}
				m_rectTransformPetParty.gameObject.SetActive(true);
			}
		}
	}

	public void OnScrollScrollRect(Vector2 v2) {
		// Only vertical movement closes the panel. A change in X alone leaves it open and is not
		// stored.
		if (m_beforeScrollRect.y != v2.y) {
			m_beforeScrollRect = v2;
			closePetPartyUI();
		}
	}

	private void closePetPartyUI() {
		// -1 matches no row index, so the next tap always takes the opening branch.
		m_currentSelectedPetPartyIndex = -1;
		if (m_rectTransformPetParty.gameObject.activeSelf) {
			m_rectTransformPetParty.gameObject.SetActive(false);
		}
	}

	public void OnClickRewardDetailButton() {
		// 버튼 사운드 하나 재생 해줌
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardDetailPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_rank_dayrewardget"), LogicDataManager.Instance.ContentsRankDataStorage.ContentsRankDataDict[2]);
	}

	private void OnEnable() {
		// Stopping before starting keeps only one countdown running when OnEnable fires again.
		StopCoroutine("remainingRankingResetTimer");
		StartCoroutine("remainingRankingResetTimer");
	}

	private void OnDisable() {
		StopCoroutine("remainingRankingResetTimer");
	}

	private IEnumerator remainingRankingResetTimer() {
		// The next reset is one day after the previous reset time. It is fixed when the coroutine
		// starts and not recomputed while it runs.
		DateTime nextRankingResetTime = TMonoSingleton<ClientTimeManager>.Instance.GetBeforeRankingResetTime(ContentsType.kMonsterAttack).AddDays(1);

		while (true) {
			TimeSpan remainingTime = nextRankingResetTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			// Only the largest units are shown. For example, 1 day 5 hours prints just 1 with the
			// day unit, 2 hours 0 minutes prints hours alone, and 3 minutes 20 seconds prints
			// minutes and seconds.
			if (remainingTime.TotalDays >= 1) {
				m_textRemainingRankingResetTime.text = $"{remainigTimeString} : {remainingTime.Days}{days}";
			}
			else if (remainingTime.TotalHours >= 1) {
				if (remainingTime.Minutes >= 1) {
					m_textRemainingRankingResetTime.text = $"{remainigTimeString} : {remainingTime.Hours}{hours} {remainingTime.Minutes}{minutes}";
				}
				else {
					m_textRemainingRankingResetTime.text = $"{remainigTimeString} : {remainingTime.Hours}{hours}";
				}
			}
			else if (remainingTime.TotalMinutes >= 1) {
				if (remainingTime.Seconds >= 1) {
					m_textRemainingRankingResetTime.text = $"{remainigTimeString} : {remainingTime.Minutes}{minutes} {remainingTime.Seconds}{seconds}";
				}
				else {
					m_textRemainingRankingResetTime.text = $"{remainigTimeString} : {remainingTime.Minutes}{minutes}";
				}
			}
			else {
				m_textRemainingRankingResetTime.text = $"{remainigTimeString} : {remainingTime.Seconds}{seconds}";
			}

			// The text is rebuilt once per frame.
			yield return null;
		}
	}

	#endregion

	#region FIELD
	[SerializeField]
	private RectTransform m_rectTransformPetParty = null;

	[SerializeField]
	private List<GameObject> m_objectListEmptyPetPartySlot = null;

	[SerializeField]
	private List<UIPetSimpleListCell> m_simplePetSlotList = null;

	[SerializeField]
	private LoopVerticalScrollRect m_scrollRect = null;

	[SerializeField]
	private Text m_textMyRanking = null;

	[SerializeField]
	private Text m_textMyScore = null;

	[SerializeField]
	private List<UIRankingReward> m_rankingRewardList = null;

	[SerializeField]
	private Text m_textScoreName = null;

	[SerializeField]
	private Text m_textRemainingRankingResetTime = null;

	private List<RankingInfo> m_rankingInfos = null;
	/// <summary>
	/// Row index whose pet panel is open, or -1 after closePetPartyUI.
	/// </summary>
	private int m_currentSelectedPetPartyIndex;

	// Desc
	private string remainigTimeString;
	private string days;
	private string hours;
	private string minutes;
	private string seconds;

	/// <summary>
	/// Last scroll value whose Y differed from the one before, compared in OnScrollScrollRect.
	/// </summary>
	private Vector2 m_beforeScrollRect = Vector2.zero;
	#endregion
}
