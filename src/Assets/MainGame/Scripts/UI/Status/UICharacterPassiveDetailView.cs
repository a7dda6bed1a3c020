/*
 * Popup showing one passive's name, icon, level and description. Its button toggles between the
 * hero's current level and the passive's max_level. SetPassive stores the current level and shows
 * it. OnClickMaxLevel compares the shown level with the stored one to decide which way to switch,
 * and swaps the button label to match.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UICharacterPassiveDetailView : MonoBehaviour
{
	[SerializeField] Text m_textName;	
	[SerializeField] Text m_textDescription;			
	[SerializeField] Text m_textLevel;
	[SerializeField] Image m_imageIcon;
	[SerializeField] Text m_textButton;
	
	/// <summary>
	/// m_currentLevel is the hero's real level; m_showingLevel is whichever level the texts
	/// currently describe.
	/// </summary>
	int m_currentLevel;
	int m_showingLevel;
	PassiveData m_data;

	public void SetPassive(PassiveData data, int level)
	{
		m_data = data;
		m_currentLevel = level;
		setPassive(data, level);
		m_textButton.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_level_max");
	}
	
	void setPassive(PassiveData data, int showingLevel)
	{
		m_showingLevel = showingLevel;
		m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.name);
		m_textDescription.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.desc), CommonLogic.GetCurrentPassiveOptionValue(data, showingLevel), CommonLogic.GetCurrentPassiveConditionValue(data, showingLevel), CommonLogic.GetCurrentPassiveTimeValue(data, showingLevel));
		m_textLevel.text = string.Format("Lv.{0}", showingLevel);
		m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", data.icon));
	}
    
    public void Display(bool display)
    {
        gameObject.SetActive(display);
    }
    
	public void OnClickCloseButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
		Display(false);
	}
	
	public void OnClickMaxLevel()
	{	
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		// If the current level already equals max_level, the shown level never differs, so every
		// click takes this branch and the label stays on "now".
		if(m_currentLevel == m_showingLevel)
		{
			setPassive(m_data, m_data.max_level);
			m_textButton.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_level_now");
		}
		else
		{
			setPassive(m_data, m_currentLevel);
			m_textButton.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_level_max");		
		}
	}
}
