/*
 * Pulses this transform's scale a set number of times to flag missing currency, running as a
 * coroutine that ignores new launches while one is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Effects
{
    public class NotEnoughCurrencyAnimation : MonoBehaviour
    {
        [SerializeField]
        private float _duration;

        [SerializeField]
        private float _targetScale;

        [SerializeField]
        private float _defaultScale;

        [SerializeField]
        private int _blinkAmount;

        public bool ActiveNow { set; get; }

        private void Awake()
        {
            ActiveNow = false;
        }

        public void Launch()
        {
            StartCoroutine(Animation());
        }

        private IEnumerator Animation()
        {
            // The flag is checked inside the coroutine, so a repeated Launch still starts a
            // coroutine, which then exits at once.
            if (ActiveNow)
                yield break;
            ActiveNow = true;

            int blinkAmount = _blinkAmount;
            while (blinkAmount > 0)
            {
                this.transform.DOScale(_targetScale, _duration / 2f);

                // Each half of a blink waits for its tween's length using scaled frame time, so
                // one blink lasts _duration: 3 blinks of 0.4 take about 1.2 s. With _blinkAmount
                // at 0 or below, no pulse runs and the flag clears at once.
                float timer = _duration / 2f;
                while (timer > 0f)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }

                this.transform.DOScale(_defaultScale, _duration / 2f);

                blinkAmount--;

                timer = _duration / 2f;
                while (timer > 0f)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }
            }
            ActiveNow = false;

        }
    }

}
