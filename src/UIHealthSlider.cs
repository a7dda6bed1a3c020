/*
 * Draws a creature's health bar that follows the creature's UI anchor and is coloured by side.
 * SetCreature chooses the sprite, shows the bar and binds it to the creature. HpChanged recomputes
 * the fill from the creature's current stats, and Remove unbinds the bar and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHealthSlider : MonoBehaviour
{
    [SerializeField] private Slider m_slider;
    [SerializeField] private UIFollowObject m_followObject;
    [SerializeField] private Image m_imageSlider;
    [SerializeField] private Sprite m_spriteUserCreature;
    [SerializeField] private Sprite m_spriteEnemyCreature;

    private Creature m_parent;

    public Creature GetCreature()
    {
        return m_parent;
    }

    public void Initialize()
    {
        m_slider.value = 1;
        this.gameObject.SetActive(false);
    }

    public void Remove()
    {
        m_parent = null;
        gameObject.SetActive(false);
    }

    public void SetCreature(Creature creature)
    {
        // Monster types always use the enemy sprite. Pet war creatures pick a sprite by side, and
        // every other creature uses the user sprite.
        if (creature is NormalMonsterCreature || creature is MonsterAttackEnemyCreature)
        {
            m_imageSlider.sprite = m_spriteEnemyCreature;
        }
        else if (creature is PetWarCreature)
        {
            var petWarCreature = creature as PetWarCreature;
            m_imageSlider.sprite = (petWarCreature.IsEnemy()) ? m_spriteEnemyCreature : m_spriteUserCreature;
        }
        else
        {
            m_imageSlider.sprite = m_spriteUserCreature;
        }
    
        gameObject.SetActive(true);
        m_parent = creature;
        // HP values are parsed through their string form into doubles to get a ratio. For example,
        // 250 of 1000 gives a fill of 0.25, and the clamp keeps the fill within 0 to 1.
        float per = (float)(double.Parse(m_parent.Stat.CurrentHp.ToString()) / double.Parse(m_parent.Stat.MaxHp.ToString()));
        m_slider.value = Mathf.Clamp(per, 0f, 1f);
        m_followObject.SetTarget(m_parent.GetRenderer().Dummy_UI.gameObject, Vector3.zero, true);
    }

    public void HpChanged(PelbeLor.Library.BigInteger amount)
    {
        // The amount argument is ignored because the fill is always recomputed from the stats.
        // After Remove, m_parent is null and the call does nothing.
        if (m_parent != null)
        {
            float per = (float)(double.Parse(m_parent.Stat.CurrentHp.ToString()) / double.Parse(m_parent.Stat.MaxHp.ToString()));
            m_slider.value = Mathf.Clamp(per, 0f, 1f);
        }
    }

    private void died(Creature creature)
    {
        gameObject.SetActive(false);
    }

    private void disposed()
    {
        gameObject.SetActive(false);
    }
}
