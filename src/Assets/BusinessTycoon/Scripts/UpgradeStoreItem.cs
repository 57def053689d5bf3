using Effects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.BusinessTycoon.Scripts
{
    /// <summary>
    /// One row of the upgrade store; the ItemManager it is handed to fills it in.
    /// </summary>
    public class UpgradeStoreItem : MonoBehaviour
    {
        [SerializeField] internal TextMeshProUGUI _itemName;
        [SerializeField] internal Image _itemImage;
        [SerializeField] internal TextMeshProUGUI _itemCostText;
        [SerializeField] internal TextMeshProUGUI _moneyPerSecondText;
        [SerializeField] internal StarManager _starsManager;
        [SerializeField] internal Button _upgradePurchaseButton;
        [SerializeField] internal WatchAds _watchAdsEffect;

        [SerializeField] internal GameObject _lockGameObject;
        [SerializeField] internal GameObject _unlockButtonGameObject;
        [SerializeField] internal Image _unlockChefImage;
        [SerializeField] internal TextMeshProUGUI _unlockChefName;
        [SerializeField] internal StarManager _unlockStarManager;
        [SerializeField] internal TextMeshProUGUI _unlockFoodName;
    }
}
