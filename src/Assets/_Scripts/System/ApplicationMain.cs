/*
 * Runs the boot scene. Awake hooks the native country and root-check callbacks. Start creates the
 * singleton managers, prepares language, logo and save data, and plays the logo fades; it enables
 * the start button once the terms are accepted. The client version is read from Version.txt in a
 * parallel coroutine, and a flag lets the start routine wait for it. Pressing start runs
 * GameStartRoutine: it requests the country code, checks server status, loads user data, sets up
 * purchases, plays the prologue once, waits for the root check and then changes scene. m_canPlay,
 * cleared when save data conversion fails, keeps the start button hidden.
 */
using SPASProtocol;
using PelbeLor.Library;
using PelbeLor.Native;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ApplicationMain : MonoBehaviour
{
    /// <summary>
    /// Upper-cased code from the native callbacks, ranked network over SIM over device.
    /// </summary>
    public static string CountryCode;

    /// <summary>
    /// Keeps "0" when Version.txt cannot be read.
    /// </summary>
    public static string ClientVersion = "0";
    public const int TargetFrameRate = 45;

    /// <summary>
    /// Set when the version coroutine finishes; GameStartRoutine waits on it so the server check
    /// runs with the read ClientVersion.
    /// </summary>
    private bool m_clientVersionReaded = false;
    public static MarketType MarketType;
    public static DevicePlatformType DevicePlatformType;

    /// <summary>
    /// Both are written by the root-check callback; GameStartRoutine waits for m_rootChecked before
    /// reading m_isRooted.
    /// </summary>
    private bool m_isRooted = false;
    private bool m_rootChecked = false;

    [SerializeField]
    private UserGameDefaultSetting m_userGameDefaultSetting;

    [SerializeField]
    private Text m_textConnecting;

    [SerializeField]
    private Prologue m_prologue;

    [SerializeField]
    private ServerStatusChecker m_serverStatusChecker;

    [SerializeField]
    private Image m_imageLogo;

    [SerializeField]
    private Sprite m_spriteLiteLogo;

    [SerializeField]
    private Sprite m_spritePlusLogo;

    [SerializeField]
    private Sprite m_spriteLiteGlobalLogo;

    [SerializeField]
    private Sprite m_spritePlusGlobalLogo;

    [SerializeField]
    private Text m_textVersion;

    [SerializeField]
    private GameObject m_objectLogoCanvas;

    [SerializeField]
    private CanvasGroup m_canvasGroupLogo;

    [SerializeField]
    private Image m_imageCanvasLogo;

    [SerializeField]
    private GameObject m_objectStartButton;

    /// <summary>
    /// Seconds per fade: alpha moves by deltaTime / 0.5 each frame, so at 45 fps a step is about
    /// 0.044 and a full fade takes about 23 frames.
    /// </summary>
    private float m_fadeInOutTime = 0.5f;
    /// <summary>
    /// The start button is activated with this value, so clearing it keeps the game from starting.
    /// </summary>
    private bool m_canPlay = true;

    /// <summary>
    /// A lower value ranks higher, and the handlers compare against it so network beats SIM and SIM
    /// beats device; Nothing is highest, so any source can replace it.
    /// </summary>
    private enum CountryCodeType
    {
        Network = 0,
        Sim,
        Device,
        Nothing,
    }

    private CountryCodeType m_countryCodeType = CountryCodeType.Nothing;

    IEnumerator Start()
    {
        // Started without waiting, so the version file loads while the rest of startup runs.
        StartCoroutine("ReadClientVersionRoutine");

        // The managers must exist before the language, UI and sound calls below use their
        // Instance.
        createSingleTonManagers();

        LogicDataManager.Instance.StringBagStorage.ChangeLanguage(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage, false);

        setLogoImage();

        // Popups need this canvas before checkSaveDataVersion can show its alert.
        UIManager.Instance.SetCurrentScenePopupCanvasToPopupController(GameObject.Find("UI Root").transform.Find("PopupCanvas"));

        // Runs before the terms step, so a failed conversion has already cleared m_canPlay when
        // the start button is shown.
        checkSaveDataVersion();

        LocalNotification.CancelAllNotifications();

        m_textConnecting.gameObject.SetActive(false);

        setDefaultApplicationSettings();

        loginGoogle();

        // Logo sequence: 0.5 s fade in, 1 s hold, 0.5 s fade out; then the whole logo canvas group
        // fades out.
        yield return StartCoroutine(logoAnimation());

        while (m_canvasGroupLogo.alpha > 0.0f)
        {
            m_canvasGroupLogo.alpha -= (Time.deltaTime / m_fadeInOutTime);

            yield return null;
        }

        m_objectLogoCanvas.gameObject.SetActive(false);

        AudioClip bgm = Resources.Load<AudioClip>("Sounds/bgm_sceneB");

        SoundManager.Instance.PlayBGM(bgm, 1.0f, 0.7f, true, false, 0);

        // First launch: the start button appears only after the terms popup is confirmed, and the
        // LiveOps popup is turned off; later launches show it with a key chosen by language.
        if (!ClientSaveData.CheckUserAgreeTerms())
        {
            PopupViewDelegate pvd = new PopupViewDelegate();

            pvd.ButtonClicked += (int index) =>
            {
                ClientSaveData.SaveUserAgreeTermsFlag();

                SystemManager.Instance.EnableLiveOpsPopup = false;

                m_objectStartButton.SetActive(m_canPlay);
            };

            UIManager.Instance.PopupController.DisplayTermsPopup(pvd);
        }
        else
        {
            SystemManager.Instance.EnableLiveOpsPopup = true;

            if (LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
            {
                SystemManager.Instance.ShowLiveOpsPopup("logo");
            }
            else
            {
                SystemManager.Instance.ShowLiveOpsPopup("logo_en");
            }

            m_objectStartButton.SetActive(m_canPlay);
        }
    }

    private void setLogoImage()
    {
        // Korean and global logos use different sprites and heights; SetNativeSize then sizes the
        // image to the chosen sprite.
        if (LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
        {
            m_imageLogo.sprite = m_spriteLiteLogo;

            m_imageLogo.rectTransform.anchoredPosition = new Vector2(0.0f, 414.0f);
        }
        else
        {
            m_imageLogo.sprite = m_spriteLiteGlobalLogo;

            m_imageLogo.rectTransform.anchoredPosition = new Vector2(0.0f, 375.0f);
        }

        m_imageLogo.SetNativeSize();
    }

    private IEnumerator logoAnimation()
    {
        Color logoColor = m_imageCanvasLogo.color;

        logoColor.a = 0.0f;

        while(logoColor.a < 1.0f)
		{
            logoColor.a += (Time.deltaTime / m_fadeInOutTime);

            m_imageCanvasLogo.color = logoColor;

            yield return null;
		}

        // The loop can overshoot past 1, so alpha is set exactly before the hold; the same is done
        // with 0 after the fade out.
        logoColor.a = 1.0f;

        m_imageCanvasLogo.color = logoColor;

        yield return new WaitForSeconds(1.0f);

		while (logoColor.a > 0.0f)
		{
            logoColor.a -= (Time.deltaTime / m_fadeInOutTime);

            m_imageCanvasLogo.color = logoColor;

            yield return null;
        }

        logoColor.a = 0.0f;

        m_imageCanvasLogo.color = logoColor;
    }

    private IEnumerator ReadClientVersionRoutine()
    {
        yield return StartCoroutine(readClientVersion());

        setClientVersionText();

        m_clientVersionReaded = true;
    }

    private void checkSaveDataVersion()
    {
        int dataVersion = ClientSaveData.DataVersion;
        // Any other stored version is converted in one call and then stamped with 5. On an
        // exception the stored version stays, so conversion runs again next launch, play is
        // blocked and a popup offers the contact mail.
        int newDataVersion = 5;

        if (dataVersion != newDataVersion)
        {
			try
			{
                ClientSaveDataVersionManager.ConvertDataVersion(dataVersion, newDataVersion);

                ClientSaveData.DataVersion = newDataVersion;
            }
			catch (Exception)
			{
                m_canPlay = false;

                PopupViewDelegate pvd = new PopupViewDelegate();

                pvd.ButtonClicked += (int buttonIndex) =>
                {
                    CommonLogic.ShowContectUsMail();
                };

                UIManager.Instance.PopupController.DisplayAlertPopup("데이터 변환 실패", "무한던전돌파 시즌1 데이터\n변환에 실패하였습니다.", "문의하기", string.Empty, pvd, false, true);
            }
		}
    }

    public void PlayGame()
    {
        // Hidden first so a second press cannot start the routine twice.
        m_objectStartButton.SetActive(false);

        StartCoroutine("GameStartRoutine");
    }

    private IEnumerator GameStartRoutine()
    {
        yield return null;

        m_textConnecting.gameObject.SetActive(true);

        // SetCountryCode only fires the native requests and returns after one frame; the code is
        // set whenever the callbacks arrive.
        yield return StartCoroutine(SetCountryCode());

        while (!m_clientVersionReaded)
        {
            yield return null;
        }

        yield return StartCoroutine(m_serverStatusChecker.CheckServerStatus(true, true, true, true, () => { }));

        LogicDataManager.Instance.StringBagStorage.ChangeLanguage(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage, true);

        // User, mission and tutorial managers are created only after server status and language
        // are settled.
        yield return StartCoroutine(readData());

        // A banned user gets the popup and the routine ends here.
        if (m_serverStatusChecker.UserBanned)
        {
            UIManager.Instance.PopupController.DisplayUserBannedPopup();
        }
        else
        {
            initializeIAP();

            m_textConnecting.gameObject.SetActive(false);

            // The prologue plays once per install: its completion callback stores the key checked
            // here.
            if (!PlayerPrefs.HasKey("prologuedisplayed"))
            {
                bool prologueIsDone = false;

                m_prologue.Play(() =>
                {
                    PlayerPrefs.SetInt("prologuedisplayed", 1);
                    prologueIsDone = true;
                    m_prologue.Close();
                });

                yield return null;

                while (!prologueIsDone)
                {
                    yield return null;
                }
            }

            // The native callback sets m_rootChecked; until it arrives the loop below keeps
            // waiting.
            SpasNative.Instance.CheckRoot();

            while (!m_rootChecked)
            {
                yield return null;
            }

            if (m_isRooted)
            {
                UIManager.Instance.PopupController.DisplayCheatingDetectorPopup();
            }
            else
            {
                m_userGameDefaultSetting.LoadingGameScene(() =>
                {
                    // A stored "datasavingflagkey" sends the player to the data change scene with
                    // a black fade instead of the game scene.
                    if (PlayerPrefsSerializer.HasKey("datasavingflagkey"))
                    {
                        SceneManager.Instance.ChangeScene(SceneType.kChangeData, null, null, false, SceneTransitionAnimationType.kFadeInOutBlack);
                    }
                    else
                    {
                        SceneManager.Instance.ChangeScene(SceneType.kGame, null, null, false, SceneTransitionAnimationType.kFadeInOut);
                    }
                });
            }
        }
    }

    private void Awake()
    {
        // Init comes before the subscriptions that read SpasNative.Instance; hooking in Awake puts
        // the handlers in place before Start and any native request.
        SpasNative.Init();

        SpasNative.Instance.OnNetworkContryIsoEvent += setNetworkCountryIso;
        SpasNative.Instance.OnSimCountryIsoEvent += setSimCountryIsoEvent;
        SpasNative.Instance.OnDeviceCountryIsoEvent += setDeviceCountryIsoEvent;
        SpasNative.Instance.OnCheckRootEvent += onCheckRootEvent;
    }

	private void onCheckRootEvent(bool obj)
	{
        m_isRooted = false;
        m_rootChecked = true;
    }

	private void OnDestroy()
	{
        // Unhooks the same handlers so the native singleton keeps no reference to this destroyed
        // object.
        SpasNative.Instance.OnNetworkContryIsoEvent -= setNetworkCountryIso;
        SpasNative.Instance.OnSimCountryIsoEvent -= setSimCountryIsoEvent;
        SpasNative.Instance.OnDeviceCountryIsoEvent -= setDeviceCountryIsoEvent;
        SpasNative.Instance.OnCheckRootEvent -= onCheckRootEvent;
    }

	private IEnumerator SetCountryCode()
    {
        SpasNative.Instance.GetNetworkContryIso();
        SpasNative.Instance.GetSimCountryIso();
        SpasNative.Instance.GetDeviceCountryIso();

        yield return null;
    }

    private void setNetworkCountryIso(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return;
        }

        // The network code has no rank check, so it replaces a SIM or device value. Example:
        // device "kr" sets "KR"/Device, network "jp" then sets "JP"/Network, and a later SIM "us"
        // is ignored because Network is below Sim.
        CountryCode = code.ToUpper();
        m_countryCodeType = CountryCodeType.Network;
    }

    private void setSimCountryIsoEvent(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return;
        }

        // Taken over Sim, Device or Nothing, never over Network.
        if (m_countryCodeType >= CountryCodeType.Sim)
        {
            CountryCode = code.ToUpper();
            m_countryCodeType = CountryCodeType.Sim;
        }
    }

    private void setDeviceCountryIsoEvent(string code)
    {
        // Used only while no other source has set a code.
        if (m_countryCodeType >= CountryCodeType.Nothing)
        {
            CountryCode = code.ToUpper();
            m_countryCodeType = CountryCodeType.Device;
        }
    }

    private IEnumerator readClientVersion()
    {
        string filePath;

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, streaming assets sit inside the APK, so the file is read through a
            // jar:file URL into the package's assets folder.
            filePath = "jar:file://" + Application.dataPath + "!/assets/Version.txt";
        }
        else
        {
            filePath = "file://" + System.IO.Path.Combine(Application.streamingAssetsPath, "Version.txt");
        }

        WWW localFile = new WWW(filePath);

        yield return localFile;
        // On error ClientVersion keeps its earlier value.
        if (string.IsNullOrEmpty(localFile.error))
        {
            ClientVersion = localFile.text;
        }

        localFile.Dispose();
    }

    private void setClientVersionText()
    {
        m_textVersion.text = string.Format("Ver. {0}", ClientVersion);
    }

    private IEnumerator readData()
    {
        UserManager.Create();
        DailyMissionManager.Create();
        TutorialManager.Create();

        yield return null;
    }

    private void initializeIAP()
    {
        var productList = new System.Collections.Generic.List<IAPManager.PurchasingData>();

        // Each store entry becomes a consumable product keyed by its store id, and the list goes
        // to IAPManager in one call.
        foreach (StoreIAPData data in LogicDataManager.Instance.StoreIAPDataStorage.StoreIAPDataDict.Values)
        {
            var data_add = new IAPManager.PurchasingData();

            bool bPlusData = false;

            data_add.productId = bPlusData ? data.google_plus : data.google;
            data_add.type = ProductType.Consumable;

            productList.Add(data_add);
        }

        IAPManager.Instance.SetProducts(productList);
    }

    private void setDefaultApplicationSettings()
    {
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        Application.targetFrameRate = TargetFrameRate;
        Input.multiTouchEnabled = false;
    }

    private void createSingleTonManagers()
    {
        IAPManager.Create();
        SoundManager.Create();
        SystemManager.Create();
        ResourceManager.Create();
        UpdateManager.Create();
        SceneManager.Create();
        SpriteSortingManager.Create();
        LayerSortingManager.Create();
        UIManager.Create();
        DungeonManager.Create();
        MonsterGroupManager.Create();
        ADManager.Create();
        EffectManager.Create();
        AssetBundleDownLoader.Create();
        LogicDataManager.Create();
    }

    private void loginGoogle()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        
        GooglePlayGames.PlayGamesPlatform.Activate();
        
        // Play Games is activated as the Social platform; sign-in runs only when not yet
        // authenticated, and its result is not used.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                }
            });
        }
    }
}
