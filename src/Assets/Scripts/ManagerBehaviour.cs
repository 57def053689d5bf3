/*
 * Runs one hireable manager. It saves the manager's level, the restaurant it is attached to and
 * its remaining work time, and while assigned it keeps feeding either a thief or the least happy
 * customer in that restaurant on a timer. AssignManager pays the cost, records the building and
 * start time, then sets Active. The Active setter starts a countdown tween and the feeding loop,
 * and when the countdown is killed the manager is unassigned. UI is written only while a
 * ManagerStoreItem is bound through SetVisualsActive, which starts a coroutine that refreshes
 * buttons and stars every few frames. On Start the saved state is restored and time spent offline
 * is credited to the restaurant.
 */
using Ads;
using AdsReward;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Effects;
using NPC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Audio;

namespace Assets.Scripts
{
    public class ManagerBehaviour : MonoBehaviour
    {

        /// <summary>
        /// Shared by every instance. AssignManager and CheckAssignButton scan it to see whether any
        /// manager is already saved as attached to the current sub-scene's building, and refuse a
        /// second assignment there.
        /// </summary>
        private static List<ManagerBehaviour> _managerBehaviours = new List<ManagerBehaviour>();
        [Header("Config")]
        private bool _active;
        [SerializeField]
        string _managerID;
        /// <summary>
        /// Used as an index into _localGm. The value -1 (cast) marks an unattached manager and is
        /// written back to storage on unassign, and on load when the manager is inactive.
        /// </summary>
        internal BuildingsEnum AttachedTo { get; private set; }
        [SerializeField] internal Sprite _managerSprite;
        [SerializeField] double _assignCost;
        [SerializeField] float _assignCostMult;
        /// <summary>
        /// Base assigned work time in seconds. Each level adds _assignSecondsIncreaseByLevel,
        /// truncated to int, e.g. 3600 + (int)(60 * 2.5) = 3750.
        /// </summary>
        [SerializeField] int _assignTimeoutSeconds;
        [SerializeField] int _assignSecondsIncreaseByLevel;

        /// <summary>
        /// Setting true runs, in this order, the building and button effects, the countdown tween
        /// and the first feeding step. AttachedTo must already be set, because both the effects and
        /// the feeding index _localGm by it. Setting false only stores the flag; the running tweens
        /// see it in their OnUpdate and kill themselves.
        /// </summary>
        private bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (!_active)
                    return;

