// Stands in for the Google Mobile Ads SDK: a plain rewarded-video ad service.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// LoadAd with a non-empty ad unit id loads by the next frame, as the service answers later;
    /// Show on a loaded video rewards and closes it.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd m_instance = new RewardBasedVideoAd();
        private bool m_isLoaded;
        private AdLoader m_loader;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return m_instance; }
        }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (string.IsNullOrEmpty(adUnitId))
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
                return;
            }
            if (m_loader == null)
            {
                // Any non-empty ad unit id loads on the loader's next Update; the real SDK fetches
                // an ad over the network and may fail.
                m_loader = new GameObject("RewardBasedVideoAd").AddComponent<AdLoader>();
            }
            m_loader.Loading = this;
        }

        internal void Loaded()
        {
            m_isLoaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return m_isLoaded;
        }

        public void Show()
        {
            if (!m_isLoaded)
            {
                return;
            }
            // No video plays: the reward and the close come at once, while the real SDK shows the
            // ad and rewards only a finished view.
            Debug.Log("Rewarded video shown");
            m_isLoaded = false;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    internal class AdLoader : MonoBehaviour
    {
        internal RewardBasedVideoAd Loading;

        private void Update()
        {
            if (Loading != null)
            {
                var ad = Loading;
                Loading = null;
                ad.Loaded();
            }
        }
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }
}
