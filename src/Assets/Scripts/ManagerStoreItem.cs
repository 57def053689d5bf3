/*
 * Holds the UI references of one manager store row. While bound to this row, ManagerBehaviour
 * writes its labels, buttons, progress bar, stars and avatar layers through these fields.
 */
using System;
using Effects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class ManagerStoreItem : MonoBehaviour
    {
        [SerializeField] internal Image _progressBarImage;
        [SerializeField] internal Image _assignedLocationImage;

        [SerializeField] internal StarManager _starsManager;
        [SerializeField] internal TextMeshProUGUI _managerNameMeshProUgui;
        [SerializeField] internal TextMeshProUGUI _managerUpgradeCostMeshProUgui;
        [SerializeField] internal TextMeshProUGUI _managerAssignCostMeshProUgui;
        [SerializeField] internal TextMeshProUGUI _assignTimeLeftMeshProUgui;

        [SerializeField] internal TextMeshProUGUI _unlockPriceText;
        [SerializeField] internal GameObject _lockGameObject;

        [SerializeField] internal Button _assignButton;
        [SerializeField] internal Button _unassignButton;
        [SerializeField] internal Button _upgradeButton;
        [SerializeField] internal Button _unlockButton;

        [SerializeField] internal WatchAds _watchAdsEffect;
        [SerializeField] internal Sprite _defaultBtnSprite;
        [SerializeField] internal Sprite _watchAdsBtnSprite;

        [SerializeField]
        internal Avatar Avatar_ = new Avatar();



        /// <summary>
        /// Image layers of the manager portrait. InitPortraitImage sets the base sprite and shows
        /// or hides each feature layer.
        /// </summary>
        [Serializable]
        public class Avatar
        {
            public Image MainImage;

            public Image EyeOpen;
            public Image EyeClose;
            public Image MouthOpen;
            public Image MouthClose;
            public Image Brows;
            public Image Moustache;
            public Image Glass;
        }
    }
}