                AssignEffects();
                AssignTimeLeft();
                CustomerServiceRepeatingAction();
            }
        }

        // progress
        private TweenerCore<float, float, FloatOptions> _repeatingActionTweenerCore;
        /// <summary>
        /// Countdown tween started by AssignTimeLeft; its OnKill unassigns the manager.
        /// </summary>
        private Tweener _timerTweener;
        private string _saveKey;
        /// <summary>
        /// Progress-bar value for the feeding loop. Each cycle tweens it toward 1 and completion
        /// resets it to 0. It is kept between cycles, so a loop stopped midway resumes from the
        /// partial value.
        /// </summary>
        private float _fillAmount;

        [SerializeField] float _baseCost;
        [SerializeField] double _unlockCost;
        [SerializeField] float _upgradeCostMultiplier;

        // level

        private const string LevelString = "level";
        /// <summary>
        /// Suffixes appended to _saveKey to form the storage keys for level, remaining time and
        /// attached building.
        /// </summary>
        private const string TimeString = "time";
        private const string AttachString = "building";
        /// <summary>
        /// Current level. Upgrades add _levelUpgradeValue, and level 0 means the manager is still
        /// locked.
        /// </summary>
        [SerializeField] float _level;
        [SerializeField] float _levelUpgradeValue;

        [SerializeField] int _maxLevel;

        internal float Level
        {
            get { return _level; }
            private set { _level = value; }
        }

        // prices
        double _upgradeCost;
        /// <summary>
        /// Assign price for the current level, computed in UpdateUpgradeCost and compared with the
        /// dollar balance before assigning.
        /// </summary>
        double _assignCostCurrent;

        // ui_other
        ManagerStoreItem _managerStoreItem;


        /// <summary>
        /// True while the refresh coroutine runs, meaning a store item is bound and UI fields may
        /// be written. Setting true starts the coroutine if none is running; any other assignment
        /// made while one is running stops and clears it.
        /// </summary>
        private bool IsVisible
        {
            get { return _onVisibleCoroutine != null; }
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
        /// Counts the saved remaining seconds down to 0 at one unit per second, because the tween
        /// is speed-based with speed 1. The label is rewritten only when the integer value changes,
        /// e.g. 3725 gives 1 h, (3725-3600)/60 = 2 min and 3725-3600-120 = 5 s, shown as 01:02:05.
        /// When the tween is killed, either after reaching 0 or because Active turned false,
        /// UnassignManager runs; in the second case its Active guard makes it return at once.
        /// </summary>
        private void AssignTimeLeft()
        {
            var assignSecondsLeft = GetOperationSecondsValue();

            var lastValue = 0;

            _timerTweener = DOTween.To(() => assignSecondsLeft, value => { assignSecondsLeft = value; }, 0, 1)
                .SetSpeedBased()
                .OnUpdate(() =>
                {
                    if (!Active)
                    {
                        _timerTweener.Kill();
                    }
                    if (lastValue == assignSecondsLeft)
                        return;

                    var hours = assignSecondsLeft / 3600;
                    var minutes = (assignSecondsLeft - (hours * 3600)) / 60;
                    var seconds = assignSecondsLeft - (hours * 3600) - (minutes * 60);

                    if (IsVisible)
                        _managerStoreItem._assignTimeLeftMeshProUgui.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
                    lastValue = assignSecondsLeft;
                })
                .OnKill(UnassignManager);
        }

        #region Assign/Unassign

        /// <summary>
        /// Registers this manager on its restaurant. Only if a store item is bound does it swap the
        /// assign button for unassign and show the restaurant icon.
        /// </summary>
        private void AssignEffects()
        {
            _localGm[(int)AttachedTo].ManagerAssigned = this;

            if (!IsVisible)
                return;

            _managerStoreItem._assignButton.gameObject.SetActive(false);
            _managerStoreItem._unassignButton.gameObject.SetActive(true);
            _managerStoreItem._assignedLocationImage.gameObject.SetActive(Active);
            if (Active)
                _managerStoreItem._assignedLocationImage.sprite = _localGm[(int)AttachedTo].RestaurantIconSprite;
        }
        /// <summary>
        /// Clears the restaurant's manager reference. If a store item is bound, it restores the
        /// assign button and zeroes the timer label; Active is already false here, so the location
        /// image is hidden.
        /// </summary>
        private void UnassignEffects()
        {
            _localGm[(int)AttachedTo].ManagerAssigned = null;

            if (!IsVisible)
                return;

            _managerStoreItem._assignButton.gameObject.SetActive(true);
            _managerStoreItem._unassignButton.gameObject.SetActive(false);
            _managerStoreItem._assignedLocationImage.gameObject.SetActive(Active);
            _managerStoreItem._assignTimeLeftMeshProUgui.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
        }

        /// <summary>
        /// Refuses when the balance is below the assign price, or when any manager is already saved
        /// on the current sub-scene's building. The building is stored under two keys: the shared
        /// attach key, which is reset on unassign and on inactive load, and a per-ID key that keeps
        /// it for the offline check. Operation time is extended before Active is set, because the
        /// Active setter reads it to start the countdown. The start time saved under the ID key
        /// lets CheckOfflineManagerProgress work out how much of the run fell after logout.
        /// </summary>
        public void AssignManager()
        {
            if (ConsumablesGM.DollarsCount < _assignCostCurrent)
            {
                VisualEffectsManager.NotEnoughSoftCurrency();
                return;
            }

            if (_managerBehaviours.Any(b => (int)b.GetAttachedBuilding() == GlobalGameManager.Instance.CurrentSubSceneIndex))
                return;

            AttachedTo = (BuildingsEnum)GlobalGameManager.Instance.CurrentSubSceneIndex;

            SetAttachedBuilding();

            DataGM.ManagerData.SetAttachedBuilding(_saveKey + _managerID + AttachString + "_custom", AttachedTo);
            SetManagerState(_saveKey + _managerID + "state_custom", 1);

            GlobalGameManager.Instance.ManagerIconUpdate();

            IncreaseOperationTime();
            DataGM.ManagerData.SetDateTime(_saveKey + _managerID, DateTime.Now);

            ConsumablesGM.DollarsCount -= (int)_assignCostCurrent;
            AudioPlayer.Instance.PlaySFXUpgrade();

            Active = true;

            RemoveRewardForAds();
        }
        /// <summary>
        /// Clears Active first, so the countdown and feeding tweens kill themselves on their next
        /// update. It then clears the saved building, the state flag and the remaining time.
        /// </summary>
        public void UnassignManager()
        {
            if (!Active)
                return;

            Active = false;
            UnassignEffects();
            AudioPlayer.Instance.PlaySFXButtons();
            AttachedTo = (BuildingsEnum)(-1);
            SetAttachedBuilding();

            SetManagerState(_saveKey + _managerID + "state_custom", 0);
            GlobalGameManager.Instance.ManagerIconUpdate();
            ResetOperationTime();
        }

        #endregion

        #region Upgrade

        /// <summary>
        /// Both prices grow geometrically with level and are truncated to whole numbers, e.g. base
        /// 100, multiplier 1.5 and level 2 give 225. At max level the upgrade price label is
        /// hidden; otherwise a pending ad reward shows the upgrade as Free behind a Watch Ads
        /// label. Writes to the bound store item, so one must be set.
        /// </summary>
        private void UpdateUpgradeCost()
        {
            _assignCostCurrent = (int)(_assignCost * Mathf.Pow(_assignCostMult, Level));
            _managerStoreItem._managerAssignCostMeshProUgui.text = string.Format("$ {0}", _assignCostCurrent);

            if (Level >= _maxLevel)
            {
                _managerStoreItem._managerUpgradeCostMeshProUgui.gameObject.SetActive(false);
            }
            else
            {
                _upgradeCost = (int)(_baseCost * Mathf.Pow(_upgradeCostMultiplier, Level));
                if (_upgradeForAds)
                {
                    _managerStoreItem._managerUpgradeCostMeshProUgui.text = "Free";
                    _managerStoreItem._upgradeButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Watch Ads";
                }
                else
                {
                    _managerStoreItem._managerUpgradeCostMeshProUgui.text = string.Format("$ {0}", _upgradeCost);
                    _managerStoreItem._upgradeButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Upgrade";
                }
            }
        }
        /// <summary>
        /// With an ad reward pending, the upgrade is granted only after a rewarded video finishes,
        /// through RewardChecker; if no video is ready nothing happens. Otherwise the level rises
        /// by _levelUpgradeValue when the balance covers the truncated upgrade price.
        /// </summary>
        public void PurchaseManagerUpgrade()
        {
            if (Level >= _maxLevel)
                return;

            if (_upgradeForAds)
            {
                if (!AdMobManager.Instance.IsRewardVideoAvailable)
                    return;
                AdMobManager.Instance.ShowRewardVideo(false);
                StartCoroutine(RewardChecker());
                return;
            }

            if (ConsumablesGM.DollarsCount >= _upgradeCost)
            {
                Level += _levelUpgradeValue;

                SetLevelData();
                ConsumablesGM.DollarsCount -= (int)_upgradeCost;
                AudioPlayer.Instance.PlaySFXUpgrade();
                UpdateUpgradeCost();
            }
        }

        /// <summary>
        /// Clears both static ad flags, then polls them once per frame. A close before completion
        /// ends the coroutine with no reward. Completion grants one level step, drops the ad offer
        /// and resets the reward generator.
        /// </summary>
        private IEnumerator RewardChecker()
        {
            AdMobManager.VideoRewardWatchingDone = false;
            AdMobManager.VideoRewardClosed = false;

            while (!AdMobManager.VideoRewardWatchingDone)
            {
                if (AdMobManager.VideoRewardClosed)
                {
                    yield break;
                }
                yield return null;
            }

            _upgradeForAds = false;
            Level += _levelUpgradeValue;

            UpdateUpgradeCost();
            SetLevelData();
            RewardGenerator.Reset();
        }

        #endregion

        #region Assignments

        /// <summary>
        /// Runs only when the restaurant reports a thief. The chance grows linearly with level,
        /// e.g. 0.2 + 0.05 * 3 = 0.35, and is compared against Random.value. On success it returns
        /// the first thief whose tweener is running, or null if there is none.
        /// </summary>
        private ThiefBehaviour TryToFindThiefBehaviour()
        {
            if (!_localGm[(int)AttachedTo].ThiefPresent)
                return null;

            var chanceToFindThief = _chanceToFindThief + (_chanceIncreaseEachLevel * Level);

            if (UnityEngine.Random.value < chanceToFindThief)
            {
                var addedThiefClass = _localGm[(int)AttachedTo].ThiefStructList.FirstOrDefault(obj => obj.SelfBehaviour.ThiefTweenerLaunched);
                if (addedThiefClass == null)
                    return null;

                return addedThiefClass.SelfBehaviour;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Starts from the first customer whose happiness tweener runs and who is enabled. It then
        /// scans for a strictly lower happiness among customers with a running tweener and non-zero
        /// happiness, so ties keep the earlier customer. Returns null when no starting customer
        /// exists.
        /// </summary>
        private NPC.HumanBehaviour FindHumanWithSmallestHappiness()
        {
            var objToReturn = _localGm[(int)AttachedTo].HumanStructList.FirstOrDefault(obj => obj.SelfBehaviour.HappinessTweenerLaunched && obj.SelfBehaviour.Enabled);

            if (objToReturn == null)
                return null;

            foreach (var obj in _localGm[(int)AttachedTo].HumanStructList)
            {
                if (!obj.SelfBehaviour.HappinessTweenerLaunched ||
                     obj.SelfBehaviour.Happiness == 0 ||
                     objToReturn.SelfBehaviour.Happiness <= obj.SelfBehaviour.Happiness)
                    continue;
                objToReturn = obj;
            }

            return objToReturn.SelfBehaviour;
        }

        /// <summary>
        /// Each level shortens the feeding interval, e.g. 10 - 0.5 * 4 = 8 seconds. Once the
        /// reduction reaches the base duration the result is -1, and the caller treats a
        /// non-positive value as no interval.
        /// </summary>
        private float GetWaitTime()
        {
            var calculatedValue = _actionRefreshDecreaseByLevel * Level;
            var waitTime = -1f;

            if (calculatedValue < _actionRefreshDuration)
                waitTime = _actionRefreshDuration - calculatedValue;

            return waitTime;
        }

        /// <summary>
        /// One feeding step: a found thief is served in preference to customers. Then a progress
        /// tween of waitTime seconds starts, and its OnKill calls this method again. Each completed
        /// cycle is auto-killed after OnComplete, which triggers the next step. Once Active is
        /// false, OnUpdate kills the tween and the re-entry returns at the guard. With a
        /// non-positive wait time no tween starts, so the loop stops after this step.
        /// </summary>
        private void CustomerServiceRepeatingAction()
        {
            if (!Active)
                return;

            // Define who to Feed
            var thiefBehaviour = TryToFindThiefBehaviour();
            if (thiefBehaviour != null)
            {
                thiefBehaviour.Eating();
            }
            else
            {
                var humanBehaviour = FindHumanWithSmallestHappiness();
                if (humanBehaviour != null)
                {
                    humanBehaviour.Eating();
                }
            }

            // manager work
            var waitTime = GetWaitTime();

            if (waitTime > 0)
            {
                // Progress-bar Animation
                _repeatingActionTweenerCore = DOTween.To(() => _fillAmount, value => { _fillAmount = value; }, 1, waitTime)
                    .OnUpdate(() =>
                    {
                        // Finish tweener running
                        if (!_active)
                        {
                            _repeatingActionTweenerCore.Kill();
                        }
                        if (IsVisible)
                            _managerStoreItem._progressBarImage.fillAmount = _fillAmount;
                    })
                    .OnComplete(() =>
                    {
                        _fillAmount = 0;
                        if (IsVisible)
                            _managerStoreItem._progressBarImage.fillAmount = _fillAmount;
                    })
                    .OnKill(CustomerServiceRepeatingAction);

            }

        }

        #endregion

        #region Visual

        /// <summary>
        /// Upgrade is blocked at max level, when the balance is short and no ad reward is pending,
        /// and while the manager is assigned.
        /// </summary>
        private void CheckUpgradeButton()
        {
            var isInteractable = true;
            if (Level >= _maxLevel)
            {
                isInteractable = false;
            }
            else if (ConsumablesGM.DollarsCount < _upgradeCost && !_upgradeForAds)
            {
                isInteractable = false;
            }
            else if (Active)
            {
                isInteractable = false;
            }

            _managerStoreItem._upgradeButton.interactable = isInteractable;
        }

        /// <summary>
        /// Base thief-catch probability and its per-level increase, combined in
        /// TryToFindThiefBehaviour.
        /// </summary>
        [SerializeField, Range(0, 1)] float _chanceToFindThief;
        [SerializeField, Range(0, 1)] float _chanceIncreaseEachLevel;
        /// <summary>
        /// Minimum level before CheckAssignButton enables assigning.
        /// </summary>
        [SerializeField, Range(0, 10)] float _requiredLevelToAssign;

        [SerializeField, Range(0, 5)] float _happinessOfflineTick;
        [SerializeField, Range(0, 5)] float _happinessOfflineTickDelay;

        /// <summary>
        /// Base feeding interval in seconds and its per-level reduction, combined in GetWaitTime.
        /// </summary>
        [SerializeField] float _actionRefreshDuration;
        [SerializeField] float _actionRefreshDecreaseByLevel;
        /// <summary>
        /// Restaurant managers indexed by BuildingsEnum value; every access casts AttachedTo or a
        /// saved building to int.
        /// </summary>
        [SerializeField] private RestaurantGM[] _localGm;


        /// <summary>
        /// Assign is blocked below the required level, when the balance is short, or when any
        /// manager is already saved on the current sub-scene's building.
        /// </summary>
        private void CheckAssignButton()
        {
            var isInteractable = true;
            if (Level < _requiredLevelToAssign)
            {
                isInteractable = false;
            }
            else if (ConsumablesGM.DollarsCount < _assignCostCurrent)
            {
                isInteractable = false;
            }
            else if (_managerBehaviours.Any(b => (int)b.GetAttachedBuilding() == GlobalGameManager.Instance.CurrentSubSceneIndex))
            {
                isInteractable = false;
            }

            _managerStoreItem._assignButton.interactable = isInteractable;
        }

        /// <summary>
        /// Normal mode charges the unlock price and grants the first level step. forceMode only
        /// hides the lock overlay; it is used when a manager that already has a saved level is
        /// shown.
        /// </summary>
        public void UnlockManager(bool forceMode)
        {
            if (ConsumablesGM.DollarsCount < _unlockCost && !forceMode)
                return;

            if (!forceMode)
            {
                ConsumablesGM.DollarsCount -= (int)_unlockCost;
                Level += _levelUpgradeValue;
                AudioPlayer.Instance.PlaySFXUpgrade();
                SetLevelData();
                UpdateUpgradeCost();
            }
            _managerStoreItem._lockGameObject.SetActive(false);
        }
        #endregion

        #region Data Work

        private void LoadLevelData()
        {
            Level = DataGM.ManagerData.GetLevel(_saveKey + LevelString);
        }
        private void SetLevelData()
        {
            DataGM.ManagerData.SetLevel(_saveKey + LevelString, Level);
        }

        /// <summary>
        /// Extends the stored remaining time by the level-scaled timeout, e.g. 3600 + (int)(60 * 2)
        /// = 3720 seconds.
        /// </summary>
        private void IncreaseOperationTime()
        {
            var increasedOperationTime = _assignTimeoutSeconds + (int)(_assignSecondsIncreaseByLevel * Level);
            DataGM.ManagerData.ExpandTime(_saveKey + TimeString, increasedOperationTime);
        }
        private void ResetOperationTime()
        {
            DataGM.ManagerData.ResetTime(_saveKey + TimeString);
        }
        private int GetOperationSecondsValue()
        {
            return DataGM.ManagerData.GetSecondsCount(_saveKey + TimeString);
        }

        /// <summary>
        /// Active state is read from the time key, so it depends on the remaining-time record
        /// rather than on the state flag set by SetManagerState.
        /// </summary>
        private bool GetActiveState()
        {
            return DataGM.ManagerData.GetActiveState(_saveKey + TimeString);
        }

        private void SetAttachedBuilding()
        {
            DataGM.ManagerData.SetAttachedBuilding(_saveKey + AttachString, AttachedTo);
        }

        private BuildingsEnum GetAttachedBuilding()
        {
            return DataGM.ManagerData.GetAttachedBuilding(_saveKey + AttachString);
        }

        /// <summary>
        /// State flag under the per-ID key: 1 after assignment, and 0 after unassign or after an
        /// offline expiry is handled.
        /// </summary>
        private void SetManagerState(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        /// <summary>
        /// A missing key reads as 0, i.e. not assigned.
        /// </summary>
        private int GetManagerState(string key)
        {
            if (!PlayerPrefs.HasKey(key))
                return 0;

            return PlayerPrefs.GetInt(key);
        }

        /// <summary>
        /// Credits the restaurant for work done while the game was closed. If the date stored under
        /// the time key is later than the logout date, the whole absence (now minus logout) is
        /// credited to the attached building. Otherwise, if the state flag still says assigned, the
        /// flag is cleared, and if the run was still going at logout only its remainder is
        /// credited, e.g. timeout 3600 with assignment 1000 seconds before logout gives 2600
        /// seconds. That branch reads the building from the per-ID key, because the shared attach
        /// key is reset to -1 on load when the manager is inactive.
        /// </summary>
        private void CheckOfflineManagerProgress()
        {
            var isActive = DataGM.ManagerData.GetDateTime(_saveKey + TimeString) > DataGM.LogoutDateTime.GetDateTime();

            if (!isActive)
            {
                if (GetManagerState(_saveKey + _managerID + "state_custom") == 0)
                    return;

                SetManagerState(_saveKey + _managerID + "state_custom", 0);

                var now = DateTime.Now;
                var managerTime = DataGM.ManagerData.GetDateTime(_saveKey + _managerID);
                var timeoutSeconds = _assignTimeoutSeconds + (int)(_assignSecondsIncreaseByLevel * Level);

                if (managerTime.AddSeconds(timeoutSeconds) > DataGM.LogoutDateTime.GetDateTime())
                {
                    var targetSeconds = (DataGM.LogoutDateTime.GetDateTime() - managerTime).TotalSeconds;
                    var offTimeSeconds = timeoutSeconds - targetSeconds;

                    var building = DataGM.ManagerData.GetAttachedBuilding(_saveKey + _managerID + AttachString + "_custom");

                    _localGm[(int)building].RestaurantOfflineHappinessTick((float)offTimeSeconds, GetWaitTime());
                    _localGm[(int)building].RestaurantTick(true, (float)offTimeSeconds, GetWaitTime());
                }
            }
            else
            {
                var offTimeSeconds = (DateTime.Now - DataGM.LogoutDateTime.GetDateTime()).TotalSeconds;
                _localGm[(int)GetAttachedBuilding()].RestaurantOfflineHappinessTick((float)offTimeSeconds, GetWaitTime());
                _localGm[(int)GetAttachedBuilding()].RestaurantTick(true, (float)offTimeSeconds, GetWaitTime());
            }

        }

        #endregion
        #region Visual


        /// <summary>
        /// Yields once per count, e.g. 5 waits five frames; this throttles the visible refresh
        /// loop.
        /// </summary>
        private static IEnumerator WaitForFrames(int frameCount)
        {
            while (frameCount > 0)
            {
                frameCount--;
                yield return null;
            }
        }
        /// <summary>
        /// Skipped for locked managers (level below 0.5). Otherwise shows the stars, plays the ad
        /// effect while an ad upgrade is offered and hides the lock overlay.
        /// </summary>
        private void UpdateVisibleValues()
        {
            if (Level < 0.5f)
                return;

            _managerStoreItem._starsManager.ActiveStars = Level;

            if (_upgradeForAds)
            {
                _managerStoreItem._watchAdsEffect.Play();
            }
            else
            {
                _managerStoreItem._watchAdsEffect.Stop();
            }

            if (Math.Abs(Level) > 0.1f)
            {
                _managerStoreItem._lockGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs each time a store item is bound. It fills the labels, wires the four buttons to
        /// this manager and sets assign/unassign visibility from Active. It also removes the lock
        /// overlay for a manager that already has a level, and computes prices.
        /// </summary>
        private void InitialiseVisuals()
        {
            _managerStoreItem._unlockPriceText.text = _unlockCost.ToString(CultureInfo.InvariantCulture);
            _managerStoreItem._managerNameMeshProUgui.text = _managerID;

            _managerStoreItem._assignButton.onClick.AddListener(AssignManager);
            _managerStoreItem._unassignButton.onClick.AddListener(UnassignManager);
            _managerStoreItem._upgradeButton.onClick.AddListener(PurchaseManagerUpgrade);

            _managerStoreItem._unlockButton.onClick.AddListener(() => UnlockManager(false));

            _managerStoreItem._assignButton.gameObject.SetActive(!Active);
            _managerStoreItem._unassignButton.gameObject.SetActive(Active);

            _managerStoreItem._assignedLocationImage.gameObject.SetActive(Active);
            if (Active)
                _managerStoreItem._assignedLocationImage.sprite = _localGm[(int)AttachedTo].RestaurantIconSprite;

            if (Level != 0)
                UnlockManager(true);

            InitPortraitImage();

            if (Math.Abs(Level) < 0)
            {
                _upgradeCost = _baseCost;
            }
            else
            {
                UpdateUpgradeCost();
            }
        }

        /// <summary>
        /// Requires a ManagerAnimations component on the same object. Each avatar layer is shown
        /// only if that animation part is marked as used.
        /// </summary>
        private void InitPortraitImage()
        {
            ManagerAnimations managerAnimations = GetComponent<ManagerAnimations>();

            _managerStoreItem.Avatar_.MainImage.sprite = _managerSprite;

            SetEmotionToAvatarImage(managerAnimations.EyeOpen.IsUse, managerAnimations.EyeOpen.Sprite_, _managerStoreItem.Avatar_.EyeOpen);
            SetEmotionToAvatarImage(managerAnimations.EyeClose.IsUse, managerAnimations.EyeClose.Sprite_, _managerStoreItem.Avatar_.EyeClose);
            SetEmotionToAvatarImage(managerAnimations.MouthClose.IsUse, managerAnimations.MouthClose.Sprite_, _managerStoreItem.Avatar_.MouthClose);
            SetEmotionToAvatarImage(managerAnimations.MouthOpen.IsUse, managerAnimations.MouthOpen.Sprite_, _managerStoreItem.Avatar_.MouthOpen);
            SetEmotionToAvatarImage(managerAnimations.Moustache.IsUse, managerAnimations.Moustache.Sprite_, _managerStoreItem.Avatar_.Moustache);
            SetEmotionToAvatarImage(managerAnimations.Brows.IsUse, managerAnimations.Brows.Sprite_, _managerStoreItem.Avatar_.Brows);
            SetEmotionToAvatarImage(managerAnimations.Glass.IsUse, managerAnimations.Glass.Sprite_, _managerStoreItem.Avatar_.Glass);
        }
        /// <summary>
        /// An unused layer keeps its previous sprite but is disabled.
        /// </summary>
        public void SetEmotionToAvatarImage(bool isUse, Sprite emotion, Image mainImage)
        {
            if (isUse)
            {
                mainImage.sprite = emotion;
            }
            mainImage.enabled = isUse;
        }
        #endregion

        #region Coroutines

        Coroutine _onVisibleCoroutine;

        /// <summary>
        /// Initialises visuals once. Then, about every five frames, it refreshes stars and effects
        /// and, once the row is unlocked, button interactability, until IsVisible stops it.
        /// </summary>
        private IEnumerator OnVisibleCoroutine()
        {
            InitialiseVisuals();
            while (true)
            {
                UpdateVisibleValues();
                if (!_managerStoreItem._lockGameObject.activeInHierarchy)
                {
                    CheckUpgradeButton();
                    CheckAssignButton();
                }

                _managerStoreItem._starsManager.ActiveStars = _level;
                yield return WaitForFrames(5);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set when an ad-rewarded free upgrade is offered; cleared when it is used, on assignment,
        /// or by RemoveRewardForAds.
        /// </summary>
        bool _upgradeForAds;

        private Tweener _watchAdsTweener;

        /// <summary>
        /// The item must be stored before IsVisible starts the coroutine, since StartCoroutine runs
        /// InitialiseVisuals immediately.
        /// </summary>
        internal void SetVisualsActive(ManagerStoreItem targetStoreItem)
        {
            _managerStoreItem = targetStoreItem;
            IsVisible = true;
        }
        /// <summary>
        /// Stops the refresh coroutine before dropping the item, so no later refresh writes to it.
        /// </summary>
        internal void SetVisualsinactive()
        {
            IsVisible = false;
            _managerStoreItem = null;
        }

        /// <summary>
        /// _saveKey combines the object's string form with the ID, so keys differ per object name
        /// and ID. Level and AttachedTo are loaded before Active is set, because setting it starts
        /// the effects and feeding that use both. If the saved state is inactive, the attachment is
        /// cleared to -1 and the remaining time is reset.
        /// </summary>
        private void Initialize()
        {
            _managerBehaviours.Add(this);

            _saveKey = this + _managerID;

            LoadLevelData();

            AttachedTo = GetAttachedBuilding();
            Active = GetActiveState();

            if (!Active)
            {
                AttachedTo = (BuildingsEnum)(-1);
                SetAttachedBuilding();

                ResetOperationTime();
            }

            GlobalGameManager.Instance.ManagerIconUpdate();
        }
        /// <summary>
        /// Offline progress is checked after Initialize, which has loaded the level and attachment
        /// that the check relies on.
        /// </summary>
        private void Start()
        {
            Initialize();
            CheckOfflineManagerProgress();
        }

        /// <summary>
        /// An ad upgrade can be offered only to an unlocked, unassigned manager below max level
        /// while a rewarded video is ready.
        /// </summary>
        public bool CanGenerateRewardForAds()
        {
            if (Level > 0 && Level < _maxLevel && !Active && AdMobManager.Instance.IsRewardVideoAvailable)
                return true;

            return false;
        }

        /// <summary>
        /// Price labels refresh only if a store item is bound; otherwise they are recomputed on the
        /// next bind.
        /// </summary>
        public void GenerateRewardForAds()
        {
            _upgradeForAds = true;

            if (_managerStoreItem != null)
                UpdateUpgradeCost();
        }

        public void RemoveRewardForAds()
        {
            _upgradeForAds = false;

            if (_managerStoreItem != null)
                UpdateUpgradeCost();
        }

        #endregion
    }
}
