/*
 * Displays one pet's creature model under m_parent and keeps it registered with
 * SpriteSortingManager while shown. DrawPopup replaces any earlier model, EnablePopup and
 * DisablePopup show or hide the parent, and DestroyPopup unregisters the model before the base
 * teardown.
 */
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIPetModelPopup : UIPopupBase
{
	[SerializeField]
	private Transform m_parent = null;

	/// <summary>
	/// The model currently shown. It is popped from SpriteSortingManager before being replaced or
	/// before the popup is destroyed.
	/// </summary>
	private GameObject m_objectCreature = null;

	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kPetModel;
	}

	public override void EnablePopup()
	{
		base.EnablePopup();

		m_parent.gameObject.SetActive(true);
	}

	public override void DisablePopup()
	{
		base.DisablePopup();

		m_parent.gameObject.SetActive(false);
	}

	public override void DestroyPopup()
	{
		if(null != m_objectCreature)
        {
			TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_objectCreature);
        }

		base.DestroyPopup();
	}

	public void DrawPopup(PetData data)
	{
		if(null != m_objectCreature)
        {
			// Unregisters the old model before DestroyImmediate, so the sorting manager is not
			// left holding a destroyed object.
			TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_objectCreature);
			Object.DestroyImmediate(m_objectCreature);
		}

		// Loads the prefab by the pet's texture name; when no such resource exists, the c000
		// prefab in the same folder is used.
		GameObject prefab = Resources.Load<GameObject>(string.Format("Creature/Enemy/{0}", data.texture));
		if (null != prefab)
		{
			m_objectCreature = InstantiationHelper.Instantiate(prefab, m_parent);
		}
		else
		{
			m_objectCreature = InstantiationHelper.Instantiate(Resources.Load<GameObject>("Creature/Enemy" + "/c000"), m_parent);
		}

		// Sets the minimum sorting order to 60 (50 + 10) before PushFront registers the new model.
		TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(50 + 10);
		TMonoSingleton<SpriteSortingManager>.Instance.PushFront(m_objectCreature);
	}

	public void OnClickCloseButton()
    {
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

		buttonClickEvent(0);
	}
}
