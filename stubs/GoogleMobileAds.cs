// Stand-in for the ads SDK (GoogleMobileAds.Api), with only what GoogleMobileAdScript calls. No ad
// network is reached: a requested ad is ready at once, and showing it grants the reward at once.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdRewarded;
        // Set by a test for a network that has no ad to fill the next request.
        public bool noFill;
        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = !noFill;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            if (OnAdRewarded != null)
                OnAdRewarded(this, EventArgs.Empty);
        }
    }
}
