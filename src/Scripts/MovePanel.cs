using System;
using Assets.Scripts;
using DG.Tweening;
using UnityEngine;

namespace Scripts
{
    /// <summary>
    /// Slides a store panel between its hidden and shown positions. While it moves,
    /// GlobalGameManager.MenuPanelAnimationActive stays true; fast moves it at once.
    /// </summary>
    public class MovePanel : MonoBehaviour
    {
        [SerializeField] private Vector2 _shownPosition;
        [SerializeField] private Vector2 _hiddenPosition;
        [SerializeField] private float _duration = 0.3f;

        /// <summary>The action runs before the panel slides in.</summary>
        public void Open(Action onOpen, bool fast)
        {
            onOpen();
            Move(_shownPosition, fast, null);
        }

        /// <summary>The action runs once the panel has slid out.</summary>
        public void Close(Action onClosed, bool fast)
        {
            Move(_hiddenPosition, fast, onClosed);
        }

        private void Move(Vector2 target, bool fast, Action onEnd)
        {
            var rectTransform = GetComponent<RectTransform>();

            if (fast)
            {
                rectTransform.anchoredPosition = target;
                onEnd?.Invoke();
                return;
            }

            GlobalGameManager.Instance.MenuPanelAnimationActive = true;
            rectTransform.DOAnchorPos(target, _duration).OnComplete(() =>
            {
                GlobalGameManager.Instance.MenuPanelAnimationActive = false;
                onEnd?.Invoke();
            });
        }
    }
}
