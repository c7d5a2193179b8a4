using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleMobileAdScript : MonoBehaviour
{
    public static GoogleMobileAdScript Instance;
    public RewardBasedVideoAd rewardBasedVideoAd;
    public string rewardedVideoAdUnitId;

    void Awake()
    {
        Instance = this;
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;
        rewardBasedVideoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
    }

    void Start()
    {
        RequestRewardBasedVideo();
    }

    // The ad outlives the scene, so the handler of this scene's script is taken off with it.
    void OnDestroy()
    {
        rewardBasedVideoAd.OnAdRewarded -= HandleRewardBasedVideoRewarded;
    }

    void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideoAd.LoadAd(request, rewardedVideoAdUnitId);
    }

    public void ShowRewardedVideo()
    {
        if (rewardBasedVideoAd.IsLoaded())
        {
            rewardBasedVideoAd.Show();
        }
    }

    /// <summary>
    /// A watched video gives 2 keys, shown by the menu's pop-up, and the next ad is requested.
    /// </summary>
    void HandleRewardBasedVideoRewarded(object sender, EventArgs args)
    {
        MenuManager.Instance.playerData.KeyCount += 2;
        MenuManager.Instance.StartCoroutine(MenuManager.Instance.TimedRewardVideoRewardedPopUp());
        RequestRewardBasedVideo();
    }
}
