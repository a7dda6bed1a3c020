// Stand-in for the Google Mobile Ads plug-in's GoogleMobileAds.Api.BannerView (the ad network is not available here).
using System;

namespace GoogleMobileAds.Api
{
    // No ad network answers here: the banner never loads, so it stays hidden.
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }
}
