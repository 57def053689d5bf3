using DG.Tweening;
using UnityEngine;

namespace Scripts
{
    /// <summary>
    /// The notice at an end of the restaurant row: Launch shows it and lets it fade out.
    /// </summary>
    public class NextScreenUnavailable : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _notice;
        [SerializeField] private float _duration = 1f;

        public void Launch()
        {
            _notice.alpha = 1f;
            _notice.DOFade(0f, _duration);
        }
    }
}
