/*
 * Fills the gem shop labels. Gem counts come from the in-app purchase configuration at Start, and
 * prices come from store metadata once the purchase manager is initialized. If the manager is
 * already initialized at Start, prices fill at once. The InitializeComplete subscription covers
 * initialization that finishes later, and OnDestroy removes the handler so the static event stops
 * calling a destroyed store.
 */
using IAP;
using TMPro;
using UnityEngine;

namespace Store
{
    public class GemStore : MonoBehaviour
    {
        [SerializeField] private TMP_Text _adsPackGemText;
        [SerializeField] private float _adsPackGemAmount;
        [SerializeField] private TMP_Text _smallPackGemText;
        [SerializeField] private TMP_Text _middlePackGemText;
        [SerializeField] private TMP_Text _bigPackGemText;
        
        [SerializeField] private TMP_Text _smallPackPriceText;
        [SerializeField] private TMP_Text _middlePackPriceText;
        [SerializeField] private TMP_Text _bigPackPriceText;

        private IAPManager _iapManager;
        

        private void Start()
        {
            _iapManager = IAPManager.Instance;
            InitStore();
            if (_iapManager.IsInitialized())
                FillDataFromMetadata();
            
            // The subscription stays after an immediate fill, so a later InitializeComplete
            // rewrites the same price labels.
            IAPManager.InitializeComplete += IAPManager_InitializeComplete;
        }

        private void IAPManager_InitializeComplete()
        {
            FillDataFromMetadata();
        }

        private void OnDestroy()
        {
            IAPManager.InitializeComplete -= IAPManager_InitializeComplete;
        }

        private void InitStore()
        {
            double smallPackGemCount = _iapManager.GetConsumableItemByIAPType(IAPSize.SmallGemPack).GemCount;
            double middlePackGemCount = _iapManager.GetConsumableItemByIAPType(IAPSize.MiddleGemPack).GemCount;
            double bigPackGemCount = _iapManager.GetConsumableItemByIAPType(IAPSize.BigGemPack).GemCount;
            
            
            // The ads pack count is an inspector value, not a product from the purchase
            // configuration.
            _adsPackGemText.text = _adsPackGemAmount.ToString();
            _smallPackGemText.text = smallPackGemCount.ToString();
            _middlePackGemText.text = middlePackGemCount.ToString();
            _bigPackGemText.text = bigPackGemCount.ToString();
        }

        private void FillDataFromMetadata()
        {
            // Each pack's metadata is looked up by its AndroidId.
            var smallPackMetadata = IAPManager.GetProductMetadata(_iapManager.GetConsumableItemByIAPType(IAPSize.SmallGemPack).AndroidId);
            var middlePackMetadata = IAPManager.GetProductMetadata(_iapManager.GetConsumableItemByIAPType(IAPSize.MiddleGemPack).AndroidId);
            var bigPackMetadata = IAPManager.GetProductMetadata(_iapManager.GetConsumableItemByIAPType(IAPSize.BigGemPack).AndroidId);
            
            // The price is cast to float, formatted to two decimals and followed directly by the
            // currency code: 1.99 with "USD" shows "1.99USD".
            _smallPackPriceText.text = ((float)smallPackMetadata.localizedPrice).ToString("f2") + smallPackMetadata.isoCurrencyCode;
            _middlePackPriceText.text = ((float)middlePackMetadata.localizedPrice).ToString("f2") + middlePackMetadata.isoCurrencyCode;
            _bigPackPriceText.text = ((float)bigPackMetadata.localizedPrice).ToString("f2") + bigPackMetadata.isoCurrencyCode;
        }
    }
}
