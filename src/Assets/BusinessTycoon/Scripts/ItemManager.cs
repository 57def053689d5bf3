/*
 * Drives one upgradable item of a restaurant. It loads and saves its level under a key built from
 * its name, index and restaurant id. It prices upgrades as a power of the level and recomputes its
 * per-tick income, reporting each change to the restaurant. Upgrades cost dollars or, while an ad
 * reward is offered, a watched rewarded video. While bound to an UpgradeStoreItem, a coroutine
 * refreshes that panel every five frames, and a locked item unlocks once another item reaches a
 * set level.
 */
using Ads;
using AdsReward;
using Audio;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.BusinessTycoon.Scripts
{
    public class ItemManager : MonoBehaviour
    {
        #region Variables

        #region SerializeField

        [Header("Config")]
        //Visual 
        [SerializeField]
        internal Sprite Image;
        [SerializeField]
        internal string Name;
        [SerializeField]
        internal string StringId;
        [SerializeField]
        internal int Index;

        //Cost
        [SerializeField]
        private double _baseCost;
        [SerializeField]
        private float _costMultiplier;

        //Tick
        [SerializeField]
        private float _tickValue;
        [SerializeField]
        private float _tickMultiplierEachLevel;

        //Level
        [SerializeField]
        private float _level;
        [SerializeField]
        private float _levelPurchaseCount;
        [SerializeField]
        private float _maxLevel;

        //Unlock
        [SerializeField]
        private float _targetLevelToUnlock;

        //Happiness
        [SerializeField]
        private int _happinessAmount = 1;

        //Eat
        [SerializeField]
        private float _eatDuration;
        [SerializeField]
        private float _eatDurationDecreaseEachLevel;
        [SerializeField]
        [Range(1, 5)]
        private float _happinessMultiplierPerLevel;

        [SerializeField]
        private ItemManager _targetItemManager;
        [SerializeField]
        private Assets.Scripts.RestaurantGM _restaurantGM;

        #endregion

        #region Private

        private UpgradeStoreItem _upgradeStoreItem;
        private double _cost;
        /// <summary>
        /// Level-1 tick value, captured once in OnEnable before UpdateTickValue overwrites
        /// _tickValue.
        /// </summary>
        private double _baseTick;
        private Coroutine _onVisibleCoroutine;
        /// <summary>
        /// When true, the next upgrade costs a rewarded video instead of dollars; cleared by
        /// RemoveRewardForAds or a finished video.
        /// </summary>
        private bool _upgradeForAds;

        private string _levelString = "level";

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Visibility is the running refresh coroutine: setting true starts one if none runs, and
        /// any other set stops a running one.
        /// </summary>
        private bool IsVisible
        {
            get => _onVisibleCoroutine != null;

            set
            {
                if (value && _onVisibleCoroutine == null)
                {
                    _onVisibleCoroutine = StartCoroutine(OnVisibleCoroutine());
                }
                else if (_onVisibleCoroutine != null)
                {
                    StopCoroutine(_onVisibleCoroutine);
                    _onVisibleCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Level / 0.5 doubles the level in the exponent, e.g. multiplier 2 at level 1 gives 2 *
        /// 2^2 = 8.
        /// </summary>
        internal float HappinessMultiplier => _happinessMultiplierPerLevel * Mathf.Pow(_happinessMultiplierPerLevel, Level / 0.5f);
        internal float EatDuration => _eatDuration - (_eatDurationDecreaseEachLevel * Level);
        internal float CurrentTickValue => _tickValue;
        internal int HappinessAmount => _happinessAmount;
        internal float Level { get => _level; private set => _level = value; }

        #endregion

        #region Methods 
        #region Unlock

        private void EnableUnlockGameObject()
        {
            _upgradeStoreItem._unlockButtonGameObject.SetActive(false);
            UnlockItem();
        }

        /// <summary>
        /// Acts only while the panel is shown and this item is still at level zero, then grants the
        /// first level once the target item reaches _targetLevelToUnlock.
        /// </summary>
        public void OtherItemHasEnoughLevel()
        {
            if (!IsVisible || System.Math.Abs(Level) > 0.01f)
            {
                return;
            }

            if (_targetItemManager.Level >= _targetLevelToUnlock)
            {
                EnableUnlockGameObject();
            }

        }

        #endregion
        
        #region Updates

        private void UpdateCost()
        {
            if (Level >= _maxLevel)
            {
                _upgradeStoreItem._itemCostText.gameObject.SetActive(false);
                return;
            }

            // Price of the next level, truncated to a whole number, e.g. base 100, multiplier 1.5,
            // level 2 gives 225.
            _cost = (int)(_baseCost * Mathf.Pow(_costMultiplier, Level));

            if (_upgradeForAds)
            {
                _upgradeStoreItem._itemCostText.text = "Free";
                _upgradeStoreItem._upgradePurchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = "Watch Ads"; 
            }

            else
            {
                _upgradeStoreItem._itemCostText.text = $"$ {_cost}";
                _upgradeStoreItem._upgradePurchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = "Upgrade";
            }
        }

        private void LoadSaveData()
        {
            // The key joins name, index, the fixed level text and the restaurant id, so the same
            // item in different restaurants saves separately.
            float savedLevel = Assets.Scripts.DataGM.ItemsData.GetLevel(Name + Index + _levelString + _restaurantGM.RestaurantID);

            // Keeps whichever level is higher, so a lower saved value never lowers the in-memory
            // level.
            if (Level > savedLevel) 
            {
                return;
            }
            Level = savedLevel;
        }

        private void SetSaveData()
        {
            Assets.Scripts.DataGM.ItemsData.SetLevel(Name + Index + _levelString + _restaurantGM.RestaurantID, Level);
        }

        private void UnlockItem()
        {
            if (Level >= _maxLevel)
            {
                return;
            }
            // Unlocking grants _levelPurchaseCount levels for free, then follows the same cost,
            // save and tick order as a purchase.
            Level += _levelPurchaseCount;

            UpdateCost();
            SetSaveData();
            UpdateTickValue();
        }
        
        public void PurchaseItemUpgrade()
        {
            if (Level >= _maxLevel)
            {
                return;
            }
            if (_upgradeForAds)
            {
                // Without a ready video the tap does nothing; otherwise RewardChecker grants the
                // level later, not this method.
                if (!AdMobManager.Instance.IsRewardVideoAvailable)
                    return;
                AdMobManager.Instance.ShowRewardVideo(false);
                StartCoroutine(RewardChecker());
                return;
            }

            else if (Assets.Scripts.ConsumablesGM.DollarsCount < _cost)
            {
                return;
            }

            // Level rises before UpdateCost so the shown price is for the next level; the cost is
            // truncated to int when deducted.
            Level += _levelPurchaseCount;
            Assets.Scripts.ConsumablesGM.DollarsCount -= (int)_cost;
            AudioPlayer.Instance.PlaySFXUpgrade();
            UpdateCost();
            SetSaveData();
            UpdateTickValue();

        }

        private IEnumerator RewardChecker()
        {
            // Clears the static flags first so results from an earlier video cannot end this wait
            // at once.
            AdMobManager.VideoRewardWatchingDone = false;
            AdMobManager.VideoRewardClosed = false;
            while (!AdMobManager.VideoRewardWatchingDone)
                {
                    // Closing the video before it finishes ends the check with no reward and
                    // leaves ad mode on.
                    if (AdMobManager.VideoRewardClosed)
                    {
                        yield break;
                    }
                yield return null;
                }
            _upgradeForAds = false;
            Level += _levelPurchaseCount;
            UpdateCost();
            SetSaveData();
            UpdateTickValue();
            RewardGenerator.Reset();
        }

        private void UpdateTickValue()
        {
            if (Level != 0)
            {
                // Level 1 yields the base tick, and each further level adds base times multiplier,
                // both parts truncated, e.g. base 10, multiplier 0.5, level 3 gives 10 + 10 = 20.
                _tickValue = (int)_baseTick + (int)(_baseTick * _tickMultiplierEachLevel * (Level - 1));
            }
            else
            {
                _tickValue = 0;
            }

            _restaurantGM.UpdateRestaurantTickValue();
        }

        #endregion

        #region Visuals

        private void InitialiseVisuals()
        {
            _upgradeStoreItem._itemName.text = Name;
            _upgradeStoreItem._itemImage.sprite = Image;
            _upgradeStoreItem._upgradePurchaseButton.onClick.AddListener(PurchaseItemUpgrade);

            if (System.Math.Abs(Level) < 0)
            {
                _cost = _baseCost;
            }
            else
            {
                UpdateCost();
            }
        }

        private void UpdateVisibleValues()
        {
            if(Level < 0.5f)
            {
                FillUnlockInfo();
                return;
            }

            _upgradeStoreItem._starsManager.ActiveStars = Level;

            // Index 0 hides the money-per-second row entirely.
            if(Index == 0)
            {
                _upgradeStoreItem._moneyPerSecondText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                _upgradeStoreItem._moneyPerSecondText.text = $"$ {_tickValue }";
            }

            if (_upgradeForAds)
            {
                _upgradeStoreItem._upgradePurchaseButton.interactable = true;
                _upgradeStoreItem._watchAdsEffect.Play();
            }
            else
            {
                _upgradeStoreItem._watchAdsEffect.Stop();
                // Enabled only when the player can afford _cost and the item is unlocked and below
                // max level.
                _upgradeStoreItem._upgradePurchaseButton.interactable = Assets.Scripts.ConsumablesGM.DollarsCount < _cost || Level <= 0 || Level >= _maxLevel ? false : true;
            }

            if (Mathf.Abs(Level) > 0.1f)
            {
                _upgradeStoreItem._lockGameObject.SetActive(false);
            }
        }

        private static IEnumerator WaitForFrames(int frameCount)
        {
            while (frameCount > 0)
            {
                frameCount--;
                yield return null;
            }
        }

        /// <summary>
        /// InitialiseVisuals runs once per start; the loop then refreshes every five frames until
        /// IsVisible stops it.
        /// </summary>
        private IEnumerator OnVisibleCoroutine()
        {
            InitialiseVisuals();

            while (true)
            {
                UpdateVisibleValues();
                yield return WaitForFrames(5);
            }
        }

        #endregion

        #region VisibilityCalls

        internal void SetVisualsActive(UpgradeStoreItem targetStoreItem)
        {
            // Assigned first because starting the coroutine runs InitialiseVisuals at once, and
            // that reads this panel.
            _upgradeStoreItem = targetStoreItem;
            IsVisible = true;
        }

        internal void SetVisualsinactive()
        {
            // Stops the refresh before dropping the reference so no later refresh touches a null
            // panel.
            IsVisible = false;
            _upgradeStoreItem = null;
        }

        #endregion

        #region Callbacks

        private void OnEnable()
        {
            LoadSaveData();
            // Only the first enable copies the inspector tick value; later enables would otherwise
            // take an already computed value as the base.
            if (_baseTick == 0)
                _baseTick = _tickValue;
            UpdateTickValue();
        }

        #endregion

        #region RewardedAds

        /// <summary>
        /// Result true : lvl check
        /// </summary>
        public bool CanGenerateRewardForAds()
        {
            if(Level >= 0.5f && Level < _maxLevel && _restaurantGM._restaurantPurchased && AdMobManager.Instance.IsRewardVideoAvailable)
            {
                return true;
            }
            return false;
        }

        public void GenerateRewardForAds()
        {
            _upgradeForAds = true;
            // UpdateCost writes to the panel, so it runs only while one is bound; otherwise
            // InitialiseVisuals sets the label when the panel opens.
            if (_upgradeStoreItem != null)
            {
                UpdateCost();
            }
        }

        public void RemoveRewardForAds()
        {
            _upgradeForAds = false;
            if (_upgradeStoreItem != null)
            {
                UpdateCost();
            }

        }

        #endregion

        private void FillUnlockInfo()
        {
            if(_upgradeStoreItem == null)
            {
                return;
            }

            _upgradeStoreItem._unlockChefImage.sprite = _targetItemManager.Image;
            _upgradeStoreItem._unlockChefName.text = $"Upgrade {_targetItemManager.Name} to";
            _upgradeStoreItem._unlockStarManager.ActiveStars = _targetLevelToUnlock;
            _upgradeStoreItem._unlockFoodName.text = Name;
        }
        #endregion
    }
}
