/*
 * Runs a repeating timer that, after each wait, marks a reward-for-ads offer as available for a
 * limited time and then withdraws it. The static IsAvailable setter fires a static event. Every
 * RewardGenerator subscribed in Start responds by picking one eligible item or manager at random
 * to carry the offer, or by removing the offer when availability ends. The static Reset delegate
 * lets other code restart every subscribed generator's cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.BusinessTycoon.Scripts;
using Assets.Scripts;
using UnityEngine;

namespace AdsReward
{
    public class RewardGenerator : MonoBehaviour
    {
        private static bool _isAvailable;
        
        /// <summary>
        /// Seconds to wait before an offer appears; with the defaults the cycle is 120 s off, then
        /// 60 s on.
        /// </summary>
        [SerializeField] private float       _generateAdsTime = 120f;
        [SerializeField] private float       _adsLifeTime     = 60f;
        
        [SerializeField] private List<ItemManager> itemManagerList = new List<ItemManager>();
        [SerializeField] private List<ManagerBehaviour> managerBehavioursList = new List<ManagerBehaviour>();
        private                    ItemManager     itemManager;
        private                    ManagerBehaviour     managerBehaviour;
        private                    Coroutine            _cor;
        /// <summary>
        /// Static, so one IsAvailable change notifies every subscribed instance.
        /// </summary>
        private static event Action AvailabilityChanged;
        
        public static bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                _isAvailable = value;
                // Invokes subscribers on every assignment, even when the value is unchanged.
                AvailabilityChanged.Invoke();
            }
        }
        private IEnumerator AdsGeneratorCor()
        {
            float timer = 0;
            while (true)
            {
                timer = _generateAdsTime;
                // Counts down with scaled deltaTime, so a zero time scale stops the timer.
                while (timer > 0f)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }
                
                IsAvailable = true;
                
                timer = _adsLifeTime;
                while (timer > 0f)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }
                
                IsAvailable = false;
            }
        }

        /// <summary>
        /// Other code invokes this to restart the cycle; each instance adds its handler in Start
        /// and removes it in OnDestroy.
        /// </summary>
        public static Action Reset = null;

        private void Start()
        {
            _cor            = StartCoroutine(AdsGeneratorCor());
            Reset          += ResetAdsGeneratorCor;
            AvailabilityChanged += RewardGenerator_AvailabilityChanged;
        }

        private void RewardGenerator_AvailabilityChanged()
        {
            if (IsAvailable)
            {
                // Range with int arguments excludes the upper bound, giving 0 or 1. This is a coin
                // flip for which kind is tried first, with the other kind as a fallback when no
                // candidate qualifies.
                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                    {
                        itemManager = TryToSetRewardForAdsItem();
                        if (itemManager == null)
                        {
                            managerBehaviour = TryToSetRewardForAdsManager();
                        }
                        
                        break;
                    }
                    case 1:
                    {
                        managerBehaviour = TryToSetRewardForAdsManager();
                        if (managerBehaviour == null)
                        {
                            itemManager = TryToSetRewardForAdsItem();
                        }
                        
                        break;
                    }
                }
            }
            else
            {
                // Offers set during the available phase are taken back through the stored
                // references.
                if (itemManager != null)
                {
                    itemManager.RemoveRewardForAds();
                }

                if (managerBehaviour != null)
                {
                    managerBehaviour.RemoveRewardForAds();
                }
            }
        }

        private void OnDestroy()
        {
            Reset          -= ResetAdsGeneratorCor;
            AvailabilityChanged -= RewardGenerator_AvailabilityChanged;
        }

        private void ResetAdsGeneratorCor()
        {
            if (_cor == null)
            {
                return;
            }

            // Assigns the backing field rather than the property, so AvailabilityChanged is not
            // raised and existing offers are not removed here.
            _isAvailable = false;

            StopCoroutine(_cor);
            _cor = StartCoroutine(AdsGeneratorCor());
        }
        
        private ItemManager TryToSetRewardForAdsItem()
        {
            // Keeps only the candidates that accept an offer and picks one uniformly; for example,
            // three eligible candidates give an index from 0 to 2. The pick is returned so the
            // handler can later remove its offer, and null is returned when none qualify.
            List<ItemManager> itemManagers = new List<ItemManager>();
            foreach (var itemMangerInZone in itemManagerList)
            {
                if (itemMangerInZone.CanGenerateRewardForAds())
                {
                    itemManagers.Add(itemMangerInZone);
                }
            }
            
            if (itemManagers.Count == 0)
            {
                return null;
            }

            int randomValue = UnityEngine.Random.Range(0, itemManagers.Count);
            itemManagers[randomValue].GenerateRewardForAds();

            return itemManagers[randomValue];
        }

        /// <summary>
        /// Uses the same selection as TryToSetRewardForAdsItem, over the manager list.
        /// </summary>
        private ManagerBehaviour TryToSetRewardForAdsManager()
        {
            List<ManagerBehaviour> managerBehaviours = new List<ManagerBehaviour>();
            foreach (var managerBehaviour in managerBehavioursList)
            {
                if (managerBehaviour.CanGenerateRewardForAds())
                {
                    managerBehaviours.Add(managerBehaviour);
                }
            }
            
            if (managerBehaviours.Count == 0)
            {
                return null;
            }

            int randomValue = UnityEngine.Random.Range(0, managerBehaviours.Count);
            managerBehaviours[randomValue].GenerateRewardForAds();

            return managerBehaviours[randomValue];
        }
    }
}
