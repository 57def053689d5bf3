/*
 * Routes the static NotEnoughSoftCurrency and NotEnoughHardCurrency actions to the matching pulse
 * animation, so callers can raise them without holding a reference to this object.
 */
using System;
using UnityEngine;
namespace Effects
{
    public class VisualEffectsManager : MonoBehaviour
    {
        public static Action NotEnoughSoftCurrency;
        public static Action NotEnoughHardCurrency;
        [SerializeField]
        private NotEnoughCurrencyAnimation _notEnoughSoftCurrency;
        [SerializeField]
        private NotEnoughCurrencyAnimation _notEnoughHardCurrency;

        private void Start()
        {
            NotEnoughHardCurrency += VisualEffectsManager_NotEnoughHardCurrency;
            NotEnoughSoftCurrency += VisualEffectsManager_NotEnoughSoftCurrency;
        }

        private void VisualEffectsManager_NotEnoughSoftCurrency()
        {
            _notEnoughSoftCurrency.Launch();
        }

        private void VisualEffectsManager_NotEnoughHardCurrency()
        {
            _notEnoughHardCurrency.Launch();
        }

        /// <summary>
        /// Unsubscribing stops the static actions from calling into this instance after it has been
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            NotEnoughHardCurrency -= VisualEffectsManager_NotEnoughHardCurrency;
            NotEnoughSoftCurrency -= VisualEffectsManager_NotEnoughSoftCurrency;
        }
    }

}
