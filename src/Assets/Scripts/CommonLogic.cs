using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using SPASUnity;

/// <summary>
/// 여러 곳에서 쓰는 게임 공통 로직
/// </summary>
public static class CommonLogic
{
    private const string m_kContactUsMailAddress = "support@mail.example";

    private static BadWordFilter m_badWordFilter = null;

    #region application

    /// <summary>
    /// "1.2.3" 형식의 버전을 비교할 수 있는 정수로 바꾼다. (1.2.3 -> 10203)
    /// </summary>
    public static int ParseVersion(string version)
    {
        string[] parts = version.Trim().Split('.');
        int result = 0;
        for (int i = 0; i < 3; i++)
        {
            result = result * 100 + (i < parts.Length ? int.Parse(parts[i], CultureInfo.InvariantCulture) : 0);
        }
        return result;
    }

    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// 문의 메일을 쓴다. 본문에 유저 아이디와 버전, 기기 정보를 넣는다.
    /// </summary>
    public static void ShowContectUsMail()
    {
        string userId = (null != SPASUnityManager.Instance) ? SPASUnityManager.Instance.UserID : string.Empty;
        string body = string.Format("UserID : {0}\nVersion : {1}\nDevice : {2}\nOS : {3}\n\n", userId, ApplicationMain.ClientVersion, SystemInfo.deviceModel, SystemInfo.operatingSystem);
        Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", m_kContactUsMailAddress, Uri.EscapeDataString("Contact Us"), Uri.EscapeDataString(body)));
    }

    /// <summary>
    /// 딥링크 "scheme://host?key=value&..." 에서 key 의 값. 없으면 빈 문자열.
    /// </summary>
    public static string GetDeeplinkDataValue(string deeplink, string key)
    {
        string query = deeplink.Substring(deeplink.IndexOf('?') + 1);
        foreach (string pair in query.Split('&'))
        {
            int separator = pair.IndexOf('=');
            if (separator > 0 && pair.Substring(0, separator) == key)
            {
                return Uri.UnescapeDataString(pair.Substring(separator + 1));
            }
        }
        return string.Empty;
    }

    #endregion

    #region string check

