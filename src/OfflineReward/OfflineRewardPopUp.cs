/*
 * Shows offline earnings and pays them out on a button press. While it exists, Init is subscribed
 * to the static OfflineReward delegate. Each call adds to the pending reward, refreshes the text
 * and fades the canvas group in. The button then adds the total, truncated to int, to
 * ConsumablesGM.DollarsCount and fades the popup out.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using TMPro;

namespace OfflineReward
{
    public class OfflineRewardPopUp : MonoBehaviour
    {
        public static Action<double> OfflineReward;

        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _softCurrencyText;
        [SerializeField] private CanvasGroup _root;

        private double _reward;

        [Header("Show/Hide settings")]
        [SerializeField] private float _duration = .25f;

        private void Awake()
        {
            OfflineReward += Init;
        }

        private void Start()
        {
            _button.onClick.AddListener(() =>
            {
                ConsumablesGM.DollarsCount += (int)_reward;
                Hide();
            });
        }

        private void OnDestroy()
        {
            OfflineReward -= Init;
        }

        public void Init(double reward)
        {
            // Rewards add up until claimed, e.g. 100 then 50 shows 150.
            _reward += reward;
            _softCurrencyText.text = ConsumablesGM.ReturnSoftCurrencyString((int)_reward);
            Show();
        }

        public void Show()
        {
            // Interaction turns on only after the fade-in ends, so clicks during the fade are
            // ignored.
            _root.DOFade(1, _duration).OnComplete(() => {
                _root.interactable = true;
                _root.blocksRaycasts = true;
            });
        }

        public void Hide()
        {
            // Interaction turns off as the fade-out starts, so the button cannot pay twice while
            // fading.
            _root.DOFade(0, _duration).OnStart(() => {
                _root.interactable = false;
                _root.blocksRaycasts = false;
            });
        }

        private void OnValidate()
        {
            // In the editor this refills _button from the children, inactive ones included,
            // overwriting the inspector value.
            _button = GetComponentInChildren<Button>(true);
        }
    }
}
