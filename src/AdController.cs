/*
 * Keeps a rewarded video ad loaded. Init hooks the close and load-failure events on the shared ad
 * instance and then requests the first ad. Closing an ad requests the next one, and each load
 * failure retries at once until the failure count passes ten. One AdRequest is built and reused
 * for every load.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdController
{
    public static RewardBasedVideoAd RewardVideo;
    public static string rewardVideoAndroid = "YOUR_ANDROID_REWARD_VIDEO_AD_UNIT_ID";
    public static string rewardVideoIOS = "YOUR_IOS_REWARD_VIDEO_AD_UNIT_ID";
    private static AdRequest m_rewardVideoAdRequest;
    /// <summary>
    /// Counts load failures and only ever grows, so once it passes 10 the failure handler stops
    /// requesting new loads.
    /// </summary>
    private static int m_rewardLoadFailCount;
    
    /// <summary>
    /// Must run before anything else calls LoadRewardVideo, which relies on RewardVideo and the
    /// request that CreateRewardVideoAD sets.
    /// </summary>
    public static void Init()
    {
        CreateRewardVideoAD();
        LoadRewardVideo();

        Debug.Log("Ad initilized");
    }
    
    private static void CreateRewardVideoAD()
    {
        RewardVideo = RewardBasedVideoAd.Instance;
        m_rewardVideoAdRequest = new AdRequest.Builder().Build();
        
        RewardVideo.OnAdFailedToLoad += RewardVideoOnOnAdFailedToLoad;
        RewardVideo.OnAdClosed += RewardVideoOnOnAdClosed;
    }

    private static void RewardVideoOnOnAdClosed(object sender, EventArgs eventArgs)
    {
        LoadRewardVideo();
    }

    private static void RewardVideoOnOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs adFailedToLoadEventArgs)
    {
        Debug.LogWarning("Failed to load reward video " + adFailedToLoadEventArgs.Message);
        m_rewardLoadFailCount++;
        // On the 11th failure the count becomes 11, and the handler returns without requesting
        // another load.
        if (m_rewardLoadFailCount > 10)
        {
            return;
        }
        LoadRewardVideo();
    }

    public static void LoadRewardVideo()
    {
        string adId = rewardVideoAndroid;
        Debug.Log("Start load reward video ad");
        RewardVideo.LoadAd(m_rewardVideoAdRequest, adId);
    }
}
