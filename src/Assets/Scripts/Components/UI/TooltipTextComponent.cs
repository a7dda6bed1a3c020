/*
 * Keeps a static pool of tooltip lines, set by the most recent Awake. Once the pool is set,
 * DrawTooltipText can be called from anywhere and reuses one line from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class TooltipTextComponent : MonoBehaviour
{
    [SerializeField]
    private List<TooltipText> m_textList;

    private static List<TooltipText> textList;

    private void Awake()
    {
        for (int i = 0; i < m_textList.Count; i++)
        {
            m_textList[i].Initialize();
        }

        textList = m_textList;
    }

    public static void DrawTooltipText(string message)
    {
        getFreeText().Play(message);
    }

    private static TooltipText getFreeText()
    {
        int index = 0;
        float playbackTime = 0f;

        // Picks the line furthest into its animation, so the oldest message is the one replaced.
        // On a tie the earlier line wins, and index 0 is used if every line is at 0.
        for (int i = 0; i < textList.Count; i++)
        {
            if (playbackTime < textList[i].getPlaybackTime())
            {
                index = i;
                playbackTime = textList[i].getPlaybackTime();
            }
        }

        return textList[index];
    }

    public static void PlayCostNotEnoughMessage(CostType type)
    {
        // Only cost types with values below 9 get a message. The key uses the lowercased enum
        // name, so a type named kCrystal would give tooltip.notenoughcost.kcrystal.
        if ((int)type < 9)
        {
            DrawTooltipText(LogicDataManager.Instance.StringBagStorage.GetString(string.Format("tooltip.notenoughcost.{0}", type.ToString().ToLower())));
        }
    }
}
