/*
 * A splash overlay reached through a static instance. Launch fades its Image in and then out in
 * one DOTween sequence. The Image is enabled when the fade in starts and disabled when the fade
 * out completes.
 */
namespace UI
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class SplashScreen : MonoBehaviour
    {
        public static SplashScreen Instance;

        [SerializeField] float duration;

        Image splashScreen;
        Sequence sequence;

        void Awake()
        {
            if (Instance != null)
            {
                // On a duplicate, only this component is destroyed and its GameObject stays, so
                // Instance keeps pointing at the first splash screen.
                Destroy(this);
                return;
            }
            Instance = this;
        }

        void Start()
        {
            // As last sibling it is drawn after, and so over, the other UI siblings.
            transform.SetAsLastSibling();
            splashScreen = GetComponent<Image>();
            // The duration is halved once here, so fade in plus fade out together take the
            // configured time. For example, 2 seconds gives 1 second each.
            duration /= 2f;
        }

        public void Launch()
        {
            // Start must have run before this, because it sets splashScreen and halves the
            // duration.
            sequence = DOTween.Sequence()
                .Append(FadeIn())
                .Append(FadeOut());
        }

        Tweener FadeIn()
        {
            return splashScreen.DOFade(1, duration)
                .OnStart(() => GetComponent<Image>().enabled = true);
        }

        Tweener FadeOut()
        {
            return splashScreen.DOFade(0, duration)
                .OnComplete(() => GetComponent<Image>().enabled = false);
        }
    }
}
