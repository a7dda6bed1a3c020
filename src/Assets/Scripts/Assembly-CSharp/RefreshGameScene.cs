/// <summary>
/// Runs the refresh screen: Start sets the logo by whether the language is Korean, converts save
/// data to version 5 when the stored one differs, plays background music and shows the start
/// button. PlayGame hides the button and starts a coroutine that waits a frame, unloads and
/// reinitializes asset bundles, awaits the server status check, resets logic data and reinitializes
/// user, mission and tutorial managers, then reapplies the language. A banned user gets a popup;
/// otherwise each store entry's google id is registered as a consumable product and the scene
/// changes, to change-data if a saving flag key exists.
/// </summary>
public class RefreshGameScene : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private ServerStatusChecker m_serverStatusChecker;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image m_imageLogo;

	[UnityEngine.SerializeField]
	private UnityEngine.Sprite m_spriteLiteLogo;

	[UnityEngine.SerializeField]
	private UnityEngine.Sprite m_spritePlusLogo;

	[UnityEngine.SerializeField]
	private UnityEngine.Sprite m_spriteLiteGlobalLogo;

	[UnityEngine.SerializeField]
	private UnityEngine.Sprite m_spritePlusGlobalLogo;

	[UnityEngine.SerializeField]
	private UnityEngine.UI.Text m_textVersion;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_objectStartButton;

	public RefreshGameScene()
	{
	}

	private void Start()
	{
		this.setLogoImage();
		this.checkSaveDataVersion();
		this.resetSingleTonManagers();
		UnityEngine.AudioClip audioClip = UnityEngine.Resources.Load<UnityEngine.AudioClip>("Sounds/bgm_sceneB");
		PelbeLor.Library.TMonoSingleton<SoundManager>.Instance.PlayBGM(audioClip, 1f, 0.7f, true, false, 0f);
		this.m_objectStartButton.SetActive(true);
	}

	private void setLogoImage()
	{
		if (PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
		{
			this.m_imageLogo.sprite = this.m_spriteLiteLogo;
			this.m_imageLogo.rectTransform.anchoredPosition = new UnityEngine.Vector2(0f, 414f);
		}
		else
		{
			this.m_imageLogo.sprite = this.m_spriteLiteGlobalLogo;
			this.m_imageLogo.rectTransform.anchoredPosition = new UnityEngine.Vector2(0f, 375f);
		}
		this.m_imageLogo.SetNativeSize();
	}

	private void checkSaveDataVersion()
	{
		int dataVersion = ClientSaveData.DataVersion;
		int num = 5;
		if (dataVersion != num)
		{
			ClientSaveDataVersionManager.ConvertDataVersion(dataVersion, num);
		}
		ClientSaveData.DataVersion = num;
	}

	public void PlayGame()
	{
		this.m_objectStartButton.SetActive(false);
		base.StartCoroutine("GameStartRoutine");
	}

	private System.Collections.IEnumerator GameStartRoutine()
	{
		yield return null;
		PelbeLor.Library.TMonoSingleton<AssetBundleDownLoader>.Instance.UnloadAllBundles();
		PelbeLor.Library.TMonoSingleton<AssetBundleDownLoader>.Instance.ClearLoadedBundles();
		PelbeLor.Library.TMonoSingleton<AssetBundleDownLoader>.Instance.Initialize();
		yield return base.StartCoroutine(this.m_serverStatusChecker.CheckServerStatus(true, true, true, true, delegate()
		{
		}));
		yield return base.StartCoroutine(this.rereadData());
		PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.ChangeLanguage(PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage, true);
		if (this.m_serverStatusChecker.UserBanned)
		{
			PelbeLor.Library.TMonoSingleton<UIManager>.Instance.PopupController.DisplayUserBannedPopup();
		}
		else
		{
			this.initializeIAP();
			if (PlayerPrefsSerializer.HasKey("datasavingflagkey"))
			{
				PelbeLor.Library.TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kChangeData, null, null, false, SceneTransitionAnimationType.kFadeInOutBlack);
			}
			else
			{
				PelbeLor.Library.TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kGame, null, null, false, SceneTransitionAnimationType.kFadeInOut);
			}
		}
		yield break;
	}

	private void setClientVersionText()
	{
		this.m_textVersion.text = string.Format("Ver. {0}", ApplicationMain.ClientVersion);
	}

	private void resetSingleTonManagers()
	{
	}

	private System.Collections.IEnumerator rereadData()
	{
		PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.ResetDataStorage();
		PelbeLor.Library.TMonoSingleton<UserManager>.Instance.Initialize();
		PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.Initialize();
		PelbeLor.Library.TMonoSingleton<TutorialManager>.Instance.Initialize();
		yield return null;
		yield break;
	}

	private void initializeIAP()
	{
		System.Collections.Generic.List<IAPManager.PurchasingData> list = new System.Collections.Generic.List<IAPManager.PurchasingData>();
		foreach (StoreIAPData storeIAPData in PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.StoreIAPDataDict.Values)
		{
			IAPManager.PurchasingData item;
			bool flag = true;
			item.productId = ((!flag) ? storeIAPData.google_plus : storeIAPData.google);
			item.type = UnityEngine.Purchasing.ProductType.Consumable;
			list.Add(item);
		}
		PelbeLor.Library.TMonoSingleton<IAPManager>.Instance.SetProducts(list);
	}
}
