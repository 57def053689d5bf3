/*
 * Wraps the Google Mobile Ads plugin behind one persistent instance. Start initializes the SDK
 * from the Android settings and preloads a rewarded video. The public Show methods display a
 * banner, an interstitial or a rewarded ad, and each interstitial or rewarded show then requests
 * the next ad. Rewarded-video SDK events are pushed into UniRx subjects and handled on the main
 * thread: opening pauses time and audio, and closing restores them. A reward either credits
 * currency through ConsumablesGM or raises a static flag, as chosen by the last ShowRewardVideo
 * call.
 */
using System;
using Assets.Scripts;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;
using Observable = UniRx.Observable;

namespace Ads
{
    public class AdMobManager : MonoBehaviour
    {
        /// <summary>
        /// Set true when a rewarded video closes; nothing in this class resets it.
        /// </summary>
        public static bool VideoRewardClosed;
        private bool _useCustomReward = true;
        
        [SerializeField] private AdsSettings AndroidSettings,
                                             IOSSettings;
        private BannerView          bannerView;
        private InterstitialAd      interstitial;
        private RewardBasedVideoAd rewardBasedVideo;

        [Header("Reward for video")]
        [SerializeField] private CustomReward _customReward;

        [SerializeField] private GameObject _audioPlayer;

        public static AdMobManager Instance { get; set; }
        /// <summary>
        /// Valid only after Start has assigned rewardBasedVideo; AdsChecker polls it every frame.
        /// </summary>
        public        bool         IsRewardVideoAvailable => rewardBasedVideo.IsLoaded();

        private Subject<Unit> OnRewardVideoComplete = new Subject<Unit>(),
                              OnRewardVideoClose    = new Subject<Unit>(),
                              OnRewardVideoOpening  = new Subject<Unit>();
        public static bool VideoRewardWatchingDone= false;

        private void Awake()
        {
            // A second instance removes this component and leaves Instance pointing at the first
            // one.
            if (Instance != null)
            {
                Destroy(this);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(this);
        }

        public void Start()
        {
            string adUnitId = AndroidSettings.AppId;

            Application.targetFrameRate = 60;
            MobileAds.Initialize(adUnitId);
            
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            
            RequestRewardBasedVideo();

            // SDK events are forwarded into subjects, and the subscriptions below use
            // ObserveOnMainThread so the handlers that touch Time.timeScale and GameObjects run on
            // Unity's main thread; AddTo(this) disposes the subscriptions with this component.
            rewardBasedVideo.OnAdRewarded += (x1, x2) => OnRewardVideoComplete.OnNext(Unit.Default);
            rewardBasedVideo.OnAdClosed   += (x1, x2) => OnRewardVideoClose.OnNext(Unit.Default);
            rewardBasedVideo.OnAdOpening  += (x1, x2) => OnRewardVideoOpening.OnNext(Unit.Default);

            OnRewardVideoComplete.ObserveOnMainThread().Subscribe(x => RewardBasedVideo_OnAdRewarded()).AddTo(this);
            OnRewardVideoClose.ObserveOnMainThread().Subscribe(x => RewardBasedVideo_OnAdClose()).AddTo(this);
            OnRewardVideoOpening.ObserveOnMainThread().Subscribe(x => RewardVideo_OnAdOpening()).AddTo(this);
        }

        private void RewardVideo_OnAdOpening()
        {
            _audioPlayer.SetActive(false);
            // A time scale of 0 freezes deltaTime-driven logic, including RewardGenerator's
            // timers, while the video plays.
            Time.timeScale = 0f;
        }

        private void RewardBasedVideo_OnAdClose()
        {
            Time.timeScale = 1f;
            _audioPlayer.SetActive(true);
            VideoRewardClosed = true;
        }

        private void RewardBasedVideo_OnAdRewarded()
        {
            if (_useCustomReward)
            {
                // Amount is a double truncated by the cast, so 2.9 credits 2; types other than the
                // two cases credit nothing.
                switch (_customReward.Type)
                {
                    case Type.HardCurrency:
                    {
                        ConsumablesGM.GemsCount += (int)_customReward.Amount;
                        break;
                    }
                    case Type.SoftCurrency:
                    {
                        ConsumablesGM.DollarsCount += (int)_customReward.Amount;
                        break;
                    }
                }
            }
            else
            {
                // With the custom reward off, only this static flag records the completed view for
                // other code to read.
                VideoRewardWatchingDone = true;
            }
        }

        private void RequestBanner()
        {
            string adUnitId = AndroidSettings.BannerId;

            bannerView     = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }

        private void RequestInterstitial()
        {
            string adUnitId = AndroidSettings.InterstitialId;

            interstitial   = new InterstitialAd(adUnitId);
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
        }

        private void RequestRewardBasedVideo()
        {
            string adUnitId = AndroidSettings.RewardVideoId;
            AdRequest request = new AdRequest.Builder().Build();
            rewardBasedVideo.LoadAd(request, adUnitId);
        }

        public void ShowBanner()
        {
            RequestBanner();
            bannerView.Show();
        }

        public void HideBanner()
        {
            bannerView.Hide();
            bannerView.Destroy();
        }

        public void ShowInterstitial()
        {
            // The first call finds interstitial null and only starts loading; each call then
            // requests a fresh ad for the next show.
            if (interstitial != null && interstitial.IsLoaded())
                interstitial.Show();

            RequestInterstitial();
        }
        public void ShowRewardVideo(bool useCustomReward)
        {
            _useCustomReward = useCustomReward;
            
            rewardBasedVideo.Show();
            
            RequestRewardBasedVideo();
        }
    }

    [Serializable]
    public class AdsSettings
    {
        public string
            AppId,
            BannerId,
            InterstitialId,
            RewardVideoId;
    }
}
