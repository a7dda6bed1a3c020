/*
 * Holds the localized strings for one language at a time and formats dates in that language's
 * culture. The constructor only chooses a language, from the saved PlayerPrefs value or else the
 * device language, and saves it. ChangeLanguage builds a new dictionary, loads the "string_" file
 * for the language and raises LanguageChanged. ContainsKey, GetString and Load all use that
 * dictionary, so ChangeLanguage must run before them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 스트링 테이블 관리 클래스
/// </summary>
public class StringBagStorage : LogicDataStorageBase
{
    #region public static member data

    // 언어가 바뀌었을때 모든 스트링레이블들에 강제로 텍스트 갱신하기위함.
    public static Action<SupportLanguage> LanguageChanged;

    #endregion

    #region private member data

    /// <summary>
    /// Lists the languages that ChangeLanguage accepts; any other language is replaced by
    /// DefaultLanguage there.
    /// </summary>
    private List<SupportLanguage> m_plistFileName;
    private Dictionary<string, string> m_stringBag;

    private readonly string m_kDatabasePath;
    private const SupportLanguage DefaultLanguage = SupportLanguage.kEnglish;
    private CultureInfo m_cultureInfo;

    #endregion

    public SupportLanguage CurrentSupportedLanguage;
    public bool LoadingDone = false;

    const string m_kLanguageString = "StringBagLanguage";

    public StringBagStorage(string path)
    {
        m_kDatabasePath = path;
        m_plistFileName = new List<SupportLanguage>();
        addSupportLanguage(SupportLanguage.kEnglish, "en");
        addSupportLanguage(SupportLanguage.kKorean, "ko");
        addSupportLanguage(SupportLanguage.kJapanese, "jp");
        addSupportLanguage(SupportLanguage.kChineseSC, "cn");
        addSupportLanguage(SupportLanguage.kChineseTC, "tw");

        SupportLanguage currentLanguage = DefaultLanguage;
        if (PlayerPrefs.HasKey(m_kLanguageString))
        {
            // A saved choice takes precedence over the device language. The stored integer is cast
            // back to SupportLanguage as it is.
            currentLanguage = (SupportLanguage)PlayerPrefs.GetInt(m_kLanguageString);
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    currentLanguage = SupportLanguage.kEnglish;
                    break;
                case SystemLanguage.Korean:
                    currentLanguage = SupportLanguage.kKorean;
                    break;
                // Both generic and simplified Chinese map to the simplified table, and any
                // language not listed here falls back to English.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    currentLanguage = SupportLanguage.kChineseSC;
                    break;
                case SystemLanguage.ChineseTraditional:
                    currentLanguage = SupportLanguage.kChineseTC;
                    break;
                case SystemLanguage.Japanese:
                    currentLanguage = SupportLanguage.kJapanese;
                    break;
                default:
                    currentLanguage = SupportLanguage.kEnglish;
                    break;
            }
        }

        // ChangeSupportLanguage only records and saves the choice; no strings are loaded until
        // ChangeLanguage is called.
        ChangeSupportLanguage(currentLanguage);
        m_cultureInfo = new CultureInfo( ConvertCultureTypeString( currentLanguage ) );
    }

    public string GetLanguageCode( SupportLanguage language )
    {
        // Languages outside the five cases keep the initial "ko", so kRussian, for example, gives
        // "ko" here.
        string languageCode = "ko";
        switch ( language )
        {
            case SupportLanguage.kKorean:
                languageCode = "ko";
                break;

            case SupportLanguage.kEnglish:
                languageCode = "en";
                break;

            case SupportLanguage.kJapanese:
                languageCode = "jp";
                break;

            case SupportLanguage.kChineseSC:
                languageCode = "cn";
                break;

            case SupportLanguage.kChineseTC:
                languageCode = "tw";
                break;
        }
        return languageCode;
    }

    /// <summary>
    /// Maps a language to the culture name used by m_cultureInfo, with "en-us" for unlisted
    /// languages. The constructor can pass in languages such as kRussian when they come from a
    /// saved value.
    /// </summary>
    private string ConvertCultureTypeString( SupportLanguage language )
    {
        string cultureInfo = "en-us";
        switch ( language )
        {
            case SupportLanguage.kEnglish:
                cultureInfo = "en-us";
                break;

            case SupportLanguage.kKorean:
                cultureInfo = "ko-kr";
                break;

            case SupportLanguage.kJapanese:
                cultureInfo = "ja-jp";
                break;

            case SupportLanguage.kChineseSC:
                cultureInfo = "zh-cn";
                break;

            case SupportLanguage.kChineseTC:
                cultureInfo = "zh-hk";
                break;

            case SupportLanguage.kRussian:
                cultureInfo = "ru-ru";
                break;

            case SupportLanguage.kFrench:
                cultureInfo = "fr-ch";
                break;

            case SupportLanguage.kDutch:
                cultureInfo = "nl-nl";
                break;

            case SupportLanguage.kSpanish:
                cultureInfo = "es-es";
                break;

            case SupportLanguage.kPortuguese:
                cultureInfo = "pt-pt";
                break;
            default:
                cultureInfo = "en-us";
                break;
        }
        return cultureInfo;
    }

    private void addSupportLanguage(SupportLanguage language, string code)
    {
        m_plistFileName.Add(language);
    }

    #region impl LogicDataStorageBase

    public override void Load(PList plist)
    {
        foreach (var item in plist)
        {
            // Each value must be a string, or the cast throws. Entries go into the bag that
            // ChangeLanguage just created.
            m_stringBag.Add(item.Key, (string)item.Value);
        }
    }

    #endregion

    #region accessor

    public bool ContainsKey(string key)
    {
        return m_stringBag.ContainsKey(key);
    }

    public string GetString(string key)
    {
        // A null or missing key returns a visible placeholder that holds the key instead of
        // throwing. For example, key "hello" gives "String Bag Key Not Found\nhello".
        if (key != null && m_stringBag.ContainsKey(key))
        {
            return m_stringBag[key];
        }
        else
        {
            return string.Format("String Bag Key Not Found\n{0}", key);
        }
    }

    public string GetString(string key, string item)
    {
        // The looked-up string is used as a format pattern, so "Level {0}" with item "5" yields
        // "Level 5".
        return string.Format(GetString(key), item);
    }

    #endregion

    public void ChangeSupportLanguage(SupportLanguage language)
    {
        CurrentSupportedLanguage = language;
        PlayerPrefs.SetInt(m_kLanguageString, (int)language);
    }

    public void ChangeLanguage(SupportLanguage language, bool useAssetBundle = false)
    {
        m_stringBag = new Dictionary<string, string>();
        m_useAssetBundle = useAssetBundle;

        // A language not in m_plistFileName is replaced by English, so kRussian loads "string_en".
        language = m_plistFileName.Contains(language) ? language : DefaultLanguage;
        CurrentSupportedLanguage = language;

        LoadString( "string_" + GetLanguageCode( language ) );
        PlayerPrefs.SetInt(m_kLanguageString, (int)language);
        m_cultureInfo = new CultureInfo( ConvertCultureTypeString( language ) );
        // LoadingDone is set and LanguageChanged is raised only after the new strings and culture
        // are in place, so handlers see the new language.
        LoadingDone = true;

        if (LanguageChanged != null)
        {
            LanguageChanged(language);
        }
    }

    public void LoadString(string path)
    {
		LogicDataTextLoader loader;
		// m_useAssetBundle, set by ChangeLanguage, decides whether the text comes from an asset
		// bundle or from Resources. Either way, the loaded asset is then handed to loadTextAsset.
		if (m_useAssetBundle)
		{
		    loader = new AssetBundleTextLoader();
		}
		else
		{
		    loader = new ResourcesTextLoader();
		}

		loader.LoadTextAsset(path);
		loadTextAsset(loader.m_textAsset);
    }

    public string GetDateTimeCultureStringFormat( string format, DateTime time )
    {
        // Formats with the culture of the current language, so a month format such as "MMMM" gives
        // the month name in that language.
        return time.ToString( format, m_cultureInfo );
    }
}
