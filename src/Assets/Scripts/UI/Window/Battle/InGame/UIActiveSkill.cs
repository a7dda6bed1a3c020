/*
 * Drives one active-skill button in the battle HUD: SetSkill binds a skill (plus an optional
 * linked sub skill) and its icon, OnClickSkillButton counts a use on both, and checkCooltime
 * switches the button between ready and cooling-down looks. While cooling down, checkCooltime sets
 * m_checkCooltime so Update redraws the radial fill and countdown text every frame. When the
 * remaining time drops below zero, Update calls checkCooltime again to restore the ready state.
 */
using PelbeLor.Library;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIActiveSkill : MonoBehaviour
{
    #region SerializeField

    [SerializeField]
    private Image m_imageSkill;
    [SerializeField]
    private Image m_imageCooltime;
    [SerializeField]
    private Text m_textCooltime;
    [SerializeField]
    private Material m_materialGrayscale;
    [SerializeField]
    private Button m_button;

    #endregion

    private Passive m_skill;
    private Passive m_subSkill;
    /// <summary>
    /// True only while the skill's cooltime lies in the future. Update does nothing when false,
    /// which includes when no skill is bound.
    /// </summary>
    private bool m_checkCooltime;

    public Passive GetSkill()
    {
        return m_skill;
    }

    public void SetSkill(Passive skill, Passive subSkill)
    {
        m_skill = skill;
        m_subSkill = subSkill;
        // Cleared first so Update stays idle if skill is null and checkCooltime is skipped.
        m_checkCooltime = false;

        if (skill != null)
        {
            CommonLogic.EnableSprite(m_imageSkill, Resources.Load<Sprite>($"Icon/{skill.data.icon}"), true);
            checkCooltime();
        }
    }

    public void OnClickSkillButton()
    {
        // The use counts only when the owner is enabled, the first creature of the player's group
        // is a living character, and the current dungeon is in play state.
        if (m_skill != null && m_skill.owner.EnableOwner())
        {
            var creatures = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
            if (creatures != null &&
                creatures.Count > 0 &&
                creatures[0].GetCreatureType() == CreatureType.kCharacter &&
                !creatures[0].IsDie() &&
                TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetState() == DungeonState.kPlay)
            {
                m_skill.AddConditionCount(1);

                if (m_subSkill != null)
                    m_subSkill.AddConditionCount(1);

                // Re-reads m_skill.cooltime right after the count change, so the button reflects
                // any cooldown now in effect.
                checkCooltime();
            }
        }
    }

    private void checkCooltime()
    {
        m_checkCooltime = false;

        // m_skill.cooltime is an absolute DateTime at which the cooldown ends, not a duration.
        if (DateTime.Now < m_skill.cooltime)
        {
            m_imageSkill.material = m_materialGrayscale;
            m_imageCooltime.enabled = true;
            m_textCooltime.enabled = true;
            m_button.enabled = false;

            m_checkCooltime = true;
        }
        else
        {
            m_imageCooltime.enabled = false;
            m_textCooltime.enabled = false;
            m_imageSkill.material = null;
            m_button.enabled = true;
        }
    }

    private void Update()
    {
        if (m_checkCooltime)
        {
            // Fill is the remaining seconds over the full cooldown length from data, e.g. 12 s
            // left of 30 gives a fill of 0.4.
            float totalCooltime = m_skill.data.cooltime;
            var remaining = (m_skill.cooltime - DateTime.Now).TotalSeconds;

            m_imageCooltime.fillAmount = (float)remaining / totalCooltime;

            setRemainingTime(remaining);

            if (remaining < 0)
                checkCooltime();
        }
    }

    /// <summary>
    /// At 60 seconds or more, shows whole minutes rounded up with a localized suffix (90 s gives
    /// 2), otherwise whole seconds rounded up (12.3 gives 13).
    /// </summary>
    private void setRemainingTime(double seconds)
    {
        if (seconds >= 60)
            m_textCooltime.text = $"{Math.Ceiling(seconds / 60)}{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes")}";
        else
            m_textCooltime.text = Math.Ceiling(seconds).ToString();
    }
}
