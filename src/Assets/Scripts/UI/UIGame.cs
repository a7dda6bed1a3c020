/*
 * Drives the main in-game screen: currency counters, floating damage numbers and hit effects, buff
 * and game-speed countdowns, a timed reward box, the bottom tab bar over six views, and buttons
 * that open popups. Initialize subscribes to currency, level, pet, treasure, tab, time-scale and
 * play-time events and builds the object pools, and Dispose removes the same subscriptions, so the
 * two must be called in pairs. The pooled getters such as GetDamageText, GetHealthSlider,
 * GetSymbol and GetDamageEffect need InitializePool to have run first. InitializeViews separately
 * sets up the tab views and starts the scrolling tip. Timers run as coroutines started by name,
 * and most callers stop the named coroutine before starting it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using PelbeLor.Library ;

public class UIGame : UIBase
{
    // UI 루트
    [SerializeField] private Canvas m_dynamicCanvas;
    [SerializeField] private CanvasGroup m_dynamicCanvasGroup;
    [SerializeField] private RectTransform m_rectTopUI;
    [SerializeField] private RectTransform m_rectMiddleUI;
    [SerializeField] private RectTransform m_rectBottomUI;
    /// <summary>
    /// Pools keyed by name. InitializePool registers each entry, and the public Get* methods take
    /// free objects from them by the same names.
    /// </summary>
    [SerializeField] private UIGamePool m_pool;

    /// <summary>
    /// These prefabs start null. Each Get*Prefab method loads its prefab from Resources on first
    /// use and caches it here.
    /// </summary>
    private GameObject m_damagetTextPrefab;
    private GameObject m_opponentDamagetTextPrefab;
    /// <summary>
    /// Caches the prefab loaded by GetCriticalDamageTextPrefab, which is the only method that reads
    /// or writes this field.
    /// </summary>
    private GameObject m_currencyTextPrefab;
    private GameObject m_healthSliderPrefab;
    private GameObject m_symbolPrefab;
    private GameObject m_damageEffectPrefab;

    // 화폐들
    [SerializeField] private Text m_textCurrentLevel;
    [SerializeField] private Text m_textGold;
    [SerializeField] private Animator m_animatorGold;
    [SerializeField] private Text m_textCrystal;
    [SerializeField] private Animator m_animatorCrystal;
    [SerializeField] private Text m_textGoldenKey;
    [SerializeField] private Animator m_animatorGoldenKey;
    [SerializeField] private Text m_textSoulStone;
    [SerializeField] private Animator m_animatorSoulStone;
    [SerializeField] private Text m_textHammer;
    [SerializeField] private Animator m_animatorHammer;
    [SerializeField] private Text m_textSword;
    [SerializeField] private Animator m_animatorSword;
    [SerializeField] private Text m_textBow;
    [SerializeField] private Animator m_animatorBow;
    [SerializeField] private Text m_textWand;
    [SerializeField] private Animator m_animatorWand;

    // 광고 티켓.
    [SerializeField] private GameObject m_objectReviveTicket;
    [SerializeField] private Text m_textReviveTicket;
    [SerializeField] private GameObject m_objectSkipAds;
    [SerializeField] private Text m_textSkipAds;

    // 보상상자.
    [SerializeField] private GameObject m_objectRewardBoxParent;
    /// <summary>
    /// Holds the reward from SetRewardBox until OnSelectRewardBox. While it is null,
    /// OnSelectRewardBox returns without doing anything.
    /// </summary>
    private RandomTableTargetData m_rewardBoxReward = null;
    /// <summary>
    /// When true, selecting the box grants the reward at once. When false, the player is first
    /// asked to watch a rewarded video.
    /// </summary>
    private bool m_rewardBoxNoAD = false;
    /// <summary>
    /// Seconds of real time left before the box hides itself. autoDestroyRewardBoxTimer counts this
    /// down, and the value is kept when the timer is stopped, so a restart resumes from the
    /// leftover seconds.
    /// </summary>
    private float m_rewardBoxRemainingSeconds = 0;
    /// <summary>
    /// Called after a reward box reward is granted, on both the direct path and the video path; it
    /// may stay null.
    /// </summary>
    private Action m_rewardBoxCooltimeSettingAction = null;

    // 화면 탭
    [SerializeField] private TabView m_tabView;
    [SerializeField] private UICharacterView m_equipmentView;
    [SerializeField] private UIPetView m_petView;
    [SerializeField] private UITreasureView m_treasureView;
    [SerializeField] private UIDungeonView m_dungeonView;
    [SerializeField] private UICompetitionView m_competitionView;
    [SerializeField] private UIMainStoreView m_mainStoreView;

    /// <summary>
    /// Seconds, counted with the time scale divided out, before an opened symbol description closes
    /// by itself.
    /// </summary>
    private float m_autoDisableSymbolDescriptionTime = 10;

    // 인 게임 우상단 공용 버튼
    [SerializeField] private Image m_imageTimeScale;
    [SerializeField] private Button m_buttonTimeScale;
    [SerializeField] private Sprite m_spriteSpeedx1;
    [SerializeField] private Sprite m_spriteSpeedx2;
    [SerializeField] private Sprite m_spriteSpeedx3;
    [SerializeField] private Text m_textTimeScale;
    // 공격버프
    [SerializeField] private Text m_textCooltimeAttackBuff;
    // 체력버프
    [SerializeField] private Text m_textCooltimeHealthBuff;
    [SerializeField] private Button m_buttonReincarnation;
    // 캐릭터 토글
    [SerializeField] private Button m_buttonCharacter;
    [SerializeField] private Image m_imageCharacterPortrait;
    /// <summary>
    /// ChangeCharacterPortrait indexes this list with a character id minus
    /// GameConstant.CharacterStartId.
    /// </summary>
    [SerializeField] private List<Sprite> m_spriteCharacterPortraits;
    // 스페셜 던전 탈출
    [SerializeField] private Button m_buttonOutDungeon;
    // 공용버튼 New 이미지
    [SerializeField] private Image m_imageNewPost;
    [SerializeField] private Image m_imageOption;
    [SerializeField] private Image m_imageMission;
    [SerializeField] private Image m_imageCollectionRedDot;

    [SerializeField] private GameObject m_effectEnableReincarnation;

    [SerializeField] private GameObject m_objectSymbolDescription;

    // 컨텐츠 오픈
    [SerializeField] private OpenContent m_openContentEquipment;
    [SerializeField] private OpenContent m_openContentPet;
    [SerializeField] private OpenContent m_openContentTreasure;
    [SerializeField] private OpenContent m_openContentDungeon;
    [SerializeField] private OpenContent m_openContentPvP;
    [SerializeField] private OpenContent m_openContentStore;

    // 다쳐서 회복중인 크리쳐들
    [SerializeField] private GameObject m_objectDiedCreatures;
    [SerializeField] private Text m_textDiedCreatures;

    // 액티브 스킬
    [SerializeField] private List<UIActiveSkill> m_activeSkills;

    public UICurrencyView costView;

    // 허수아비 던전 플레이 시간.
    [SerializeField] private Text m_textDungeonPlayTimeLeft;

    // 팁 초기화
    [SerializeField] private RectTransform m_rectTooltipParent;
    [SerializeField] private Text m_textTooltip;

    // 보스등장 이펙트.
    [SerializeField] private Animator m_objectBossEffect;

    // 이벤트
    [SerializeField] private StartSpecialDungeonEffect m_startSpecialDungeonEffect;
    [SerializeField] private StartPvPDungeonEffect m_startPvPDungeonEffect;

    // 인트로 연출
    [SerializeField] private ScreenEffect m_screenEffect;

    // 인트로때 껐다가 나타날 UIs.
    [SerializeField] private List<GameObject> m_objectContentsUIs;
    [SerializeField] private List<OpenContent> m_openContentsUIs;

    /// <summary>
    /// The values match the TabView tab indices that bottomTabChanged and TabOnSound use, for
    /// example 1 for the pet tab and 3 for the dungeon tab.
    /// </summary>
    public enum BottomTabType
    {
        Eqiupment = 0,
        Pet = 1,
        Treasure = 2,
        Dungeon = 3,
        PvP = 4,
        MainStore = 5
    }

    /// <summary>
    /// The order matters. The tab view is initialized before bottomTabChanged is subscribed, and
    /// the pools exist before any damage text is requested. The portrait comes from the first
    /// creature id of the normal-dungeon party, which must map into m_spriteCharacterPortraits.
    /// </summary>
    public override void Initialize()
    {
        m_isInitialized = true;
        
        this.checkiPhoneX();

        m_tabView.Initialize(true);

        this.registerCurrencyChangedActionEvents(true);
        this.registerBottomTabViewEvents(true);
        
        this.InitializePool();
        
        ChangeCharacterPortrait(UserManager.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds[0]);

        // Both are static events, so this screen stays subscribed until Dispose removes the
        // handlers.
        ClientTimeManager.TimeScaleChanged += setTimeScale;
        Dungeon.DungeonPlayTimeLeft += drawDungeonPlayTimeLeft;
    }

    private void checkiPhoneX()
    {
    }

    /// <summary>
    /// Runs separately from Initialize. It initializes each tab view and starts the tip coroutine,
    /// which loops until it is stopped.
    /// </summary>
    public void InitializeViews()
    {
        m_equipmentView.Initialize();
        m_petView.Initialize();
        m_treasureView.Initialize();
        m_dungeonView.Initialize();
        m_competitionView.Initialize();
        m_mainStoreView.Initialize();

        this.playTooltipText();
    }

    /// <summary>
    /// Undoes the subscriptions made in Initialize. Without this call, the static and singleton
    /// events keep references to this screen and keep calling into it.
    /// </summary>
    public override void Dispose()
    {
        this.registerCurrencyChangedActionEvents(false);
        this.registerBottomTabViewEvents(false);
        
        ClientTimeManager.TimeScaleChanged -= setTimeScale;
        Dungeon.DungeonPlayTimeLeft -= drawDungeonPlayTimeLeft;
    }

    /// <summary>
    /// Each view gets a chance to consume the back key in a fixed order: dungeon, competition, pet,
    /// treasure, main store. The first view that returns true ends handling. If none consumes it,
    /// the quit confirmation is shown, and the base result is returned without waiting for the
    /// player's answer.
    /// </summary>
    public override bool OnBackPressed()
    {
        if (m_dungeonView.OnBackPressed())
            return true;
        if (m_competitionView.OnBackPressed())
            return true;
        if (m_petView.OnBackPressed())
            return true;
        if (m_treasureView.OnBackPressed())
            return true;
        if (m_mainStoreView.OnBackPressed())
            return true;
        
        // 게임 종료 팝업 보여주기.
        PopupViewDelegate popupDelegate = new PopupViewDelegate();
        // Button index 1 quits the application; any other index does nothing here.
        popupDelegate.ButtonClicked += (index) =>
        {
            if (1 == index)
            {
                CommonLogic.ApplicationQuit();
            }
        };
        
        UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_quitgame"),
                                                             LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_quitgame"),
                                                             popupDelegate);
        
        return base.OnBackPressed();
    }

    public override void Open()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// The open-content locks are re-evaluated on every display, so a changed reincarnation count
    /// or cleared stage shows up the next time the screen is displayed.
    /// </summary>
    public override void Display(int type = 0)
    {
        base.Display(type);
        this.CheckReincarnationOpenContents(); // 환생 오픈컨텐츠 체크.
        this.CheckLastStageOpenContents(); // 스테이지 오픈컨텐츠 체크.
    }

    public override void Hide()
    {
    }

    public override void Close()
    {
    }

    public override UIType GetUIType()
    {
        return UIType.kGame;
    }

    /// <summary>
    /// Registers six named pools, each with a count, a reusable test, a factory, a reset and a
    /// destroy callback. Every reusable test accepts an object whose own active flag is off, so a
    /// pooled object goes back to its pool simply by being deactivated.
    /// </summary>
    private void InitializePool()
    {
        m_pool.Intialize();

        // 떨어지는 데미지 텍스트.
        m_pool.AddPool("DamageText", 30, ReusableDamageText, CreateDamageText, ResetDamageText, DestroyDamageText);
        // The opponent pool shares its reusable, reset and destroy callbacks with DamageText and
        // differs only in its factory and prefab.
        m_pool.AddPool("OpponentDamageText", 30, ReusableDamageText, CreateOpponentDamageText, ResetDamageText, DestroyDamageText);
        m_pool.AddPool("CriticalDamageText", 5, ReusableCriticalDamageText, CreateCriticalDamageText, ResetCriticalDamageText, DestroyCriticalDamageText);

        // 체력 슬라이더.
        m_pool.AddPool("HealthSlider", 20, ReusableHealthSlider, CreateHealthSlider, ResetHealthSlider, DestroyHealthSlider);

        // 캐릭터 몸 주변 이펙트 (원).
        m_pool.AddPool("Symbol", 20, ReusableSymbol, CreateSymbol, ResetSymbol, DestroySymbol);

        // 공격 적중 이펙트.
        m_pool.AddPool("DamageEffect", 10, ReusableDamageEffect, CreateDamageEffect, ResetDamageEffect, DestroyDamageEffect);
    }

    private GameObject CreateDamageText()
    {
        // Initialize is called once here, when the instance is created, and not on each reuse from
        // the pool.
        UIDamageText damageText = InstantiationHelper.Instantiate<UIDamageText>(this.GetDamagetTextPrefab(), m_pool.objectParent, false);
        damageText.Initialize();
        return damageText.gameObject;
    }

    private GameObject CreateOpponentDamageText()
    {
        UIDamageText damageText = InstantiationHelper.Instantiate<UIDamageText>(this.GetOpponentDamagetTextPrefab(), m_pool.objectParent, false);
        damageText.Initialize();
        return damageText.gameObject;
    }

    /// <summary>
    /// Moving the reused object to the last sibling index makes it draw above its siblings under
    /// the same parent, so a new number is not hidden behind older ones.
    /// </summary>
    private void ResetDamageText(GameObject damageTextObject)
    {
        damageTextObject.transform.SetSiblingIndex(damageTextObject.transform.parent.childCount - 1);
    }

    private void DestroyDamageText(GameObject damageTextObject)
    {
        GameObject.Destroy(damageTextObject);
    }

    public UIDamageText GetDamageText()
    {
        return m_pool.NextFreeObject<UIDamageText>("DamageText");
    }
    public UIDamageText GetOpponentDamageText()
    {
        return m_pool.NextFreeObject<UIDamageText>("OpponentDamageText");
    }


    /// <summary>
    /// An object counts as free only while its own active flag is off.
    /// </summary>
    private bool ReusableDamageText(GameObject damageTextObject)
    {
        return !damageTextObject.activeSelf;
    }

    /// <summary>
    /// Resources.Load returns null for a missing asset, so the null check also retries a failed
    /// load on the next call.
    /// </summary>
    private GameObject GetDamagetTextPrefab()
    {
        if (null == m_damagetTextPrefab)
        {
            m_damagetTextPrefab = Resources.Load<GameObject>("UI/Damage Text");
        }
        return m_damagetTextPrefab;
    }
    private GameObject GetOpponentDamagetTextPrefab()
    {
        if (null == m_opponentDamagetTextPrefab)
        {
            m_opponentDamagetTextPrefab = Resources.Load<GameObject>("UI/Opponent Damage Text");
        }
        return m_opponentDamagetTextPrefab;
    }

    private GameObject CreateCriticalDamageText()
    {
        UIDamageText damageText = InstantiationHelper.Instantiate<UIDamageText>(this.GetCriticalDamageTextPrefab(), m_pool.objectParent, false);
        damageText.Initialize();
        return damageText.gameObject;
    }

    private void ResetCriticalDamageText(GameObject currencyTextObject)
    {
        currencyTextObject.transform.SetSiblingIndex(currencyTextObject.transform.parent.childCount - 1);
    }

    private void DestroyCriticalDamageText(GameObject currencyTextObject)
    {
        GameObject.Destroy(currencyTextObject);
    }

    public UIDamageText GetCriticalDamageText()
    {
        return m_pool.NextFreeObject<UIDamageText>("CriticalDamageText");
    }

    private bool ReusableCriticalDamageText(GameObject currencyTextObject)
    {
        return !currencyTextObject.activeSelf;
    }

    private GameObject GetCriticalDamageTextPrefab()
    {
        if (null == m_currencyTextPrefab)
        {
            m_currencyTextPrefab = Resources.Load<GameObject>("UI/CriticalDamage Text");
        }
        return m_currencyTextPrefab;
    }

    private GameObject CreateHealthSlider()
    {
        UIHealthSlider healthSlider = InstantiationHelper.Instantiate<UIHealthSlider>(this.GetHealthSliderPrefab(), m_pool.objectParent, false);
        healthSlider.Initialize();
        return healthSlider.gameObject;
    }

    private void ResetHealthSlider(GameObject healthSliderObject)
    {
        // Follows the same draw-order rule as ResetDamageText: the reused slider moves to the end
        // of the sibling list.
        healthSliderObject.transform.SetSiblingIndex(healthSliderObject.transform.parent.childCount - 1);
    }

    private void DestroyHealthSlider(GameObject healthSliderObject)
    {
        GameObject.Destroy(healthSliderObject);
    }

    public UIHealthSlider GetHealthSlider()
    {
        return m_pool.NextFreeObject<UIHealthSlider>("HealthSlider");
    }

    private bool ReusableHealthSlider(GameObject healthSliderObject)
    {
        return !healthSliderObject.activeSelf;
    }

    private GameObject GetHealthSliderPrefab()
    {
        if (null == m_healthSliderPrefab)
        {
            m_healthSliderPrefab = Resources.Load<GameObject>("UI/Health Slider");
        }
        return m_healthSliderPrefab;
    }

    // 이펙트 - 크리쳐 몸의 중심에 표시되는 일종의 광역 마법진.
    private GameObject GetSymbolPrefab()
    {
        if (null == m_symbolPrefab)
        {
            m_symbolPrefab = Resources.Load<GameObject>("UI/Symbol");
        }
        return m_symbolPrefab;
    }
    private GameObject CreateSymbol()
    {
        UISymbol symbol = InstantiationHelper.Instantiate<UISymbol>(this.GetSymbolPrefab(), m_pool.objectParent, false);
        // The new symbol is deactivated at once, so ReusableSymbol treats it as free until a
        // caller activates it.
        symbol.gameObject.SetActive(false);
        return symbol.gameObject;
    }
    private void ResetSymbol(GameObject symbolObject)
    {
        // SetAsLastSibling has the same effect as the childCount - 1 index used by the other reset
        // callbacks.
        symbolObject.transform.SetAsLastSibling();
    }

    private void DestroySymbol(GameObject symbolObject)
    {
        GameObject.Destroy(symbolObject);
    }

    public UISymbol GetSymbol()
    {
        return m_pool.NextFreeObject<UISymbol>("Symbol");
    }

    private bool ReusableSymbol(GameObject symbolObject)
    {
        return !symbolObject.activeSelf;
    }

    // 이펙트 - 중립 데미지 이펙트. / 크리티컬 데미지 이펙트.
    private GameObject CreateDamageEffect()
    {
        // Unlike the other factories, this one passes null instead of m_pool.objectParent, and the
        // matching reset callback does nothing.
        Animator damageEffect = InstantiationHelper.Instantiate<Animator>(GetDamageEffectPrefab(), null);
        return damageEffect.gameObject;
    }
    private void ResetDamageEffect(GameObject damageEffectObject)
    {
    }
    private void DestroyDamageEffect(GameObject damageEffectObject)
    {
        GameObject.Destroy(damageEffectObject);
    }
    public Animator GetDamageEffect()
    {
        return m_pool.NextFreeObject<Animator>("DamageEffect");
    }
    private bool ReusableDamageEffect(GameObject damageEffectObject)
    {
        return !damageEffectObject.activeSelf;
    }
    private GameObject GetDamageEffectPrefab()
    {
        if (null == m_damageEffectPrefab)
        {
            m_damageEffectPrefab = Resources.Load<GameObject>("damage_effect");
        }
        return m_damageEffectPrefab;
    }

    /// <summary>
    /// Copies the target's world position, activates the pooled effect and plays the state on layer
    /// 0 from normalized time 0, so a reused effect restarts from the beginning. The effect returns
    /// to the pool only when its object is inactive again.
    /// </summary>
    public void DisplayDamageEffect(Transform target)
    {
        Animator effect = this.GetDamageEffect();
        effect.transform.position = target.transform.position;
        effect.gameObject.SetActive(true);
        effect.Play("damage_effect", 0, 0);
    }
    /// <summary>
    /// Works like DisplayDamageEffect but plays the critical state, drawing from the same
    /// DamageEffect pool.
    /// </summary>
    public void DisplayCriticalDamageEffect(Transform target)
    {
        Animator effect = this.GetDamageEffect();
        effect.transform.position = target.transform.position;
        effect.gameObject.SetActive(true);
        effect.Play("damage_effect_critical", 0, 0);
    }

    /// <summary>
    /// The three Draw*Text methods differ only in the pool they use. Each takes a free text,
    /// anchors it two units above the target, sets the string with the value 30 and plays the Basic
    /// animation.
    /// </summary>
    public void DrawDamageText(GameObject target, string text, bool alwaysFollow = false)
    {
        UIDamageText damageText = this.GetDamageText();
        damageText.SetTarget(target, Vector3.up * 2f, false);
        damageText.DrawDamageText(text, 30);
        damageText.Play(UIDamageText.AnimationType.Basic, 1);
    }

    public void DrawOpponentDamageText(GameObject target, string text, bool alwaysFollow = false)
    {
        UIDamageText damageText = this.GetOpponentDamageText();
        damageText.SetTarget(target, Vector3.up * 2f, false);
        damageText.DrawDamageText(text, 30);
        damageText.Play(UIDamageText.AnimationType.Basic, 1);
    }

    public void DrawCriticalDamageText(GameObject target, string text, bool alwaysFollow = false)
    {
        UIDamageText damageText = this.GetCriticalDamageText();
        damageText.SetTarget(target, Vector3.up * 2f, false);
        damageText.DrawDamageText(text, 30);
        damageText.Play(UIDamageText.AnimationType.Basic, 1);
    }

    public void ShowUI()
    {

    }

    public void HideUI()
    {

    }

    /// <summary>
    /// SetCurrentLevelText, SetCurrentKillCountText and SetBattleText all write the same text
    /// field, so the last call wins. For level 12 the text is the localized stage word, a space,
    /// and 12.
    /// </summary>
    public void SetCurrentLevelText(int level)
    {
        m_textCurrentLevel.text = string.Format("{0} {1}", LogicDataManager.Instance.StringBagStorage.GetString("ui_stageenglish"), level);
    }

    public void SetCurrentKillCountText(int count)
    {
        // The localized string is used as the format pattern, so it needs a {0} placeholder for
        // the count.
        m_textCurrentLevel.text = string.Format(LogicDataManager.Instance.StringBagStorage.GetString("ui_monsterattack_toptext"), count);
    }

    public void SetBattleText()
    {
        m_textCurrentLevel.text = "Battle";
    }

    /// <summary>
    /// Adds or removes the same thirteen handlers depending on enable. Two calls with true
    /// subscribe each handler twice, so calls must alternate between true and false.
    /// </summary>
    private void registerCurrencyChangedActionEvents(bool enable)
    {
        if (enable)
        {
            UserManager.Instance.GoldChanged += this.SetGold;
            UserManager.Instance.CrystalChanged += this.SetCrystal;
            UserManager.Instance.GoldenKeyChanged += this.SetGoldenKey;
            UserManager.Instance.SoulStoneChanged += this.SetSoulStone;
            UserManager.Instance.HammerChanged += this.SetHammer;
            UserManager.Instance.SwordChanged += this.SetSword;
            UserManager.Instance.BowChanged += this.SetBow;
            UserManager.Instance.WandChanged += this.SetWand;
            UserManager.Instance.ReviveTicketChanged += this.SetReviveTicket;
            UserManager.Instance.ADSkipTicketChanged += this.SetADSkipTicket;
            Dungeon.LevelChanged += this.levelChanged;
            UserPet.NewPetAdded += this.newPetAdded;
            UserTreasure.NewTreasureAdded += this.newTreasureAdded;
        }
        else
        {
            UserManager.Instance.GoldChanged -= this.SetGold;
            UserManager.Instance.CrystalChanged -= this.SetCrystal;
            UserManager.Instance.GoldenKeyChanged -= this.SetGoldenKey;
            UserManager.Instance.SoulStoneChanged -= this.SetSoulStone;
            UserManager.Instance.HammerChanged -= this.SetHammer;
            UserManager.Instance.SwordChanged -= this.SetSword;
            UserManager.Instance.BowChanged -= this.SetBow;
            UserManager.Instance.WandChanged -= this.SetWand;
            UserManager.Instance.ReviveTicketChanged -= this.SetReviveTicket;
            UserManager.Instance.ADSkipTicketChanged -= this.SetADSkipTicket;
            Dungeon.LevelChanged -= this.levelChanged;
            UserPet.NewPetAdded -= this.newPetAdded;
            UserTreasure.NewTreasureAdded -= this.newTreasureAdded;
        }
    }

    /// <summary>
    /// Each currency setter writes the formatted value. Only while the counter is active in the
    /// hierarchy does it enable the animator and replay Currency_Text from the start, so each
    /// change pulses the counter.
    /// </summary>
    public void SetGold(BigInteger value)
    {
        m_textGold.text = value.ToAlphabetString();
        if (m_animatorGold.gameObject.activeInHierarchy == true)
        {
            m_animatorGold.enabled = true;
            m_animatorGold.Play("Currency_Text", 0, 0);
        }
    }

    public void SetCrystal(BigInteger value)
    {
        // Crystal uses plain ToString, so it shows all digits rather than the ToAlphabetString
        // form used by the other counters.
        m_textCrystal.text = value.ToString();
        if (m_animatorCrystal.gameObject.activeInHierarchy == true)
        {
            m_animatorCrystal.enabled = true;
            m_animatorCrystal.Play("Currency_Text", 0, 0);
        }
    }

    public void SetGoldenKey(BigInteger value)
    {
        m_textGoldenKey.text = value.ToAlphabetString();
        if (m_animatorGoldenKey.gameObject.activeInHierarchy == true)
        {
            m_animatorGoldenKey.enabled = true;
            m_animatorGoldenKey.Play("Currency_Text", 0, 0);
        }
    }

    public void SetSoulStone(BigInteger value)
    {
        m_textSoulStone.text = value.ToAlphabetString();
        if (m_animatorSoulStone.gameObject.activeInHierarchy == true)
        {
            m_animatorSoulStone.enabled = true;
            m_animatorSoulStone.Play("Currency_Text", 0, 0);
        }
    }

    public void SetHammer(BigInteger value)
    {
        m_textHammer.text = value.ToAlphabetString();
        if (m_animatorHammer.gameObject.activeInHierarchy == true)
        {
            m_animatorHammer.enabled = true;
            m_animatorHammer.Play("Currency_Text", 0, 0);
        }
    }

    public void SetSword(BigInteger value)
    {
        m_textSword.text = value.ToAlphabetString();
        if (m_animatorSword.gameObject.activeInHierarchy == true)
        {
            m_animatorSword.enabled = true;
            m_animatorSword.Play("Currency_Text", 0, 0);
        }
    }

    public void SetBow(BigInteger value)
    {
        m_textBow.text = value.ToAlphabetString();
        if (m_animatorBow.gameObject.activeInHierarchy == true)
        {
            m_animatorBow.enabled = true;
            m_animatorBow.Play("Currency_Text", 0, 0);
        }
    }

    public void SetWand(BigInteger value)
    {
        m_textWand.text = value.ToAlphabetString();
        if (m_animatorWand.gameObject.activeInHierarchy == true)
        {
            m_animatorWand.enabled = true;
            m_animatorWand.Play("Currency_Text", 0, 0);
        }
    }

    /// <summary>
    /// The ticket badge is shown only for a positive count. Zero or a negative value hides it, but
    /// the number is still written.
    /// </summary>
    public void SetReviveTicket(int value)
    {
        m_textReviveTicket.text = string.Format("{0}", value);
        m_objectReviveTicket.SetActive(value > 0);
    }

    public void SetADSkipTicket(int value)
    {
        m_textSkipAds.text = string.Format("{0}", value);
        m_objectSkipAds.SetActive(value > 0);
    }
    
    /// <summary>
    /// activeSelf ignores parents, so this returns the box's own flag even when an ancestor is
    /// hidden.
    /// </summary>
    public bool IsRewardBoxDisplaying()
    {
        return m_objectRewardBoxParent.activeSelf;
    }
    
    /// <summary>
    /// Only stores the data; nothing is shown until DisplayRewardBox is called with true.
    /// </summary>
    public void SetRewardBox(RandomTableTargetData rewardData, bool noAD)
    {
        m_rewardBoxReward = rewardData;
        m_rewardBoxNoAD = noAD;
    }

    public void SetRewardBoxCooltimeAction(Action cooltimeSettingAction)
    {
        m_rewardBoxCooltimeSettingAction = cooltimeSettingAction;
    }

    /// <summary>
    /// Any running countdown is stopped first, so two timers never decrement the same field. With
    /// display true, the remaining time is reset to duration. StartCoroutine runs the coroutine up
    /// to its first yield immediately, so a duration of 0 hides the box again within this same
    /// call.
    /// </summary>
    public void DisplayRewardBox(bool display, float duration = 0.0f)
    {
        m_objectRewardBoxParent.SetActive(display);

        StopCoroutine("autoDestroyRewardBoxTimer");
        if (display == true)
        {
            m_rewardBoxRemainingSeconds = duration;
            StartCoroutine("autoDestroyRewardBoxTimer");
        }
    }
    
    private IEnumerator autoDestroyRewardBoxTimer()
    {
        while (0 < m_rewardBoxRemainingSeconds)
        {
            if (Time.timeScale > 0)
            {
                // Time.deltaTime is scaled, so dividing by Time.timeScale gives real elapsed time.
                // At time scale 2, a 0.02 s frame gives a deltaTime of 0.04 and subtracts 0.02. At
                // time scale 0 nothing is subtracted, and the box waits.
                m_rewardBoxRemainingSeconds -= (Time.deltaTime / Time.timeScale);
            }

            yield return null;
        }
        
        this.DisplayRewardBox(false, 0);
    }

    /// <summary>
    /// Grants the stored reward either at once or after a rewarded video. In the video branch the
    /// countdown is paused while the question popup is up, and declining resumes it from the
    /// seconds left. A successful video grants the reward, hides the box and runs the cooldown
    /// action, just like the direct branch.
    /// </summary>
    public void OnSelectRewardBox()
    {
        if (null == m_rewardBoxReward)
        {
            return;
        }

        if (true == m_rewardBoxNoAD)
        {
            // 광고를 보지 않고 획득
            UserManager.Instance.AddReward(m_rewardBoxReward, "일반던전상자");
            
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_mail_reward"),
                                                                 LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_bonusboxresult"),
                                                                 (CostType)m_rewardBoxReward.target,
                                                                 m_rewardBoxReward.count,
                                                                 m_rewardBoxReward.option);

            this.DisplayRewardBox(false);
            
            if (null != m_rewardBoxCooltimeSettingAction)
            {
                m_rewardBoxCooltimeSettingAction();
            }
        }
        else
        {
            PopupViewDelegate delegation = new PopupViewDelegate();
            delegation.ButtonClicked += (selected) => {
                if (selected == 1) {
                    // The indicator stays up during the video request and is hidden in its
                    // callback whatever the result.
                    UIIndicator.Display(true, true);
                    ADManager.Instance.ShowRewardVideo((result, useADSkipTicket) => {
                        UIIndicator.Display(false, true);
                        if (result == true) {
                            UserManager.Instance.AddReward(m_rewardBoxReward, "일반던전상자");

                            // When useADSkipTicket is true, the popup shows the
                            // popup_desc_adsbox_ticket text instead of popup_desc_ads_reward.
                            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_ads_reward"),
                                                                                 (false == useADSkipTicket ? LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_ads_reward") : LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_adsbox_ticket")),
                                                                                 (CostType)m_rewardBoxReward.target,
                                                                                 m_rewardBoxReward.count,
                                                                                 m_rewardBoxReward.option);

                            this.DisplayRewardBox(false);
                            
                            if (null != m_rewardBoxCooltimeSettingAction)
                            {
                                m_rewardBoxCooltimeSettingAction();
                            }

                        }
                    }, "일반던전 광고상자");
                } else {
                    // The timer was stopped when this popup opened, so this restart continues from
                    // the remaining seconds.
                    StartCoroutine("autoDestroyRewardBoxTimer");
                }
            };
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                                                                 LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_randombox_ads"),
                                                                 (CostType)m_rewardBoxReward.target,
                                                                 m_rewardBoxReward.count,
                                                                 m_rewardBoxReward.option,
                                                                 delegation,
                                                                 true);
            // This runs right after the popup is requested and before any button can be pressed,
            // so the box cannot expire while the player is deciding.
            this.StopCoroutine("autoDestroyRewardBoxTimer");
        }
    }

    public void Tab(int index)
    {
        // Passes false as the second argument, unlike TabOnSound, which passes true.
        m_tabView.Tab(index, false);
    }

    private void registerBottomTabViewEvents(bool enable)
    {
        if (enable)
        {
            m_tabView.TabChanged += this.bottomTabChanged;
        }
        else
        {
            m_tabView.TabChanged -= this.bottomTabChanged;
        }
    }

    /// <summary>
    /// When the pet tab (1) or the dungeon tab (3) is current, the switch is passed as a callback
    /// to that view's CheckChangePartyView, so the view decides whether and when the tab actually
    /// changes. From any other tab, the switch happens at once.
    /// </summary>
    public void TabOnSound(int tabType)
    {
        if (1 == m_tabView.CurrentActiveTabIndex)
        {
            m_petView.CheckChangePartyView(() => { m_tabView.Tab(tabType, true); });
        }
        else if (3 == m_tabView.CurrentActiveTabIndex)
        {
            m_dungeonView.CheckChangePartyView(() => { m_tabView.Tab(tabType, true); });
        }
        else
        {
            m_tabView.Tab(tabType, true);
        }
    }

    /// <summary>
    /// Resets the newly selected view to its default page; no view call is made for MainStore. The
    /// cost bar is set to gold, golden key and crystal for every index, MainStore included.
    /// </summary>
    private void bottomTabChanged(int index, bool refresh)
    {
        switch ((BottomTabType)index)
        {
            case BottomTabType.Eqiupment:
                m_equipmentView.Tab(0);
                break;
            case BottomTabType.Pet:
                m_petView.Tab(UIPetView.TabType.Level);
                break;
            case BottomTabType.Treasure:
                m_treasureView.Tab(UITreasureView.TabType.Level);
                break;
            case BottomTabType.Dungeon:
                m_dungeonView.DisplayView(UIDungeonView.ViewState.DungeonList);
                break;
            case BottomTabType.PvP:
                m_competitionView.DisplayView(UICompetitionView.ViewState.List);
                break;
        }

        costView.Display(CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
    }

    /// <summary>
    /// Refreshes the portrait and five views; the competition view has no refresh call here.
    /// </summary>
    public void TotalRefreshView()
    {
        this.ChangeCharacterPortrait(UserManager.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds[0]);
        m_equipmentView.ResetView(true);
        m_petView.RefreshView();
        m_treasureView.RefreshView();
        m_dungeonView.RefreshView();
        m_mainStoreView.RefreshView();
    }

    public UICharacterView GetEquipmentView()
    {
        return m_equipmentView;
    }

    public UIPetView GetPetView()
    {
        return m_petView;
    }

    public UITreasureView GetTreasureView()
    {
        return m_treasureView;
    }

    public UIDungeonView GetDungeonView()
    {
        return m_dungeonView;
    }

    public UICompetitionView GetCompetitionView()
    {
        return m_competitionView;
    }

    public UIMainStoreView GetMainStoreView()
    {
        return m_mainStoreView;
    }

    /// <summary>
    /// Maps the scale to an icon: 2 or more shows the x3 sprite, 1.5 up to 2 shows x2, and anything
    /// lower shows x1, so 1.5 shows x2. The text is cleared and the countdown stopped first, so
    /// returning to normal speed leaves no stale timer. The countdown restarts only for the faster
    /// scales.
    /// </summary>
    private void setTimeScale(float timeScale)
    {
        m_textTimeScale.text = string.Empty;

        StopCoroutine("remainingGameSpeedBuffTimer");

        if (timeScale >= 2f)
        {
            m_imageTimeScale.sprite = m_spriteSpeedx3;
            StartCoroutine("remainingGameSpeedBuffTimer");
        }
        else if (timeScale >= 1.5f)
        {
            m_imageTimeScale.sprite = m_spriteSpeedx2;
            StartCoroutine("remainingGameSpeedBuffTimer");
        }
        else
        {
            m_imageTimeScale.sprite = m_spriteSpeedx1;
        }
    }

    public void OnClickGameSpeedButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        UIManager.Instance.PopupController.DisplayPurchaseGameSpeedPopup();
    }

    /// <summary>
    /// Finds the latest expiry among the player's game-speed passives that have not yet expired,
    /// starting from the current time. If none qualifies, expiredTime equals now and the loop below
    /// never runs.
    /// </summary>
    private IEnumerator remainingGameSpeedBuffTimer()
    {
        DateTime expiredTime = ClientTimeManager.Instance.UtcTime;

        List<DSClientData.RewardPassiveInfo>  rewardPassiveInfoList =  UserManager.Instance.rewardPassiveInfoList.rewardPassiveInfoList;
        for (int index = 0 ; index < rewardPassiveInfoList.Count ; ++index)
        {
            // The dictionary indexer throws if a reward passive id is missing from
            // PassiveDataDict.
            PassiveData passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[rewardPassiveInfoList[index].passiveId];
            if (passiveData.target_type == (int)PassiveTargetType.kGameSpeed_Fix && 
                rewardPassiveInfoList[index].expiredTime >= expiredTime)
            {
                expiredTime = rewardPassiveInfoList[index].expiredTime;
            }
        }

        string days = LogicDataManager.Instance.StringBagStorage.GetString("ui_days");
        
        DateTime utcTime = ClientTimeManager.Instance.UtcTime;
        while (expiredTime > utcTime)
        {
            TimeSpan remainingTime = expiredTime - utcTime;
            // The display format depends on the time left: over one day shows whole days and the
            // localized day word, over one hour shows hours:minutes, otherwise minutes:seconds.
            // For example, 1 day 3 hours shows 1 and the day word, 2 h 5 min shows 2:05, and 4 min
            // 7 s shows 04:07.
            if (remainingTime.TotalDays > 1)
            {
                m_textTimeScale.text = string.Format("{0:####}{1}", remainingTime.Days, days);
            }
            else if (remainingTime.TotalHours > 1)
            {
                m_textTimeScale.text = string.Format("{0:##}:{1:00}", remainingTime.Hours, remainingTime.Minutes);
            }
            else
            {
                m_textTimeScale.text = string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
            }

            // The clock is read again only after yielding, so the text refreshes once per frame
            // until the expiry passes.
            yield return null;
            utcTime = ClientTimeManager.Instance.UtcTime;
        }

        m_textTimeScale.text = string.Empty;
    }

    /// <summary>
    /// For the attack and health buff products, compares the seconds since the last purchase with
    /// the product's cost_cooltime. Inside the cooldown, a named timer starts with the elapsed
    /// seconds; otherwise the label is cleared. Without saved store info, both labels are cleared.
    /// </summary>
    public void CheckTopMenuBuffIconTimer()
    {
        DateTime now =  ClientTimeManager.Instance.UtcTime;
        
        int attackBuffId = (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_atkup_button_1;
        int healthBuffId = (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_hpup_button_1;

        DSClientData.NormalStoreInfo storeInfo = ClientSaveData.LoadNormalStoreInfo();
        if (null != storeInfo)
        {
            // 공격버프 타이머
            DSClientData.StoreProductInfo attackBuff = storeInfo.products.Find(x => x.storeProductDataId == attackBuffId);
            if (null != attackBuff)
            {
                StoreProductData priceData = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[attackBuffId];
                // Example: a purchase 150 s ago with a cooltime of 600 gives 150, which is under
                // 600, so the timer counts down from 07:30.
                double difference = (now - attackBuff.lastPurchaseTime).TotalSeconds;
                StopCoroutine("remainingAttackBuffTimer");
                if (difference < priceData.cost_cooltime)
                {
                    // The elapsed seconds reach the coroutine as its single argument through the
                    // string overload of StartCoroutine.
                    StartCoroutine("remainingAttackBuffTimer", difference);
                }
                else
                {
                    m_textCooltimeAttackBuff.text = string.Empty;
                }
            }
            else
            {
                m_textCooltimeAttackBuff.text = string.Empty;
            }
            
            // 체력버프 타이머
            DSClientData.StoreProductInfo healthBuff = storeInfo.products.Find(x => x.storeProductDataId == healthBuffId);
            if (null != healthBuff)
            {
                StoreProductData priceData = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[healthBuffId];
                double difference = (now - healthBuff.lastPurchaseTime).TotalSeconds;
                StopCoroutine("remainingHealthBuffTimer");
                if (difference < priceData.cost_cooltime)
                {
                    StartCoroutine("remainingHealthBuffTimer", difference);
                }
                else
                {
                    m_textCooltimeHealthBuff.text = string.Empty;
                }
            }
            else
            {
                m_textCooltimeHealthBuff.text = string.Empty;
            }
        }
        else
        {
            m_textCooltimeAttackBuff.text = string.Empty;
            m_textCooltimeHealthBuff.text = string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds the expiry as now plus the cooltime minus the elapsed seconds passed in. It then
    /// updates a minutes:seconds label each frame and clears it at expiry. Only the Minutes and
    /// Seconds components of the span are printed.
    /// </summary>
    private IEnumerator remainingAttackBuffTimer(double seconds)
    {
        int attackBuffId = (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_atkup_button_1;
        StoreProductData data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[attackBuffId];
        
        DateTime utcTime = ClientTimeManager.Instance.UtcTime;
        DateTime expiredTime = utcTime.AddSeconds(data.cost_cooltime - seconds);

        while (expiredTime > utcTime)
        {
            TimeSpan remainingTime = expiredTime - utcTime;
            m_textCooltimeAttackBuff.text = string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
            yield return null;
            utcTime = ClientTimeManager.Instance.UtcTime;
        }
        
        m_textCooltimeAttackBuff.text = string.Empty;
    }

    /// <summary>
    /// Runs the same countdown as remainingAttackBuffTimer, for the health buff product and its
    /// label.
    /// </summary>
    private IEnumerator remainingHealthBuffTimer(double seconds)
    {
        int healthBuffId = (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_hpup_button_1;
        StoreProductData data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[healthBuffId];

        DateTime utcTime = ClientTimeManager.Instance.UtcTime;
        DateTime expiredTime = utcTime.AddSeconds(data.cost_cooltime - seconds);

        while (expiredTime > utcTime)
        {
            TimeSpan remainingTime = expiredTime - utcTime;
            m_textCooltimeHealthBuff.text = string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
            yield return null;
            utcTime = ClientTimeManager.Instance.UtcTime;
        }
        
        m_textCooltimeHealthBuff.text = string.Empty;
    }
    
    public void OnClickAttackBuffButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        UIManager.Instance.PopupController.DisplayPurchaseAttackBuffPopup();
    }
    public void OnClickHealthBuffButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        UIManager.Instance.PopupController.DisplayPurchaseHealthBuffPopup();
    }


    /// <summary>
    /// The effect turns on once the level passes the configured minimum stage. With
    /// resurrection_min_stage at 50, level 51 enables it and level 50 does not. SetActive is called
    /// only when the wanted state differs from the current one.
    /// </summary>
    private void levelChanged(int level)
    {
        // 환생가능 버튼 이펙트.
        double resurrectionMinStage = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_min_stage;
        bool enable = level >= (resurrectionMinStage + 1);
        if (m_effectEnableReincarnation.activeSelf != enable)
        {
            m_effectEnableReincarnation.SetActive(enable);
        }
    }

    /// <summary>
    /// Only kPet pets count. The collection dot is on when exactly one such pet exists and off
    /// otherwise, so adding a second pet turns it off.
    /// </summary>
    private void newPetAdded(Pet pet)
    {
        if (PetType.kPet == pet.petType)
        {
            List<Pet> pets = UserManager.Instance.userPet.pets.FindAll(x => PetType.kPet == x.petType);
            this.EnableNewCollectionImage(null != pets && 1 == pets.Count);
        }
    }

    /// <summary>
    /// Applies the same rule to treasures: the dot is on only when the treasure list holds exactly
    /// one entry.
    /// </summary>
    private void newTreasureAdded(Treasure treasure)
    {
            this.EnableNewCollectionImage(1 == UserManager.Instance.userTreasure.treasures.Count);
    }

    public void EnableNewPostImage(bool enable)
    {
        m_imageNewPost.enabled = enable;
    }

    public void EnableNewMissionImage(bool enable)
    {
        m_imageMission.enabled = enable;
    }

    public void EnableNewSettingImage(bool enable)
    {
        m_imageOption.enabled = enable;
    }

    public void EnableNewCollectionImage(bool enable)
    {
        m_imageCollectionRedDot.enabled = enable;
    }

    /// <summary>
    /// Subtracts GameConstant.CharacterStartId from the id to get a list index, so an id two above
    /// that start picks the third sprite. The result must fall inside the list, or the indexer
    /// throws.
    /// </summary>
    public void ChangeCharacterPortrait(ulong id)
    {
        int index = (int)id - GameConstant.CharacterStartId;
        m_imageCharacterPortrait.sprite = m_spriteCharacterPortraits[index]; 
    }

    public void OnClickGameCenterButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        // When the local user is not authenticated, the click only plays the sound.
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Ignored while the normal dungeon's reincarnation effect is playing. Otherwise the popup
    /// opens only in the normal dungeon; in any other dungeon, a tooltip explains the restriction.
    /// </summary>
    public void OnClickOpenReincarnationButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));

        DungeonNormal normalDungeon = DungeonManager.Instance.GetNormalDungeon();
        Dungeon currentDungeon = DungeonManager.Instance.GetCurrentDungeon();
        if (false == normalDungeon.IsReincarnationEffectPlaying())
        {
            if (DungeonType.kNormal == currentDungeon.GetDungeonType())
            {
                UIManager.Instance.PopupController.DisplayReincarnationPopup();
            }
            else
            {
                TooltipTextComponent.DrawTooltipText(LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_specialdungeonrestrictionfunction"));
            }
        }
    }

    public void OnClickOpenMissionButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        UIManager.Instance.PopupController.DisplayMissionPopup();
    }

    public void OnClickOpenRankingButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));

        this.updateStageRankingData();
    }

    /// <summary>
    /// On success, opens the ranking screen. On failure, the alert's description key is built from
    /// the error, so an error whose ToString gives X looks up popup_desc_X.
    /// </summary>
    private void updateStageRankingData()
    {
        TMonoSingleton<UserManager>.Instance.userRanking.RequestTotalRankingInfo("weeklyscore_season2",
                                                                                     "defaultrankingtype_season2",
                                                                                     "monsterattackrankingtype_season2",
                                                                                     (success, error) =>
                                                                                     {
                                                                                         if (success == true)
                                                                                             TMonoSingleton<UIManager>.Instance.Open(UIType.kRanking, 0, false);
                                                                                         else
                                                                                             TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null);
                                                                                     },1,50);
    }

    public void OnClickOpenCollectionButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        UIManager.Instance.PopupController.DisplayCollectionPopup(0);
    }

    public void OnClickOpenCharacterButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        UIManager.Instance.PopupController.DisplayUserInformationPopup();
    }

    public void OnClickOpenSettingButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        UIManager.Instance.PopupController.DisplaySettingPopup();
    }

    public void OnClickOpenPostBoxButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        // Stopping by name first drops an earlier run that was started by name, so each click
        // begins a fresh check.
        StopCoroutine("checkNewPostAndOpen");
        StartCoroutine("checkNewPostAndOpen");
    }

    /// <summary>
    /// Shows the indicator. If the service is running, it requests new posts, polls a flag each
    /// frame until the callback sets it, then opens the post box. Otherwise it starts the service,
    /// waits one second of scaled time, hides the indicator, and tries again while the service is
    /// enabled or still starting.
    /// </summary>
    private IEnumerator checkNewPostAndOpen()
    {
        UIIndicator.Display(true, true);

        if (PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsEnableService())
        {
            bool receiveServerResponse = false;

            TMonoSingleton<UserManager>.Instance.userPost.CheckNewPosts(()=>
                                                                        {
                                                                            receiveServerResponse = true;
                                                                        });
            
            while (false == receiveServerResponse)
            {
                yield return null;
            }
            
            UIManager.Instance.PopupController.DisplayPostBoxPopup();

            UIIndicator.Display(false, true);
        }
        else
        {
            PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.StartService();
            yield return new WaitForSeconds(1);
            UIIndicator.Display(false, true);
            if (PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsEnableService() || PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsStartingService())
            {
                // The retry is started from the IEnumerator rather than by name, so it is not the
                // instance that the named StopCoroutine in OnClickOpenPostBoxButton targets.
                StartCoroutine(checkNewPostAndOpen());
            }
        }
    }
    
    /// <summary>
    /// Only a special dungeon is affected. The as-cast gives null for any other dungeon type, and
    /// the click then only plays the sound. The dungeon moves to kStop before FailDungeon runs.
    /// </summary>
    public void OnClickOutDungeonButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));

        DungeonSpecial currentDungeon = DungeonManager.Instance.GetCurrentDungeon() as DungeonSpecial;
        if (null != currentDungeon)
        {
            currentDungeon.ChangeState(DungeonState.kStop);
            currentDungeon.FailDungeon();
        }
    }

    /// <summary>
    /// Toggles the description. The auto-close timer is stopped first and started again only when
    /// opening, so closing by hand leaves no timer running.
    /// </summary>
    public void OnClickSymbolDescriptionButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));

        StopCoroutine("autoDisableSymbolDescription");
        if (m_objectSymbolDescription.activeSelf)
        {
            this.displaySymbolDescriptionView(false);
        }
        else
        {
            this.displaySymbolDescriptionView(true);
            StartCoroutine("autoDisableSymbolDescription");
        }
    }

    private void displaySymbolDescriptionView(bool display)
    {
        m_objectSymbolDescription.SetActive(display);
    }

    /// <summary>
    /// Counts real time the same way as the reward box timer, dividing scaled deltaTime by
    /// timeScale, and pauses while the time scale is 0. After m_autoDisableSymbolDescriptionTime
    /// seconds, it hides the description.
    /// </summary>
    private IEnumerator autoDisableSymbolDescription()
    {
        float time = 0;
        while (time < m_autoDisableSymbolDescriptionTime)
        {
            if (Time.timeScale > 0)
            {
                time += Time.deltaTime / Time.timeScale;
            }
            
            yield return null;
        }
        
        this.displaySymbolDescriptionView(false);
    }

    public void CheckReincarnationOpenContents()
    {
        Dictionary<OpenContentType, double> openContentCondition = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.openContentCondition; // 환생 횟수가 얼마나 되는지.

        int reincarnationCount = UserManager.Instance.reincarnationCount;

        // Equipment, treasure, dungeon and PvP are checked against the reincarnation count. A
        // missing OpenContentType key makes the dictionary indexer throw.
        m_openContentEquipment.SetCondition(reincarnationCount, openContentCondition[OpenContentType.Equipment], true);
        m_openContentTreasure.SetCondition(reincarnationCount, openContentCondition[OpenContentType.Treasure], true);
        m_openContentDungeon.SetCondition(reincarnationCount, openContentCondition[OpenContentType.Dungeon], true);
        m_openContentPvP.SetCondition(reincarnationCount, openContentCondition[OpenContentType.PvP], true);
    }

    public void CheckLastStageOpenContents()
    {
        Dictionary<OpenContentType, double> openContentCondition = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.openContentCondition; // 스테이지 최대 레벨.
        // Uses one less than the last cleared normal level, so a last clear of 10 gives 9, which
        // is compared with the pet and store thresholds.
        int stageIndex = UserManager.Instance.LastClearNormalDungeonLevel - 1;

        m_openContentPet.SetCondition(stageIndex, openContentCondition[OpenContentType.Pet], false);
        m_openContentStore.SetCondition(stageIndex, openContentCondition[OpenContentType.Store], false);
    }

    public void DisplayDiedCreatureIcon(IReviveableCreature creature)
    {
    }
    
    /// <summary>
    /// Hides the skill slots in a pet dungeon. Outside the normal dungeon, the recovering-creature
    /// counter is hidden. Inside it, the counter shows pets in the player's group whose CanRevive
    /// is false: three pets with two false show x 2, and zero hides the counter.
    /// </summary>
    public void DrawCurrentPartyMemeberDiedCreature()
    {
        Dungeon dungeon = DungeonManager.Instance.GetCurrentDungeon();
        DungeonType type = dungeon.GetDungeonType();
        EnableActiveSkillUIs(DungeonType.kPet != type);

        if (type != DungeonType.kNormal)
        {
            m_objectDiedCreatures.gameObject.SetActive(false);
            return;
        }
        else
        {
            int count = 0;

            List<Creature> creatures = dungeon.GetUser().GetCreatureGroup().GetCreatures();
            for (int i = 0; i < creatures.Count; ++i)
            {
                if (CreatureType.kPet == creatures[i].GetCreatureType() && creatures[i].CanRevive() == false)
                    ++count;
            }

            if (count > 0)
            {
                m_textDiedCreatures.text = string.Format("x {0}", count);
                m_objectDiedCreatures.gameObject.SetActive(true);
            }
            else
            {
                m_objectDiedCreatures.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the pet tab, index 1, through Tab, then forces its Level sub-tab.
    /// </summary>
    public void OnClickDiedCreatureCountUI()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        Tab(1);
        m_petView.Tab(UIPetView.TabType.Level);
    }

    /// <summary>
    /// A slot is shown only when enable is true and the slot holds a skill, so empty slots stay
    /// hidden either way.
    /// </summary>
    public void EnableActiveSkillUIs(bool enable)
    {
        for (int i = 0; i < m_activeSkills.Count; ++i)
        {
            m_activeSkills[i].gameObject.SetActive(enable && null != m_activeSkills[i].GetSkill());
        }
    }

    /// <summary>
    /// Walks the hero's passive group and fills slots in order with each active-type skill whose
    /// primary passive is learned, meaning its level is above 0. A passive_id_2 of 0 means there is
    /// no second passive. With 4 slots and three active entries, two of them learned, slots 0 and 1
    /// are filled and slots 2 and 3 are hidden and cleared. The learned count must not exceed the
    /// slot count, or m_activeSkills[count] throws.
    /// </summary>
    public void SetHeroActiveSkillUIs(Hero currentHero)
    {
        // 해당 영웅 스킬 검사해서 표기 계산.
        List<PassiveGroupData> passiveGroupDatas = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[currentHero.data.passive_group];
        int activeSkillType = (int)DSTable.EnumTypes.PassiveSkillType.Skill;
        int count = 0;
        for (int i = 0; i < passiveGroupDatas.Count; ++i)
        {
            // 액티브면 처리.
            if (activeSkillType == passiveGroupDatas[i].skill_type)
            {
                Passive passive = UserManager.Instance.userPlayer.userPassive.GetPassive(passiveGroupDatas[i].passive_id, currentHero.GetOwnerId());
                Passive passive2 = (passiveGroupDatas[i].passive_id_2 == 0 ? null : UserManager.Instance.userPlayer.userPassive.GetPassive(passiveGroupDatas[i].passive_id_2, currentHero.GetOwnerId()));
                if ((null != passive && passive.level > 0))
                {
                    m_activeSkills[count].gameObject.SetActive(true);
                    m_activeSkills[count].SetSkill(passive, passive2);
                    ++count;
                }
            }
        }

        // 나머지 액티브 스킬은 모두 LOCK.
        for (int i = count; i < m_activeSkills.Count; ++i)
        {
            m_activeSkills[i].gameObject.SetActive(false);
            m_activeSkills[i].SetSkill(null, null);
        }
    }

    /// <summary>
    /// Truncates to whole seconds and prints hours, minutes and seconds, so 3725.9 becomes 3725 and
    /// shows as 01:02:05. Hours are not capped at 24.
    /// </summary>
    private void drawDungeonPlayTimeLeft(double remainingSeconds)
    {
        long timeSpan = (long)remainingSeconds;
        m_textDungeonPlayTimeLeft.text = string.Format("{0:00}:{1:00}:{2:00}", (timeSpan / (60 * 60)), ((timeSpan % (60 * 60)) / 60), (timeSpan % 60));
    }

    public void ResetDungeonPlayTimeLeftText()
    {
        m_textDungeonPlayTimeLeft.text = string.Empty;
    }

    private void playTooltipText()
    {
        StopCoroutine("tooltipTextRoutine");
        StartCoroutine("tooltipTextRoutine");
    }

    /// <summary>
    /// Loops forever, one tip at a time: it sets a random message and waits one frame so the text's
    /// size reflects it. It then slides the tip in from the right edge, holds it, and fades it out.
    /// </summary>
    private IEnumerator tooltipTextRoutine()
    {
        // The start x is the parent's width, which places the text at the parent's right edge
        // while keeping its y.
        Vector2 startPos = new Vector2(m_rectTooltipParent.rect.width, m_textTooltip.rectTransform.anchoredPosition.y);
        Color startColor = m_textTooltip.color;
        while (true)
        {
            m_textTooltip.text = getRandomTipMessage();
            
            yield return null;

            float goalPosX = 15;
            // A message wider than the parent stops at the parent width minus the text width, a
            // negative x, so its end lines up with the right edge: a width of 600 and a text of
            // 800 give -200. Shorter messages stop at x 15.
            if (m_textTooltip.rectTransform.sizeDelta.x > startPos.x)
            {
                goalPosX = startPos.x - m_textTooltip.rectTransform.sizeDelta.x;
            }
            
            m_textTooltip.color = startColor;
            m_textTooltip.rectTransform.anchoredPosition = startPos;
            Vector2 currentPos = m_textTooltip.rectTransform.anchoredPosition;
            
            while (currentPos.x > goalPosX)
            {
                // Unscaled time keeps the slide at 150 units per real second regardless of game
                // speed or pause.
                currentPos.x -= Time.unscaledDeltaTime * 150;
                m_textTooltip.rectTransform.anchoredPosition = currentPos;
                yield return null;
            }
            
            currentPos.x = goalPosX;
            m_textTooltip.rectTransform.anchoredPosition = currentPos;
            
            // WaitForSeconds uses scaled time, so this hold stretches or shrinks with the game
            // speed.
            yield return new WaitForSeconds(2);
            
            Color currentColor = m_textTooltip.color;
            while (currentColor.a > 0)
            {
                // Alpha drops by 2 per real second, so a fade from full opacity takes about half a
                // second. The next tip restores the saved start color.
                currentColor.a -= Time.unscaledDeltaTime * 2;
                m_textTooltip.color = currentColor;
                yield return null;
            }
        }
    }

    private string getRandomTipMessage()
    {
        // Random.Range with int bounds excludes the upper bound, so the index stays inside the tip
        // list. The list must hold at least one entry.
        return LogicDataManager.Instance.StringBagStorage.GetString(LogicDataManager.Instance.LoadingTipDataStorage.LoadingTipDataList[UnityEngine.Random.Range(0, LogicDataManager.Instance.LoadingTipDataStorage.LoadingTipDataList.Count)].desc);
    }

    public void DisplayBossEffect()
    {
        // Turning the object off and on again, then playing from time 0, restarts the boss
        // entrance effect even while it is still running.
        m_objectBossEffect.gameObject.SetActive(false);
        m_objectBossEffect.gameObject.SetActive(true);
        m_objectBossEffect.Play("BossIn_effect", 0, 0);
    }

    public void PlayStartSpecialDungeonEffect(BattleTotalListData listData, Action taskDone)
    {
        // Passes the localized dungeon name and the reward type to the shared start effect, and
        // hands taskDone on for that effect to call.
        m_startSpecialDungeonEffect.Play(LogicDataManager.Instance.StringBagStorage.GetString(listData.dungeon_name), (CostType)listData.reward_type, taskDone);
    }

    public void PlayStartEventDungeonEffect(BattleTotalListData listData, Action taskDone)
    {
        m_startSpecialDungeonEffect.PlayEventDungeonEffect(LogicDataManager.Instance.StringBagStorage.GetString(listData.dungeon_name), taskDone);
    }

    public void PlayStartMonsterAttackEffect(Action taskDone)
    {
        m_startSpecialDungeonEffect.PlayMonsterAttackEffect(LogicDataManager.Instance.StringBagStorage.GetString("ui_title_monsterattack"), taskDone);
    }
    
    public void PlayStartPetWarEffect(string userName, string opponentName, Action taskDone)
    {
        m_startPvPDungeonEffect.Play(userName, opponentName, LogicDataManager.Instance.StringBagStorage.GetString("ui_title_petwar"), taskDone);
    }

    public void OpenScreenEffect(Action opened)
    {
        // OpenScreenEffect and CloseScreenEffect pass their callbacks unchanged to the screen
        // effect.
        m_screenEffect.Open(opened);
    }

    public void CloseScreenEffect(Action closed)
    {
        m_screenEffect.Close(closed);
    }
    
    /// <summary>
    /// When showing, the open-content checks run before the objects are activated, so the locks are
    /// already correct. When hiding, each object is deactivated and each open-content widget is
    /// force-disabled.
    /// </summary>
    public void DisplayContentsUIs(bool display)
    {
        if (display == true)
        {
            this.CheckLastStageOpenContents();
            this.CheckReincarnationOpenContents();
            for (int i = 0; i < m_objectContentsUIs.Count; ++i)
                m_objectContentsUIs[i].SetActive(true);
        }
        else
        {
            for (int i = 0; i < m_objectContentsUIs.Count; ++i)
                m_objectContentsUIs[i].SetActive(false);

            for (int i = 0; i < m_openContentsUIs.Count; ++i)
                m_openContentsUIs[i].ForceDisable();
        }
    }
}
