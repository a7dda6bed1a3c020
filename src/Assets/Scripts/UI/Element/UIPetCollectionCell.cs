/*
 * Shows one collection entry: a portrait for each member pet, grayed out when not yet owned, the
 * reward icon and amount, and either a collected label or a collect button. The button is fully
 * opaque only when every member is owned. Clicks play a sound and then pass this row's index and
 * GameObject to the callbacks set by SetClickEvent, while portrait clicks open a detail popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System;

public class UIPetCollectionCell : MonoBehaviour
{
	[SerializeField]
	private List<UIPetSimpleListCell> m_petCellList;

	[SerializeField]
	private CanvasGroup m_canvasGroupCollectButton;

	[SerializeField]
	private Button m_buttonCollect;

	[SerializeField]
	private Image m_imageReward;

	[SerializeField]
	private List<Sprite> m_spriteListReward;

	[SerializeField]
	private Text m_textCollectRewardAmount;

	[SerializeField]
	private Text m_textCollected;

	[SerializeField]
	private Material m_materialGrayscale;

	private int m_index;

	private CollectionData m_currentCollectionData;

	private Action<int, GameObject> m_collectButtonEvent;
	private Action<int, GameObject> m_passiveButtonEvent;

	/// <summary>
	/// petCollections holds one owned flag per pet, in the same order as the collection's pet_ids.
	/// Cells beyond the collection's pet count are hidden.
	/// </summary>
	public void SetPet(int index, int petCollectionId, List<bool> petCollections, bool isCollected)
	{
		m_index = index;
		m_currentCollectionData = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict[petCollectionId];
		for (var i = 0; i < m_petCellList.Count; ++i)
		{
			if (i < m_currentCollectionData.pet_ids.Count)
			{
				var data = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[m_currentCollectionData.pet_ids[i]];

				m_petCellList[i].SetPetInfo(m_currentCollectionData.pet_ids[i], 0, data.base_grade);
                // A null material restores the default look for pets the player owns.
                m_petCellList[i].SetUIMaterial(petCollections[i] ? null : m_materialGrayscale);
				m_petCellList[i].gameObject.SetActive(true);
			}
			else
				m_petCellList[i].gameObject.SetActive(false);
		}

		// reward_type is 1-based into m_spriteListReward. A value of 0 or one past the list's end
		// hides the reward icon.
		if (m_currentCollectionData.reward_type > 0 &&
			m_currentCollectionData.reward_type < m_spriteListReward.Count + 1)
			CommonLogic.EnableSprite(m_imageReward, m_spriteListReward[m_currentCollectionData.reward_type - 1]);
		else
			CommonLogic.DisableSprite(m_imageReward);

		if (isCollected)
		{
			m_textCollected.gameObject.SetActive(true);
			m_canvasGroupCollectButton.gameObject.SetActive(false);
		}
		else
		{
			m_textCollected.gameObject.SetActive(false);
			m_canvasGroupCollectButton.gameObject.SetActive(true);

			// When the collection is incomplete, the collect button stays visible but is dimmed to
			// 75% opacity rather than hidden.
			if (petCollections.TrueForAll(x => x))
				m_canvasGroupCollectButton.alpha = 1f;
			else
				m_canvasGroupCollectButton.alpha = 0.75f;
		}
        m_textCollectRewardAmount.text = CommonLogic.ConvertScalingNumber(m_currentCollectionData.reward_cost);
	}

	public void SetClickEvent(Action<int, GameObject> collectButtonEvent, Action<int, GameObject> passiveButtonEvent)
	{
		m_collectButtonEvent = collectButtonEvent;
		m_passiveButtonEvent = passiveButtonEvent;
	}

	public void OnClickCollectButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		if (m_collectButtonEvent != null)
			m_collectButtonEvent(m_index, this.gameObject);
	}

	public void OnClickPassiveButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		if (m_passiveButtonEvent != null)
			m_passiveButtonEvent(m_index, this.gameObject);
	}

	/// <summary>
	/// index is a position in the collection's pet_ids, and the popup shows that pet at its base
	/// grade.
	/// </summary>
	public void OnClickPetPortrait(int index)
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		var petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[m_currentCollectionData.pet_ids[index]];
		TMonoSingleton<UIManager>.Instance.PopupController.DisplayCollectionPetDetailPopup(petData, petData.base_grade);
	}
}
