/*
 * Holds the dollar and gem balances in static properties that clamp negatives to zero, persist
 * each change through DataGM.CurrencyData and refresh the on-screen text through the single
 * instance set in Awake. Happiness is stored per restaurant under a key built from the
 * restaurant's id. Awake loads the saved balances, so the properties depend on that instance
 * existing before any other write.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts
{
    public class ConsumablesGM : MonoBehaviour
    {

        private static ConsumablesGM _instance;

        [SerializeField] private TextMeshProUGUI _dollarsCountText;
        [SerializeField] private TextMeshProUGUI _gemsCountText;
        [SerializeField] private TextMeshProUGUI _happinessCountText;

        private static       int            _dollarsCount;

        internal static int DollarsCount
        {
            get => _dollarsCount;
            set
            {
                    // Negative results are stored as 0; for example, 5 dollars minus 10 saves 0.
                    if (value < 0)
                    {
                        value = 0;
                    }

                _dollarsCount = value;
                DataGM.CurrencyData.SetValue(DollarsCountString, _dollarsCount);
                // Throws a NullReferenceException if no instance has run Awake, since the text
                // field is read through _instance.
                _instance._dollarsCountText.text = _dollarsCount.ToString();
            }
        }

        private static       int            _gemsCount;

        internal static int GemsCount
        {
            get => _gemsCount;
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                
                _gemsCount = value;
                DataGM.CurrencyData.SetValue(GemsCountString, _gemsCount);
                _instance._gemsCountText.text = _gemsCount.ToString();
            }
        }

        internal static string ReturnSoftCurrencyString(int value)
        {
            return value.ToString();
        }

        internal static void UpdateHappinessVisuals()
        {
            int value = GetHappinessCount(GlobalGameManager.Instance.CurrentSubSceneIndex);
            _instance._happinessCountText.text = value.ToString();
        }
        
        internal static int GetHappinessCount(int restaurantID)
        {
            // The key is the prefix plus the id; for example, id 1 reads "happinessCount1".
            return DataGM.CurrencyData.GetValue(HappinessCountString + restaurantID);
        }
        
        internal static void SetHappinessCount(int restaurantID, int value)
        {
            // Adds value to the stored count rather than replacing it: a stored 3 with value 2
            // saves 5. There is no clamp here.
            int happinessCount = GetHappinessCount(restaurantID) + value;
            DataGM.CurrencyData.SetValue(HappinessCountString + restaurantID, happinessCount);
            // Refreshes the text for the current sub-scene, which may differ from restaurantID.
            UpdateHappinessVisuals();
        }
        
        private const string DollarsCountString = "dollarsCount";
        private const string GemsCountString = "gemsCount";
        private const string HappinessCountString = "happinessCount";

        public void PurchaseGems(int count)
        {
            GemsCount += count;
        }
        
        private static void LoadSavedData()
        {
            // Goes through the setters, so loading also writes the values back and fills the text
            // fields.
            DollarsCount = DataGM.CurrencyData.GetValue(DollarsCountString);
            GemsCount    = DataGM.CurrencyData.GetValue(GemsCountString);
        }

        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            
            _instance    = this;
            LoadSavedData();
        }
    }
}
