/*
 * Wires a UI button to an in-app purchase request. On Start the configured purchase type selects a
 * handler, and for consumables each click invokes the static IAPManager.BuyConsumable action with
 * the chosen size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IAP
{
    public class IAPController : MonoBehaviour
    {
        /// <summary>
        /// Filled by OnValidate from the Button on this GameObject, so it stays serialized while
        /// hidden in the inspector.
        /// </summary>
        [HideInInspector][SerializeField] private Button _button;
        [SerializeField] private IAPType _iapType;

        [Header("If you choose consumbale type")]
        [SerializeField] private IAPSize _iapSize;
        
        private void Start()
        {
            switch (_iapType)
            {
                case IAPType.Consumbale:
                    BuyConsumable(_iapSize);
                    break;
                case IAPType.NonConsumable:
                    BuyNonConsumable();
                    break;
                case IAPType.Subscription:
                    BuySubscription();
                    break;
            }
        }

        public void BuyConsumable(IAPSize iapSize)
        {
            // The lambda captures iapSize, so clicks request the size passed in.
            _button.onClick.AddListener(() =>
            {
                IAPManager.BuyConsumable(iapSize);
            });
        }

        public void BuyNonConsumable()
        {
            
        }

        public void BuySubscription()
        {
            
        }

        private void OnValidate()
        {
            _button = GetComponent<Button>();
        }
    }
}
