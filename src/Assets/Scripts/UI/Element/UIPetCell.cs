/*
 * Shows one pet's portrait in a selectable list. The portrait is tinted red when it is the
 * selected pet, and clicking it reports the pet's instance id and data id through the stored
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPetCell : MonoBehaviour 
{
	[SerializeField]
	private Image m_imagePortrait;

	private Pet m_pet;
	private Action<ulong, int> m_selected;

	public int GetCurrentPetId()
	{
		return m_pet.id;
	}

	public void SetSelectedEvent(Action<ulong, int> selected)
	{
		m_selected = selected;
	}

	public void OnSelect(bool selected)
	{
		m_imagePortrait.color = selected ? Color.red : Color.white;
	}

	public void SetPet(Pet pet, int selectedPetId)
	{
		m_pet = pet;
		// The highlight comes from comparing data ids, not instance ids.
		OnSelect(m_pet.id == selectedPetId);
		setIcon(m_pet.data.portrait);
	}

	private void setIcon(string iconName)
	{
		m_imagePortrait.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
	}

	public void Select()
	{
		if (m_selected != null)
			m_selected(m_pet.instanceId, m_pet.id);
	}
}
