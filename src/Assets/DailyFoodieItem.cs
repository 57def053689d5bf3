/*
 * Polls one restaurant every half second to drive its card. The lock overlay follows the purchase
 * flag. For a purchased restaurant, the happiness count from ConsumablesGM becomes a star level in
 * half-star steps, which is shown through StarManager next to a points-left label. When the number
 * of half-steps taken rises between two purchased ticks, the static DailyFoodiyPopUp.SetInfo
 * action is raised with the restaurant name and the new level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Assets.Scripts;
using DailyFoodiy;

namespace Assets
{
    public class DailyFoodieItem : MonoBehaviour
    {
        [SerializeField]
        private RestaurantGM _targetRestaurantGM;

        [SerializeField]
        private float _maxLevel;

        [SerializeField]
        private float _happinessOnLevel;

        [Range(1,10)]
        [SerializeField]
        private float _happinessOnLevelMultiplier;

        [SerializeField]
        private TextMeshProUGUI _name;

        [SerializeField]
        private TextMeshProUGUI _happinessLeftForNextLevel;

        [SerializeField]
        private StarManager _starManager;

        [SerializeField]
        private GameObject _lockForeground;


        /// <summary>
        /// Half-steps climbed on the current tick; it is reset to 0 at the end of every purchased
        /// tick.
        /// </summary>
        private int countOfIncreaseStar;
        /// <summary>
        /// Half-step count from the previous purchased tick, kept so a rise can be detected.
        /// </summary>
        private int uniqueCounter;
        private bool firstIteration = true;
        private void Start()
        {
            StartCoroutine(UpdateCoroutine());
        }

        private IEnumerator UpdateCoroutine()
        {
            while (true)
            {
                _lockForeground.SetActive(!_targetRestaurantGM._restaurantPurchased);
                _name.text = _targetRestaurantGM.RestaurantID.ToString();
                if (_targetRestaurantGM._restaurantPurchased)
                {
                    int happinessCount = ConsumablesGM.GetHappinessCount(_targetRestaurantGM.RestaurantID);
                    float actualLevel = 1f;
                    // Each half-step needs more happiness. With _happinessOnLevel 10, multiplier 2
                    // and 45 happiness, the thresholds 20, 30 and 40 are passed (level 2.5, three
                    // steps), and 50 stops the loop.
                    while (happinessCount > _happinessOnLevel * (_happinessOnLevelMultiplier * actualLevel) && actualLevel < _maxLevel)
                    {
                        countOfIncreaseStar++;
                        actualLevel += 0.5f;
                    }
                    // The last step can overshoot a _maxLevel that is not on a half-step (max 2.2
                    // reaches 2.5), so the level is clamped here.
                    if (actualLevel >= _maxLevel)
                    {
                        actualLevel = _maxLevel;
                        _happinessLeftForNextLevel.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Continuing the example above, 50 - 45 leaves 5 points.
                        double left = (_happinessOnLevel * (_happinessOnLevelMultiplier * actualLevel)) - happinessCount;
                        _happinessLeftForNextLevel.text = string.Format("{0} points left", left);
                    }

                    

                    // The first purchased tick only records a baseline, so a level that already
                    // exists does not raise the popup on load.
                    if (countOfIncreaseStar > uniqueCounter && !firstIteration)
                    {
                        uniqueCounter = countOfIncreaseStar;
                        DailyFoodiyPopUp.SetInfo(_targetRestaurantGM.RestaurantName, actualLevel);
                    }
                    else
                    {
                        firstIteration = false;
                        uniqueCounter = countOfIncreaseStar;
                    }

                    countOfIncreaseStar = 0;
                    _starManager.ActiveStars = actualLevel;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

}
