/*
 * Lets the player choose, from pets with the same id and grade as an upgrade target, which ones
 * fill a fixed number of material slots. Initialize records the target and slot count, collects
 * party-held pet ids to exclude, copies the caller's materials into a slot array and builds the
 * list and slot row. Tapping a list pet writes it into the active slot, and tapping a slot makes
 * that slot active. The slot array drives both the slot row and the list's selected marks, and
 * Save hands the rebuilt material list to the upgrade view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIPetSelectMaterial : MonoBehaviour
{
	[SerializeField]
	private LoopVerticalScrollRect m_scrollRect;

	[SerializeField]
	private GameObject m_objectEmptyView;

	[SerializeField]
	private List<UIPetSimpleListCell> m_currentPartyMembers;

	[SerializeField]
	private UIPetUpgradeView m_upgradeView;

	/// <summary>
	/// One instance id per material slot, with 0 meaning empty; its length is the materialCount
	/// passed to Initialize.
	/// </summary>
	private ulong[] m_currentMaterialInstanceIds;

	private List<ulong> m_equippedPetInstanceIds;

	private List<Pet> m_currentPetList;

	private Pet m_target;

	/// <summary>
	/// This is the same list object the caller passed to Initialize, so each rebuild in
	/// updateSelectedPartyUI also changes the caller's list.
	/// </summary>
	private List<Pet> m_selectedMaterials;

	private int m_materialCount;

	/// <summary>
	/// Index of the slot that a tapped list pet is written into; Initialize resets it to 0.
	/// </summary>
	private int selectedPartyIndex;

	public void Display(bool display)
	{
		base.gameObject.SetActive(display);
	}

	public void Initialize(Pet target, List<Pet> materials, int materialCount)
	{
		selectedPartyIndex = 0;
		m_target = target;
		m_materialCount = materialCount;
		m_equippedPetInstanceIds = new List<ulong>();
		// Position 0 of each party member's creature list and zero ids are skipped; the remaining
		// ids are filtered out of the candidate list.
		foreach (PartyMemberData value in TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers.Values)
		{
			for (int i = 0; i < value.creatureIds.Count; i++)
			{
				if (i != 0 && value.creatureIds[i] != 0)
				{
					m_equippedPetInstanceIds.Add(value.creatureIds[i]);
				}
			}
		}
		// Slots past materials.Count stay 0, so they start empty.
		m_currentMaterialInstanceIds = new ulong[materialCount];
		m_selectedMaterials = materials;
		for (int j = 0; j < materials.Count; j++)
		{
			m_currentMaterialInstanceIds[j] = materials[j].instanceId;
		}
		m_scrollRect.SetUpdateCellEvent(updateCell);
		m_scrollRect.prefabName = "Pet Cell";
		RefillCells();
		updateSelectedPartyUI();
	}

	public void RefreshCells()
	{
		// Candidates share the target's id and grade, are not the target itself, and are not
		// party-held; for example, a target with id 7 and grade 3 accepts another id 7, grade 3
		// pet but not one of grade 4. This calls the scroll rect's RefreshCells, while RefillCells
		// below calls RefillCells(0).
		m_currentPetList = TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) => m_target.id == x.id && m_target.instanceId != x.instanceId && m_target.grade == x.grade && !m_equippedPetInstanceIds.Contains(x.instanceId));
		m_scrollRect.totalCount = m_currentPetList.Count;
		if (m_scrollRect.totalCount > 0)
		{
			m_scrollRect.gameObject.SetActive(true);
			m_objectEmptyView.SetActive(false);
			m_scrollRect.RefreshCells();
		}
		else
		{
			m_scrollRect.gameObject.SetActive(false);
			m_objectEmptyView.SetActive(true);
		}
	}

	public void RefillCells()
	{
		m_currentPetList = TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll(delegate(Pet x)
		{
			bool result = m_target.id == x.id && m_target.instanceId != x.instanceId && m_target.grade == x.grade && !m_equippedPetInstanceIds.Contains(x.instanceId);
			return result;
		});
		m_scrollRect.totalCount = m_currentPetList.Count;
		if (m_scrollRect.totalCount > 0)
		{
			m_scrollRect.gameObject.SetActive(true);
			m_objectEmptyView.SetActive(false);
			m_scrollRect.RefillCells(0);
		}
		else
		{
			m_scrollRect.gameObject.SetActive(false);
			m_objectEmptyView.SetActive(true);
		}
	}

	private void updateCell(GameObject cellObject, int index)
	{
		UIPetSimpleListCell component = cellObject.GetComponent<UIPetSimpleListCell>();
		component.SetClickEvent(selected_PetCells);
		// The selected mark shows when the pet's instance id is already in a slot.
		component.SetPet(m_currentPetList[index], m_currentMaterialInstanceIds.Contains(m_currentPetList[index].instanceId), 100f, false);
	}

	private void selected_PetCells(Pet pet)
	{
		// A pet already in any slot is ignored, so no pet fills two slots; otherwise it replaces
		// what the active slot held, e.g. slots [5,0] with slot 1 active become [5,9] after
		// tapping pet 9.
		if (!m_currentMaterialInstanceIds.Contains(pet.instanceId))
		{
			m_currentMaterialInstanceIds[selectedPartyIndex] = pet.instanceId;
			updateSelectedPartyUI();
			RefreshCells();
		}
	}

	private void updateSelectedPartyUI()
	{
		// Rebuilt from the nonzero slots in slot order, so empty slots leave no gaps in the list.
		m_selectedMaterials.Clear();
		for (int i = 0; i < m_currentPartyMembers.Count; i++)
		{
			if (i < m_materialCount)
			{
				if (m_currentMaterialInstanceIds[i] != 0)
				{
					Pet pet = TMonoSingleton<UserManager>.Instance.userPet.FindPet(m_currentMaterialInstanceIds[i]);
					m_selectedMaterials.Add(pet);
					// Filled slots use a border size of 90 and empty ones 100; the active slot is
					// highlighted either way.
					m_currentPartyMembers[i].SetPet(pet, selectedPartyIndex == i, 90f);
				}
				else
				{
					m_currentPartyMembers[i].SetPet(null, selectedPartyIndex == i, 100f);
				}
				m_currentPartyMembers[i].gameObject.SetActive(true);
			}
			else
			{
				// Cells beyond materialCount are hidden.
				m_currentPartyMembers[i].gameObject.SetActive(false);
			}
		}
	}

	public void selected_SelectedPets(int index)
	{
		selectedPartyIndex = index;
		updateSelectedPartyUI();
	}

	public void ResetButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null, 1f, -1f, false, 0f);
		for (int i = 0; i < m_currentMaterialInstanceIds.Length; i++)
		{
			// Clearing every slot and then refilling from index 0 removes all selected marks in
			// the list.
			m_currentMaterialInstanceIds[i] = 0uL;
		}
		updateSelectedPartyUI();
		RefillCells();
	}

	public void SaveButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null, 1f, -1f, false, 0f);
		// Passes the list as last rebuilt by updateSelectedPartyUI, then hides this panel.
		m_upgradeView.SetMaterials(m_selectedMaterials);
		Display(false);
	}

	public void OnClickCloseButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null, 1f, -1f, false, 0f);
		// Closing skips the upgrade view, but slot redraws have already rewritten the caller's
		// material list.
		Display(false);
	}
}
