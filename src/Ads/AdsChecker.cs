/*
 * Enables the attached button only while a rewarded video is loaded, checking every frame;
 * OnValidate caches the button reference in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ads
{
    public class AdsChecker : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private Button _button;

        private void Update()
        {
            if (AdMobManager.Instance.IsRewardVideoAvailable)
            {
                _button.interactable = true;
            }
            else
            {
                _button.interactable = false;
            }
        }

        private void OnValidate()
        {
            _button = GetComponent<Button>();
        }
    }
}
