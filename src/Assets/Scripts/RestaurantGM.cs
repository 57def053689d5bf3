/*
 * Runs one restaurant. It keeps the purchased flag in saved data, sells the unlock for dollars or
 * gems, and once the restaurant is unlocked it enables the NPC spawner and the item managers.
 * Awake loads the saved flag and starts a coroutine that polls until the restaurant is bought.
 * That coroutine then starts a loop that re-checks item levels and refreshes the name. Income and
 * happiness are sums over the item managers, cached by UpdateRestaurantTickValue and paid per tick
 * online or scaled by worked seconds offline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.BusinessTycoon.Scripts;
using Assets.Scripts.NPC;
using OfflineReward;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class RestaurantGM : MonoBehaviour
    {
        /// <summary>
        /// The inspector value wins over saved data: when this is true, the saved flag is never
        /// read.
        /// </summary>
        [SerializeField]
        internal bool _restaurantPurchased;

        [SerializeField]
        internal int RestaurantID;

        [SerializeField]
        private string _restaurantName;

        [SerializeField]
        internal ItemManager HeadItem;

        [SerializeField]
        private List<ItemManager> _itemManagers;

        [SerializeField]
        private NPCFabric _npcFabric;

        [SerializeField]
        private GameObject _restaurantLockGameObject;

        [SerializeField]
        private Button _unlockButtonSoft;

        [SerializeField]
        private Button _unlockButtonHard;

        [SerializeField]
        private ItemManager _chefItemManager;

        [SerializeField]
        internal Sprite RestaurantIconSprite;

        [SerializeField]
        private int _restaurantCostSoft;

        [SerializeField]
        private int _restaurantCostHard;

        internal List<global::NPC.AddedHumanClass> HumanStructList;

        internal List<global::NPC.AddedThiefClass> ThiefStructList;

        internal ManagerBehaviour ManagerAssigned;

        /// <summary>
        /// Suffix joined to RestaurantID to form the save key, so restaurant 3 uses "3isEnabled".
        /// </summary>
        private string _enabledString = "isEnabled";

        /// <summary>
        /// Items whose Level is within 0.1 of zero, rebuilt in Awake and on every CheckValue pass.
        /// </summary>
        private List<ItemManager> _itemManagersEmpty;

        internal bool ThiefPresent;

        internal string RestaurantName;

        /// <summary>
        /// Sum of every item's CurrentTickValue, cached by UpdateRestaurantTickValue and stale
        /// until that method runs again.
        /// </summary>
        private double _tickValue;

        private double _happinessValue;

        private void SetCurrencyValueToUnlockButton()
        {
            // Expects the first child of each unlock button to hold a TextMeshProUGUI label.
            _unlockButtonSoft.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text =
                _restaurantCostSoft.ToString();

            _unlockButtonHard.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text =
                _restaurantCostHard.ToString();
        }

        private void Awake()
        {
            HumanStructList = new List<global::NPC.AddedHumanClass>();
            ThiefStructList = new List<global::NPC.AddedThiefClass>();

            _itemManagersEmpty = _itemManagers.FindAll(obj => Math.Abs(obj.Level) < 0.1f);
            // Must run before the purchased check below, so a saved purchase unlocks the
            // restaurant in this same Awake.
            LoadSavedIsEnabledState();

            if (_restaurantPurchased)
            {
                // Force mode only hides the lock: no cost is checked or taken, and nothing is
                // saved again.
                UnlockRestaurantForSoft(true);
            }
            // The coroutine runs synchronously up to its first yield, so for a restaurant already
            // bought the items are enabled and CheckValue starts during Awake.
            StartCoroutine(WaitForActiveState());

            _restaurantLockGameObject.SetActive(!_restaurantPurchased);
        }

        private void Start()
        {
            SetCurrencyValueToUnlockButton();

            // Caches income and happiness before any tick reads them.
            UpdateRestaurantTickValue();
            UpdateVisuals();
        }

        private void SetSavedIsEnabledState()
        {
            DataGM.RestaurantData.SetEnabled(RestaurantID + _enabledString, _restaurantPurchased);
        }

        private void LoadSavedIsEnabledState()
        {
            if (!_restaurantPurchased)
            {
                _restaurantPurchased = DataGM.RestaurantData.GetEnabled(RestaurantID + _enabledString);
            }
        }

        private void UpdateVisuals()
        {
            RestaurantName = _restaurantName;
            GlobalGameManager.Instance.RestaurantNameUpdate();
        }

        public void UnlockRestaurantForSoft(bool forceMode)
        {
            // With forceMode false and too few dollars, nothing changes, not even the lock object.
            if (ConsumablesGM.DollarsCount < _restaurantCostSoft && !forceMode)
            {
                return;
            }

            _restaurantLockGameObject.SetActive(false);

            if (!forceMode)
                ConsumablesGM.DollarsCount -= _restaurantCostSoft;

            // A forced unlock stops here and leaves _restaurantPurchased and the saved flag
            // unchanged.
            if (forceMode) 
                return;

            _restaurantPurchased = true;
            // Saving lets LoadSavedIsEnabledState restore the unlock next session, and the flag
            // ends the WaitForActiveState polling loop on its next pass.
            SetSavedIsEnabledState();
        }
        
        /// <summary>
        /// Same flow as UnlockRestaurantForSoft, paid in gems against _restaurantCostHard.
        /// </summary>
        public void UnlockRestaurantForHard(bool forceMode)
        {
            if (ConsumablesGM.GemsCount < _restaurantCostHard && !forceMode)
            {
                return;
            }

            _restaurantLockGameObject.SetActive(false);

            if (!forceMode)
                ConsumablesGM.GemsCount -= _restaurantCostHard;

            if (forceMode) 
                return;

            _restaurantPurchased = true;
            SetSavedIsEnabledState();
        }

        internal void UpdateRestaurantTickValue()
        {
            double tmpTickValue = 0;
            foreach (var item in _itemManagers)
            {
                tmpTickValue += item.CurrentTickValue;
            }
            _tickValue = tmpTickValue;
            // Happiness is recomputed with every income update, so callers need only this method.
            UpdateRestaurantHappinessValue();
        }

        internal void UpdateRestaurantHappinessValue()
        {
            double tmpHapValue = 0;
            foreach (var item in _itemManagers)
            {
                tmpHapValue += item.HappinessAmount;
            }
            _happinessValue = tmpHapValue;
        }

        internal void RestaurantOfflineHappinessTick(float secondsWorked = 0, float managerCooldown = 1)
        {
            // Averages happiness per item, then scales it by the number of cooldown periods
            // worked. A total of 30 over 3 items, for 60 seconds with a cooldown of 2, gives 10 *
            // 30 = 300. The result is truncated toward zero before it is stored for this
            // RestaurantID.
            float hapValue = (float)_happinessValue / _itemManagers.Count;
            hapValue *= secondsWorked / managerCooldown;
            ConsumablesGM.SetHappinessCount(RestaurantID, (int)hapValue);
        }

        internal void RestaurantTick(bool offlineMode = false, float secondsWorked = 0, float managerCooldown = 1)
        {
            if (!offlineMode)
            {
                // Online ticks pay the cached total truncated to whole dollars: 6.8 pays 6.
                ConsumablesGM.DollarsCount += (int)_tickValue;
            }
            else
            {
                // Offline income uses the same per-item average times cooldown periods: 12 over 4
                // items, for 100 seconds with a cooldown of 5, gives 3 * 20 = 60.
                OfflineRewardManager.AddOfflineReward(_tickValue / _itemManagers.Count * (secondsWorked / managerCooldown));
            }
        }

        private IEnumerator WaitForActiveState()
        {
            // Polls every half second. Each unlock button is enabled only while the matching
            // balance covers its price, and the loop ends once an unlock sets
            // _restaurantPurchased.
            while (!_restaurantPurchased)
            {
                yield return new WaitForSeconds(0.5f);
                _unlockButtonSoft.interactable = ConsumablesGM.DollarsCount >= _restaurantCostSoft;
                _unlockButtonHard.interactable = ConsumablesGM.GemsCount >= _restaurantCostHard;
            }
            _npcFabric.enabled = true;
            HeadItem.enabled = true;
            _itemManagers.ForEach(obj =>
            {
                obj.enabled = true;
            });

            // CheckValue starts only after the items are enabled, then runs for the object's
            // lifetime.
            StartCoroutine(CheckValue());
        }

        private IEnumerator CheckValue()
        {
            while (true)
            {
                _itemManagersEmpty.Clear();
                _itemManagersEmpty = _itemManagers.FindAll(obj => Math.Abs(obj.Level) < 0.1f);
                // The level checks wait for the end of the frame, after this frame's updates, and
                // the whole pass repeats every quarter second.
                yield return new WaitForEndOfFrame();
                _itemManagers.ForEach(obj =>
                {
                    obj.OtherItemHasEnoughLevel();
                });
                UpdateVisuals();
                yield return new WaitForSeconds(.25f);
            }
        }

        internal float GetItemHappinessMultiplierByStringId(string targetString)
        {
            // A null or empty id returns 0, while a non-empty id with no match makes First throw
            // InvalidOperationException. Matching is ordinal and case-sensitive.
            if (string.IsNullOrEmpty(targetString)) return 0f;
            return _itemManagers.First(obj => string.Equals(obj.StringId, targetString)).HappinessMultiplier;
        }

        internal float GetItemEatDurationByStringId(string targetString)
        {
            if (string.IsNullOrEmpty(targetString)) return 0f;
            return _itemManagers.First(obj => string.Equals(obj.StringId, targetString)).EatDuration;
        }

        internal float GetItemEatLevelByStringId(string targetString)
        {
            if (string.IsNullOrEmpty(targetString)) return 0f;
            return _itemManagers.First(obj => string.Equals(obj.StringId, targetString)).Level;
        }

        /// <summary>
        /// Unlike the getters above, this method has no null or empty guard, so any id without a
        /// match throws.
        /// </summary>
        internal ItemManager GetItemManagerByStringId(string targetString)
        {
            return _itemManagers.First(obj => string.Equals(obj.StringId, targetString));
        }
        internal string GetRandomItemStringId()
        {
            // Only items with Level above zero qualify, and null is returned when none do. The
            // upper bound of Range is exclusive, so every index of the filtered list can be
            // picked.
            var filteredList = _itemManagers.FindAll(obj => obj.Level > 0);
            return filteredList.Count == 0 ? null : filteredList[UnityEngine.Random.Range(0, filteredList.Count)].StringId;
        }

        private void OnDestroy()
        {
            HumanStructList = null;
            ThiefStructList = null;
            GC.Collect();
        }

        internal void InspectHumanList()
        {
            // Any stops at the first entry whose InspectSelf returns true, so the scan restarts
            // from the beginning. It ends only after a full pass in which no entry returns true.
            while (HumanStructList.Any(t => t.InspectSelf()))
            {
            }
        }

        internal void InspectThiefList()
        {
            while (ThiefStructList.Any(t => t.InspectSelf()))
            {
            }
        }
    }
}