    /// <summary>
    /// 길이가 min~max 인지. isByteLength 면 ASCII 가 아닌 글자를 2 로 센다.
    /// </summary>
    public static bool CheckAllowString(string text, int minLength, int maxLength, bool isByteLength)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        int length = 0;
        foreach (char c in text)
        {
            length += (isByteLength && c > 0x7F) ? 2 : 1;
        }
        return length >= minLength && length <= maxLength;
    }

    /// <summary>
    /// 글자와 숫자로만 되어 있는지 (공백, 기호 불가)
    /// </summary>
    public static bool IsValidString(string text)
    {
        foreach (char c in text)
        {
            if (!char.IsLetterOrDigit(c))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 완성되지 않은 한글 자모(ㄱ, ㅏ 등)가 없는지
    /// </summary>
    public static bool IsSafeString(string text)
    {
        foreach (char c in text)
        {
            if (c >= '\u3131' && c <= '\u318E')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// word_filter 의 금칙어 필터
    /// </summary>
    public static BadWordFilter BadWordFilter
    {
        get
        {
            if (null == m_badWordFilter)
            {
                m_badWordFilter = new BadWordFilter(TMonoSingleton<LogicDataManager>.Instance.WordFilterDataStorage.ProhibitableWords);
            }
            return m_badWordFilter;
        }
    }

    #endregion

    #region number

    /// <summary>
    /// 알파벳 단위("a" = 1000, "b" = 1000^2, ..., "z", "aa", ...)의 값
    /// </summary>
    public static double ConvertAlphabetUnitStringToDoubleValue(string unit)
    {
        int unitIndex = 0;
        foreach (char c in unit.Trim().ToLowerInvariant())
        {
            if (c < 'a' || c > 'z')
            {
                throw new FormatException("Invalid alphabet unit: " + unit);
            }
            unitIndex = unitIndex * 26 + (c - 'a' + 1);
        }
        return Math.Pow(1000.0, unitIndex);
    }

    /// <summary>
    /// 큰 수를 알파벳 단위로 줄여 쓴다. (1234 -> "1.23a")
    /// </summary>
    public static string ConvertScalingNumber(double value)
    {
        return new BigInteger(value.ToString("0", CultureInfo.InvariantCulture)).ToAlphabetString();
    }

    public static string ConvertScalingNumber(BigInteger value)
    {
        return value.ToAlphabetString();
    }

    /// <summary>
    /// 재화 종류에 맞춰 쓴다. 골드는 알파벳 단위, 그 외는 자릿수 구분 숫자.
    /// </summary>
    public static string ConvertScalingNumber(double value, CostType type)
    {
        if (type == CostType.kGold)
        {
            return ConvertScalingNumber(value);
        }
        return value.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 서버 재화 로그에 쓰는 재화 이름 (kGold -> "gold")
    /// </summary>
    public static string ConvertServerLogCurrencyName(CostType type)
    {
        return type.ToString().Substring(1).ToLowerInvariant();
    }

    /// <summary>
    /// level 에서의 값. 레벨마다 add 만큼 오르고, 오르는 양은 decreaseRange 레벨마다 addDecrease 씩 줄어든다.
    /// </summary>
    public static double CalculateCost(int level, double baseValue, double add, double addDecrease, int decreaseRange)
    {
        double value = baseValue;
        for (int i = 0; i < level; i++)
        {
            int decreaseCount = decreaseRange > 0 ? i / decreaseRange : 0;
            value += Math.Max(0.0, add - addDecrease * decreaseCount);
        }
        return value;
    }

    /// <summary>
    /// fromLevel 에서 toLevel 까지 올리는 비용 (각 레벨의 비용은 CalculateCost)
    /// </summary>
    public static double CalculateRequireCost(int fromLevel, int toLevel, double cost, double costAdd, double addDecrease, int decreaseRange)
    {
        double total = 0.0;
        for (int level = fromLevel; level < toLevel; level++)
        {
            total += CalculateCost(level, cost, costAdd, addDecrease, decreaseRange);
        }
        return total;
    }

    /// <summary>
    /// chance % 확률로 true
    /// </summary>
    public static bool CheckChance(double chance)
    {
        return UnityEngine.Random.Range(0f, 100f) < chance;
    }

    public static void Shuffle<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    #endregion

    #region passive

    public static double GetCurrentPassiveOptionValue(PassiveData data, int level = 1)
    {
        if (data.option_type == (int)PassiveOptionType.kAddRateMultyValue)
        {
            return data.option * Math.Pow(data.option_add * 0.01, level - 1);
        }
        return data.option + data.option_add * (level - 1);
    }

    public static double GetCurrentPassiveConditionValue(PassiveData data, int level = 1)
    {
        return data.condition + data.condition_add * (level - 1);
    }

    public static double GetCurrentPassiveTimeValue(PassiveData data, int level = 1)
    {
        return data.time + data.time_add * (level - 1);
    }

    /// <summary>
    /// 컨텐츠(스킬 등)가 열리는 조건을 만족하는지. 크리스탈로 여는 것은 구매해야만 열린다.
    /// </summary>
    public static bool EnableContent(OpenType type, int value, int characterLevel)
    {
        switch (type)
        {
            case OpenType.kNormalDungeonLevel:
                return ClientSaveData.LoadLastNormalDungeonLevel() >= value;
            case OpenType.kReincarnationCount:
                return ClientSaveData.LoadReincarnationCount() >= value;
            case OpenType.kCharacterLevel:
                return characterLevel >= value;
        }
        return false;
    }

    #endregion

    #region symbol

    /// <summary>
    /// 상대 속성(symbol)에 주는 대미지(%) 능력치
    /// </summary>
    public static CreatureStatType GetSymbolStat(int symbol)
    {
        return CreatureStatType.SymbolHammer + (symbol - (int)SymbolType.kHammer);
    }

    /// <summary>
    /// 속성 상성표(symbol_damage)대로 상대 속성별 대미지(%)를 넣는다. 표에 없는 상성은 defaultDamage.
    /// </summary>
    public static void SetDefaultSymbolStat(CreatureStat stat, int symbol, int defaultDamage = 100)
    {
        Dictionary<int, int> damages;
        TMonoSingleton<LogicDataManager>.Instance.SymbolDamageDataStorage.SymbolDamageDataDict.TryGetValue(symbol, out damages);
        for (int other = (int)SymbolType.kHammer; other <= (int)SymbolType.kWand; other++)
        {
            int damage;
            if (null == damages || !damages.TryGetValue(other, out damage))
            {
                damage = defaultDamage;
            }
            stat.SetInitializeStat(GetSymbolStat(other), damage);
        }
    }

    #endregion

    #region ranking

    /// <summary>
    /// 순위에 맞는 보상 구간. 고정 순위 구간(rank_max 위)을 먼저, 그 다음 백분율 구간을 본다. 순위가 없으면 null.
    /// </summary>
    public static ContentsRankData GetRankingReward(long myRank, long totalUsers, List<ContentsRankData> rankDataList)
    {
        if (myRank <= 0 || totalUsers <= 0)
        {
            return null;
        }
        double percent = myRank * 100.0 / totalUsers;
        foreach (ContentsRankData data in rankDataList)
        {
            bool inRange = (RankType)data.rank_type == RankType.kFixed ? myRank <= data.rank_max : percent <= data.rank_max;
            if (inRange)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// petwarbot 표의 봇으로 펫 대전 상대를 만든다.
    /// </summary>
    public static DSClientData.UserPetWarMatchData GenerateBotData(int botId)
    {
        PetWarBotData botData = TMonoSingleton<LogicDataManager>.Instance.PetWarBotDataStorage.PetWarBotDataDict[botId];

        DSClientData.PetWarUserData userData = new DSClientData.PetWarUserData();
        userData.nickname = botData.nickname;
        addBotPet(userData, botData.pet1_id, botData.pet1_grade, botData.pet1_level);
        addBotPet(userData, botData.pet2_id, botData.pet2_grade, botData.pet2_level);
        addBotPet(userData, botData.pet3_id, botData.pet3_grade, botData.pet3_level);
        addBotPet(userData, botData.pet4_id, botData.pet4_grade, botData.pet4_level);

        DSClientData.UserPetWarMatchData matchData = new DSClientData.UserPetWarMatchData();
        matchData.userId = string.Format("bot{0}", botId);
        matchData.rank = 0;
        matchData.score = botData.score;
        matchData.decodedData = userData;
        matchData.time = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        return matchData;
    }

    private static void addBotPet(DSClientData.PetWarUserData userData, int dataId, int grade, int level)
    {
        if (0 == dataId)
        {
            return;
        }
        DSClientData.PetWarPetInfo petInfo = new DSClientData.PetWarPetInfo();
        petInfo.dataId = dataId;
        petInfo.grade = grade;
        petInfo.level = level;
        petInfo.passiveIds = new List<int>();
        petInfo.passiveLevels = new List<int>();
        userData.petInfos.Add(petInfo);
    }

    #endregion

    #region ui

    /// <summary>
    /// 이미지에 스프라이트를 넣고 켠다. enableNativeSize 면 원본 크기에 widthRate, heightRate 를 곱한 크기로 맞춘다.
    /// </summary>
    public static void EnableSprite(Image image, Sprite sprite, bool enableNativeSize = false, float widthRate = 1f, float heightRate = 1f)
    {
        image.sprite = sprite;
        image.enabled = true;
        if (enableNativeSize)
        {
            image.SetNativeSize();
            Vector2 size = image.rectTransform.sizeDelta;
            image.rectTransform.sizeDelta = new Vector2(size.x * widthRate, size.y * heightRate);
        }
    }

    /// <summary>
    /// 이미지에 스프라이트를 넣고 켜서 width x height 크기로 맞춘다.
    /// </summary>
    public static void EnableSprite(Image image, Sprite sprite, float width, float height)
    {
        image.sprite = sprite;
        image.enabled = true;
        image.rectTransform.sizeDelta = new Vector2(width, height);
    }

    public static void DisableSprite(Image image)
    {
        image.sprite = null;
        image.enabled = false;
    }

    /// <summary>
    /// layer 를 그리는 카메라
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera camera in Camera.allCameras)
        {
            if (0 != (camera.cullingMask & (1 << layer)))
            {
                return camera;
            }
        }
        return null;
    }

    #endregion
}
