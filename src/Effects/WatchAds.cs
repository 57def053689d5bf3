/*
 * Loops a scale pulse on this transform while active. Play starts the loop once and ignores
 * further calls until Stop halts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
namespace Effects
{
    public class WatchAds : MonoBehaviour
    {
        [SerializeField]
        private float duration = 0.4f;
        [SerializeField]
        private float targetValue = 1.1f;
        [SerializeField]
        private float defaultValue = 1.0f;

        private Coroutine _coroutine;
        public bool IsActive = false;

        public void Play()
        {
            if (IsActive == true)
            {
                return;
            }
            IsActive = true;
            _coroutine = StartCoroutine(PlayCor());
        }
        public void Stop()
        {
            if (IsActive == false)
            {
                return;
            }
            IsActive = false;
            StopCoroutine(_coroutine);
        }

        private IEnumerator PlayCor()
        {
            while (true)
            {
                // The return tween starts when the grow tween completes, and the wait equals both
                // halves together, so pulses do not overlap. Stop does not kill tweens, so a pulse
                // already started still finishes and returns to defaultValue.
                transform.DOScale(targetValue, duration / 2f).OnComplete(() => transform.DOScale(defaultValue, duration / 2f));
                yield return new WaitForSeconds(duration);
            }
        }
    }

}
