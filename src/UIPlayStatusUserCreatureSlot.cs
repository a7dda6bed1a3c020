/*
 * A single creature status row that counts either damage dealt or damage taken for one creature
 * and shows the total as text and as a bar. SetCreature unhooks any previous creature, resets the
 * total, sets up the portrait or pet cell, and subscribes to the chosen event and to Died. The
 * owning view reads GetCurrentTotalValue from all its slots and calls DrawSlider with the largest
 * total.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayStatusUserCreatureSlot : MonoBehaviour
{
    [SerializeField] private Image m_imageCharacterPortrait;
    [SerializeField] private UIPetSimpleListCell m_petSimpleSlot;
    [SerializeField] private Slider m_slider;
    [SerializeField] private Text m_textValue;
    [SerializeField] private Image m_imageSlider;
    [SerializeField] private Color m_colorRed;
    [SerializeField] private Color m_colorBlue;
    [SerializeField] private Color m_colorGray;
    /// <summary>
    /// True counts the Attacked event with a red bar; false counts GetDamaged with a blue bar.
    /// </summary>
    [SerializeField] private bool m_isAttack;
    [SerializeField] private GameObject m_objectDiedMark;

    private Creature m_creature;
    private PelbeLor.Library.BigInteger m_totalValue;

    public bool IsEnabled()
    {
        // activeSelf ignores parent objects, so a slot counts as enabled while a parent is hidden.
        return this.gameObject.activeSelf;
    }

    public void SetCreature(Creature creature)
    {
        // Unhooking first keeps a reused slot from also counting the previous creature's events.
        disposeBeforeCreatureEvent();
        
        m_totalValue = new PelbeLor.Library.BigInteger(0);
        m_creature = creature;
        if (creature.GetCreatureType() == CreatureType.kCharacter)
        {
            var character = creature as Character;
            // The portrait number is the id offset plus one. For example, an id of
            // CharacterStartId + 2 loads "portrait_3".
            setCharacterPortrait(character.Hero.id);
        }
        else if (creature.GetCreatureType() == CreatureType.kPet)
        {
            var pet = creature as PetCreature;
            setPetSlot(pet.Pet);
        }

        m_objectDiedMark.SetActive(false);
        m_imageSlider.color = m_isAttack ? m_colorRed : m_colorBlue;
        setSlider(0);
        setText("0");

        if (m_isAttack)
        {
            m_creature.Attacked += addValue;
        }
        else
        {
            m_creature.GetDamaged += addValue;
        }

        m_creature.Died += died;
    }

    private void disposeBeforeCreatureEvent()
    {
        // Handlers are removed only while the old creature is not yet marked as disposed.
        if (m_creature != null && !m_creature.m_isDisposed)
        {
            if (m_isAttack)
            {
                m_creature.Attacked -= addValue;
            }
            else
            {
                m_creature.GetDamaged -= addValue;
            }
            m_creature.Died -= died;
        }
    }

    private void addValue(PelbeLor.Library.BigInteger value)
    {
        m_totalValue += value;
        setText(m_totalValue.ToAlphabetString());
    }

    private void died(Creature creature)
    {
        // Died events for any creature other than the current one are ignored.
        if (m_creature == creature)
        {
            m_objectDiedMark.SetActive(true);
            m_imageSlider.color = m_colorGray;
        }
    }

    public PelbeLor.Library.BigInteger GetCurrentTotalValue()
    {
        return m_totalValue;
    }

    public void DrawSlider(PelbeLor.Library.BigInteger maxValue)
    {
        // The fill is this slot's total divided by the column maximum, computed as doubles from
        // string form. For example, 150 of 600 gives 0.25.
        float per = (float)(double.Parse(m_totalValue.ToString()) / double.Parse(maxValue.ToString()));
        setSlider(per);
    }

    private void setCharacterPortrait(int characterId)
    {
        int index = characterId - GameConstant.CharacterStartId;
        if (null != m_imageCharacterPortrait)
        {
            System.String sSpriteName = System.String.Format("Icon/character/portrait_{0}", index + 1);
            CommonLogic.EnableSprite(m_imageCharacterPortrait, Resources.Load<Sprite>(sSpriteName), false);
        }
    }

    private void setPetSlot(Pet pet)
    {
        if (null != m_petSimpleSlot)
        {
            m_petSimpleSlot.SetPetInfo(pet.id, pet.level, pet.grade, 79.8f, 0.7f);
        }
    }

    private void setSlider(float value)
    {
        m_slider.value = value;
    }

    private void setText(string text)
    {
        m_textValue.text = text;
    }
}
