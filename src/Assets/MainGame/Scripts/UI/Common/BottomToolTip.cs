/*
 * Shows a tip text above a bottom bar and hides it again after one second. The arrow goes to the
 * requested x. The background follows that x but is clamped so it stays within 345 units of the
 * centre. ShowTip stops any pending auto-hide before starting a new one, so each new tip resets
 * the timer. Hide can also be called directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

#region BottomToolTip

public class BottomToolTip : MonoBehaviour
{
    #region UI Control Field
    [SerializeField] RectTransform m_rectBackground;
    [SerializeField] RectTransform m_rectArrow;
    [SerializeField] ContentSizeFitter m_contentSizeFitter;
    [SerializeField] Text m_textTip;
    #endregion
    
    #region Action Event
    public void OnClickButton(int index)
    {
    }
    #endregion

    #region 
    public void Hide()
    {
        m_rectBackground.gameObject.SetActive(false);
        m_rectArrow.gameObject.SetActive(false);
    }

    public void ShowTip(float PosX, string tip)
    {
        StopCoroutine("autoHiding");
        
        // The arrow is placed before the clamp, so it keeps pointing at the unclamped PosX.
        m_rectArrow.anchoredPosition = new Vector2(PosX, m_rectArrow.anchoredPosition.y);
        
        // Example: with a background 200 wide the limit is 345 - 100 = 245, so PosX 300 puts the
        // background at 245 while the arrow stays at 300.
        float totalX = 345f;
        float width = m_rectBackground.sizeDelta.x * 0.5f;
        totalX -= width;

        if (Mathf.Abs(PosX) > totalX)
        {
            PosX = (PosX > 0) ? totalX : -totalX;
        }
        
        m_rectBackground.gameObject.SetActive(true);
        m_rectBackground.anchoredPosition = new Vector2(PosX, m_rectBackground.anchoredPosition.y);
        m_textTip.text = tip;
        m_rectArrow.gameObject.SetActive(true);

        // The layout is rebuilt at once so the background is sized to the new text in this frame.
        m_contentSizeFitter.SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_contentSizeFitter.transform as RectTransform);
        
        StartCoroutine("autoHiding");
    }

    IEnumerator autoHiding()
    {
        yield return new WaitForSeconds(1);
        
        Hide();
    }
    #endregion
}
#endregion
