// Stand-in for the Google Mobile Ads plug-in's GoogleMobileAds.Api.RewardBasedVideoAd (the ad network is not available here).
using System;

namespace GoogleMobileAds.Api
{
    // No ad network answers here: every load fails through OnAdFailedToLoad, no ad is shown, nothing is rewarded.
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
        }

        public bool IsLoaded()
        {
            return false;
        }

        // Only a loaded ad is shown; none ever loads.
        public void Show()
        {
        }
    }
}
