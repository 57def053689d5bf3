/*
 * Sells fixed dollar packs for gems. Start writes each pack's amounts to its labels, and
 * BuySoftCurrencyForHardCurrency takes a pack number from 1 to 4. When gems suffice it moves the
 * currency and plays a sound; when they do not, it raises the not-enough-gems event and pulses the
 * pack's button. Pack data lives in serializable CurrencyText entries filled in the inspector.
 */
using Assets.Scripts;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Store
{
    public class DefaultStore : MonoBehaviour
    {
        [SerializeField] private CurrencyText _pack1;
        [SerializeField] private CurrencyText _pack2;
        [SerializeField] private CurrencyText _pack3;
        [SerializeField] private CurrencyText _pack4;


        private void Start()
        {
            InitStore();
        }

        private void InitStore()
        {
            _pack1.SetValues();
            _pack2.SetValues();
            _pack3.SetValues();
            _pack4.SetValues();
        }

        /// <summary>
        /// Pack numbers outside 1 to 4 match no case and do nothing. The check compares the double
        /// price with the gem balance before both amounts are truncated to int, so a price of 9.5
        /// passes with 10 gems and then takes 9.
        /// </summary>
        public void BuySoftCurrencyForHardCurrency(int packNumber)
        {
            switch (packNumber)
            {
                case 1:
                    if (ConsumablesGM.GemsCount >= _pack1.HardCurrencyAmount)
                    {
                        ConsumablesGM.DollarsCount += (int)_pack1.SoftCurrencyAmount;
                        ConsumablesGM.GemsCount -= (int)_pack1.HardCurrencyAmount;
                        Audio.AudioPlayer.Instance.PlaySFXUpgrade();
                    }
                    else
                    {
                        Effects.VisualEffectsManager.NotEnoughHardCurrency.Invoke();
                        ButtonAnimationNotEnoughCurrency(_pack1.Button);
                    }
                    break;
                case 2:
                    if (ConsumablesGM.GemsCount >= _pack2.HardCurrencyAmount)
                    {
                        ConsumablesGM.DollarsCount += (int)_pack2.SoftCurrencyAmount;
                        ConsumablesGM.GemsCount -= (int)_pack2.HardCurrencyAmount;
                        Audio.AudioPlayer.Instance.PlaySFXUpgrade();
                    }
                    else
                    {
                        Effects.VisualEffectsManager.NotEnoughHardCurrency.Invoke();
                        ButtonAnimationNotEnoughCurrency(_pack2.Button);
                    }
                    break;
                case 3:
                    if (ConsumablesGM.GemsCount >= _pack3.HardCurrencyAmount)
                    {
                        ConsumablesGM.DollarsCount += (int)_pack3.SoftCurrencyAmount;
                        ConsumablesGM.GemsCount -= (int)_pack3.HardCurrencyAmount;
                        Audio.AudioPlayer.Instance.PlaySFXUpgrade();
                    }
                    else
                    {
                        Effects.VisualEffectsManager.NotEnoughHardCurrency.Invoke();
                        ButtonAnimationNotEnoughCurrency(_pack3.Button);
                    }
                    break;
                case 4:
                    if (ConsumablesGM.GemsCount >= _pack4.HardCurrencyAmount)
                    {
                        ConsumablesGM.DollarsCount += (int)_pack4.SoftCurrencyAmount;
                        ConsumablesGM.GemsCount -= (int)_pack4.HardCurrencyAmount;
                        Audio.AudioPlayer.Instance.PlaySFXUpgrade();
                    }
                    else
                    {
                        Effects.VisualEffectsManager.NotEnoughHardCurrency.Invoke();
                        ButtonAnimationNotEnoughCurrency(_pack4.Button);
                    }
                    break;
            }
        }

        private void ButtonAnimationNotEnoughCurrency(GameObject button)
        {
            // Shrinks the button to 0.8 scale over 0.1 seconds, then the completion callback
            // tweens it back to 1 over another 0.1 seconds.
            button.transform.DOScale(0.8f, 0.1f).OnComplete(() => { button.transform.DOScale(1f, 0.1f); });
        }
    }

    /// <summary>
    /// Holds one pack's button, labels and amounts. It is serializable so it can be filled in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class CurrencyText
    {
        public GameObject Button;
        public TMP_Text Soft;
        public TMP_Text Hard;
        public double HardCurrencyAmount;
        public double SoftCurrencyAmount;

        public void SetValues()
        {
            // Uses the current culture's default number format, so fractional amounts show their
            // decimals.
            Soft.text = SoftCurrencyAmount.ToString();
            Hard.text = HardCurrencyAmount.ToString();
        }
    }
}
