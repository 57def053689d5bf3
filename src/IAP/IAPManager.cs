using System;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace IAP
{
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        #region Variables

        public List<ConsumbaleIAP> ConsumbaleIAPList = new List<ConsumbaleIAP>();

        public static event Action InitializeComplete;

        public static IAPManager Instance { get; set; }
        
        public static Action<IAPSize> BuyConsumable;
        
        private void OnDestroy()
        {
            BuyConsumable -= IAPManager_BuyConsumable;
        }

        private void IAPManager_BuyConsumable(IAPSize iapSize)
        {
            BuyProductID(GetConsumableItemByIAPType(iapSize).AndroidId);
        }

        public ConsumbaleIAP GetConsumableItemByIAPType(IAPSize iapSize)
        {
            foreach (ConsumbaleIAP consumableIap in ConsumbaleIAPList)
            {
                if (iapSize == consumableIap.IAPSize)
                {
                    return consumableIap;
                }
            }

            return null;
        }

        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        #endregion

        #region Methods

        #region Enums

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(this);

                return;
            }

            Instance = this;
            DontDestroyOnLoad(this);
        }

        #endregion
        
        #region Start, Update

        private void Start()
        {
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
        }

        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        #endregion

        #region Initialize

        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            
            ConsumbaleIAPList.ForEach(iap =>
            {
                builder.AddProduct(iap.AndroidId, ProductType.Consumable);
            });

            // Kick off the remainder of the set-up with an asynchrounous call
            UnityPurchasing.Initialize(this, builder);
            BuyConsumable += IAPManager_BuyConsumable;
        }

        #endregion


        #region Buy

        private void BuyProductID(string productId)
        {
            {
                // If Purchasing has been initialized ...
                if (IsInitialized())
                {
                    // ... look up the Product reference with the general product identifier and the Purchasing system's products collection
                    Product product = m_StoreController.products.WithID(productId);

                    // If the look up found a product for this device's store and that product is ready to be sold ... 
                    if (product != null && product.availableToPurchase)
                    {
                        m_StoreController.InitiatePurchase(product);
                    }
                    // Otherwise ...
                    else
                    {

                    }
                }

                else
                {

                }
            }

            
        }

        #endregion

        #region Restore

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... stop restoring.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {

                // ... begin restoring purchases
                // Fetch the Apple store-specific subsystem.
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {

                });
            }
            // Otherwise ...
            else
            {

            }
        }

        #endregion


        #region Purcahse Events

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            InitializeComplete.Invoke();
        }
        
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded.
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            ConsumbaleIAPList.ForEach(iap =>
            {
                if (String.Equals(args.purchasedProduct.definition.id, iap.AndroidId, StringComparison.Ordinal))
                {
                    ConsumablesGM.GemsCount += (int)iap.GemCount;
                }
                else
                {
                }
            });


            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed.
        }

        #endregion

        #region GetProductMetadata
        public static ProductMetadata GetProductMetadata(string id)
        {
            var productMetadatas = m_StoreController.products.WithID(id).metadata;
            return productMetadatas;
        }
        #endregion
        #endregion
    }
}
