/*
 * Wraps mobile ads behind one singleton: a bottom banner that stays hidden until asked for, and a
 * rewarded video whose result reaches the caller through a stored callback. Initialize builds
 * both. ShowRewardVideo either spends a skip ticket and answers at once, or stores the callback
 * and shows a loaded video; if none is loaded, it requests one, and the load handler shows it. The
 * reward and close events can come in either order, and flags shared by their handlers make
 * whichever comes second run the callback. It also passes scheduling and cancelling of local push
 * events to a LiveOps plugin.
 */
using GoogleMobileAds.Api;
using SPASUnity;
using PelbeLor.Library;
using System;
using UnityEngine;

public class ADManager : TMonoSingleton<ADManager>
{
    /// <summary>
    /// Values are cast to int and used as the push event id, so cancelling with the same value
    /// targets the push scheduled with it.
    /// </summary>
    public enum PushType
    {
        A = 0,
        B = 1,
        Count,
    }

    private string appId = "YOUR_ADMOB_APP_ID";
    private string rewardedVideoUnitId = "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID";
    private string bannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";

    private RewardBasedVideoAd rewardedVideoAd;
    private BannerView bottomBanner;
    /// <summary>
    /// Set by ShowBottomBanner and cleared by HideBottomBanner; a banner that finishes loading
    /// while this is false is hidden at once.
    /// </summary>
    private bool autoShow = false;
    /// <summary>
    /// Pending rewarded request: the first argument tells whether a reward was earned, the second
    /// whether a skip ticket was used instead of a video.
    /// </summary>
    private Action<bool, bool> m_rewardAction;
    /// <summary>
    /// isRewardGet and isClose record which of the reward and close events has already arrived, so
    /// the callback runs once both have.
    /// </summary>
    private bool isRewardGet;
    private bool isClose;
    /// <summary>
    /// True when a show was asked for before a video was loaded, so the load handler shows it.
    /// </summary>
    private bool isRequest;

    public override void Initialize()
    {
        InitBottomBanner();
        InitRewardedVideo();
    }

    void setRewardedVideoAdEvents()
    {
        rewardedVideoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardedVideoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardedVideoAd.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardedVideoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardedVideoAd.OnAdClosed += HandleRewardBasedVideoClosed;
    }

    public void InitRewardedVideo()
    {
        MobileAds.Initialize(appId);

        rewardedVideoAd = RewardBasedVideoAd.Instance;

        setRewardedVideoAdEvents();

        RequestRewardBasedVideo();
    }

    private void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();

        rewardedVideoAd.LoadAd(request, rewardedVideoUnitId);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        // Only a load started by ShowRewardVideo shows the video; loads requested after a close
        // just keep one ready.
        if (isRequest)
        {
            ShowVideo();
        }
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        if (UIIndicator.IsEnable())
        {
            UIIndicator.Display(false);
        }

        if (null != SPASUnityManager.Instance)
        {
            SPASUnityManager.Instance.LogCustom("광고로드실패", args.Message, (args.Message).ToString(), string.Empty, string.Empty, () => { }, (error) => { });
        }
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {

    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        isRequest = false;

        // If the reward already came, finish now; otherwise mark the close so the later reward
        // event finishes the request.
        if (isRewardGet)
        {
            PlayResultAction();
        }
        else
        {
            isClose = true;

            if (UIIndicator.IsEnable())
            {
                UIIndicator.Display(false);
            }
        }

        // Load the next video at once so the next ShowRewardVideo can show it without waiting.
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        isRewardGet = true;

        // The close already happened, so this event is the second one; clearing isClose stops it
        // from finishing a later request early.
        if (isClose)
        {
            PlayResultAction();
            isClose = false;
        }

        if (UIIndicator.IsEnable())
        {
            UIIndicator.Display(false);
        }
    }

    public void ShowVideo()
    {
        rewardedVideoAd.Show();
    }

    void displayFreeRewardGavePopup()
    {
        var delegateData = new PopupViewDelegate();

        delegateData.ButtonClicked += (index) =>
        {
            isRewardGet = true;

            PlayResultAction();
        };

        UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_ads_end"),
            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_ads_end"), delegateData, false, false);
    }

    /// <summary>
    /// Calls the stored callback once with the reward flag, then clears it and the flag for the
    /// next request; with no callback stored, only the sleep timeout is set.
    /// </summary>
    void PlayResultAction()
    {
        if (m_rewardAction != null)
        {
            m_rewardAction(isRewardGet, false);
            m_rewardAction = null;
            isRewardGet = false;
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void InitBottomBanner()
    {
        bottomBanner = new BannerView(bannerUnitId, AdSize.Banner, AdPosition.Bottom);

        bottomBanner.OnAdLoaded += BottomBanner_OnAdLoaded;

        AdRequest request = new AdRequest.Builder().Build();

        bottomBanner.LoadAd(request);
    }

    private void BottomBanner_OnAdLoaded(object sender, EventArgs e)
    {
        if (bottomBanner != null && !autoShow)
        {
            bottomBanner.Hide();
        }
    }

    public void ShowBottomBanner()
    {
        autoShow = true;

        if (bottomBanner != null)
        {
            bottomBanner.Show();
        }
        else
        {
            // autoShow is already true, so the new banner is not hidden when it loads.
            InitBottomBanner();
        }
    }

    public void HideBottomBanner()
    {
        autoShow = false;

        if (bottomBanner != null)
        {
            bottomBanner.Hide();
        }
    }

    public void ShowRewardVideo(Action<bool, bool> callBack, string description = "")
    {
        // Example: with one skip ticket, the count drops to zero, the use is logged, and the
        // callback gets (true, true) with no video; with no ticket, the callback waits for the ad
        // events.
        if (UserManager.Instance.IsEnoughCost(CostType.kSkipADTicket, 1))
        {
            // 티켓 소모
            UserManager.Instance.AddCost(CostType.kSkipADTicket, -1);

            // 소모 로그
            DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Consume_SkipADTicket, AnalyticsAction.ShowADVideo, string.Empty, 1);
            ConsumeCostData consumeCost = default(ConsumeCostData);
            consumeCost.type = CostType.kSkipADTicket;
            consumeCost.cost = -1;
            consumeCost.description = "광고 시청";
            consumeCost.option = description;

            UserManager.Instance.ChangeCost(consumeCost);

            // 광고 미시청
            callBack(true, true);
        }
        else
        {
            m_rewardAction = callBack;

            if (rewardedVideoAd.IsLoaded())
            {
                isRequest = false;

                ShowVideo();
            }
            else
            {
                isRequest = true;

                RequestRewardBasedVideo();
            }
        }
    }

    public override void Destroy()
    {

    }

    /// <summary>
    /// The delay in seconds and the message go to the plugin with the enum value as the event id.
    /// </summary>
    public void SetClientPush(long second, string message, PushType eventID, bool show)
    {
        IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(second, message, (int)eventID, true);
    }

    public void CancelClientPush(PushType eventID)
    {
        IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent((int)eventID);
    }
}
