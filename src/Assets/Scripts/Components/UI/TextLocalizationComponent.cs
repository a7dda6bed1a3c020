/*
 * Fills the attached Text with m_message formatted by the localized strings for m_keys, supplied
 * in key order as {0}, {1} and so on. It redraws on enable and on every language change while
 * enabled. Each redraw first waits, frame by frame, until the logic data and string storage exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

[RequireComponent(typeof(Text))]
public class TextLocalizationComponent : MonoBehaviour {

    private Text m_text;

    [SerializeField]
    private List<string> m_keys;

    [SerializeField]
    private string m_message = "{0}";

    private void Awake()
    {
        cachingTextComponent();
    }

    private void cachingTextComponent()
    {
        m_text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        updateTextRoutine();
        StringBagStorage.LanguageChanged += LanguageChanged;
    }

    private void OnDisable()
    {
        StringBagStorage.LanguageChanged -= LanguageChanged;
    }

    private void LanguageChanged(SupportLanguage language)
    {
        updateTextRoutine();
    }

    private void updateTextRoutine()
    {
        // Stopping first leaves only one pending update when enable and a language change arrive
        // close together.
        StopCoroutine("updateText");
        StartCoroutine("updateText");
    }

    private IEnumerator updateText()
    {
        while (null == LogicDataManager.Instance || LogicDataManager.Instance.StringBagStorage == null)
        {
            yield return null;
        }

        string[] values = new string[m_keys.Count];

        for (int i = 0; i < m_keys.Count; i++)
        {
            values[i] = LogicDataManager.Instance.StringBagStorage.GetString(m_keys[i]);
        }
        m_text.text = string.Format(m_message, values);
    }
}
