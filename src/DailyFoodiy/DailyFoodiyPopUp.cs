/*
 * A popup that any code can open through the static SetInfo action. The live instance subscribes
 * in Start and unsubscribes in OnDestroy. On each call it writes the restaurant name and star
 * count, then fades its CanvasGroup in with DOTween.
 */
using System;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Assets;


namespace DailyFoodiy
{
    public class DailyFoodiyPopUp:MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _root;

        [SerializeField]
        private TMP_Text _restName;

        [SerializeField]
        private StarManager _stars;

        [SerializeField]
        private float duration = 0.25f;

        private void Start()
        {
            SetInfo += DailyFoodiyPopUp_SetInfo;
        }

        private void OnDestroy()
        {
            SetInfo -= DailyFoodiyPopUp_SetInfo;
        }

        private void DailyFoodiyPopUp_SetInfo(string restName, float stars)
        {
            _restName.text = restName;
            _stars.ActiveStars = stars;
            Show();
        }

        public static Action<string, float> SetInfo;

        public void Show()
        {
            // Input is enabled only once the fade-in completes, and Hide disables it only after
            // the fade-out, so the panel stays clickable while it fades away.
            _root.DOFade(1f, duration).OnComplete(() => { _root.interactable = true; _root.blocksRaycasts = true; });
        }
        public void Hide()
        {
            _root.DOFade(0f, duration).OnComplete(() => { _root.interactable = false; _root.blocksRaycasts = false; });

        }
    }
}
