// Stand-in for the Google Mobile Ads service: no ads are fetched or drawn. An ad is loaded once it
// is requested, on the next frame that no video plays; a shown rewarded video plays for
// VideoSeconds of real time and raises opening, rewarded and closed, in that order, and is then
// no longer loaded. Every ad shown or hidden writes one line to standard output.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
    }

    public enum AdPosition { Top }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class BannerView
    {
        private readonly string _unitId;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) => _unitId = adUnitId;
        public void LoadAd(AdRequest request) { }
        public void Show() => Console.WriteLine($"Ad: banner {_unitId} shown");
        public void Hide() => Console.WriteLine($"Ad: banner {_unitId} hidden");
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        private readonly string _unitId;
        private bool _loaded;
        public InterstitialAd(string adUnitId) => _unitId = adUnitId;
        public void LoadAd(AdRequest request) => _loaded = true;
        public bool IsLoaded() => _loaded;

        public void Show()
        {
            Console.WriteLine($"Ad: interstitial {_unitId} shown");
            _loaded = false;
            Console.WriteLine($"Ad: interstitial {_unitId} hidden");
        }
    }

    public class RewardBasedVideoAd
    {
        public const float VideoSeconds = 3f;
        private static RewardBasedVideoAd _instance;
        private bool _requested, _loaded;
        private float _playingUntil = -1f;
        private string _unitId;

        static RewardBasedVideoAd()
        {
            PlayerLoop.Tick += () => _instance?.Tick();
            PlayerLoop.ResetHooks += () => _instance = null;
        }

        public static RewardBasedVideoAd Instance => _instance ??= new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdOpening;

        public bool IsLoaded() => _loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _unitId = adUnitId;
            _requested = true;
        }

        public void Show()
        {
            if (!_loaded || _playingUntil >= 0f) return;
            _loaded = false;
            _playingUntil = Time.unscaledTime + VideoSeconds;
            Console.WriteLine($"Ad: rewarded video {_unitId} shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        private void Tick()
        {
            if (_playingUntil >= 0f && Time.unscaledTime >= _playingUntil)
            {
                _playingUntil = -1f;
                OnAdRewarded?.Invoke(this, new Reward());
                Console.WriteLine($"Ad: rewarded video {_unitId} hidden");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
            else if (_requested && _playingUntil < 0f)
            {
                _requested = false;
                _loaded = true;
            }
        }
    }
}
