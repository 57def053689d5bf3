/*
 * Acts as the scene-wide singleton that coordinates a row of restaurant sub-scenes, their store
 * panels, an animated manager portrait and a few looping UI animations. CurrentSubSceneIndex picks
 * the active restaurant and indexes parallel arrays of restaurants, canvases and upgrade stores;
 * MovePrevious and MoveNextSubScene change it, then refresh buttons, canvases, manager icon, name,
 * happiness visuals and music in a fixed order. Store panels open and close through MovePanel
 * animations whose callbacks switch canvases and build or clear store content, while
 * MenuPanelActive and MenuPanelAnimationActive gate the menu buttons. Long-running coroutines,
 * started in Awake, Start and on each portrait change, poll shared state such as
 * IsSomeThiefStolenMoneyNow and whether _managerIconBG is active.
 */
using Scripts;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.BusinessTycoon.Scripts;
using TMPro;
using DG.Tweening;
using System;
using Tools;
using UI;
using UnityEngine.UI;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Audio;

namespace Assets.Scripts
{
    public class GlobalGameManager : MonoBehaviour
    {
        /// <summary>
        /// Tuning for the alarm pulse that plays on the gold text while IsSomeThiefStolenMoneyNow
        /// is true; see LaunchAnimationOfDecreasMoney.
        /// </summary>
        [Header("Gold Decrease Animation Settings")]
        public GoldDecreaseAnimationSettings GoldDecreaseAnimationSettings_ = new GoldDecreaseAnimationSettings();

        [System.Serializable]
        public class GoldDecreaseAnimationSettings
        {
            /// <summary>
            /// Length in seconds of each of the two halves of the pulse, so one full pulse takes
            /// twice this value.
            /// </summary>
            public float Duration;
            public TextMeshProUGUI Text;
            /// <summary>
            /// Color the text switches to for the whole pulse; the pre-pulse color is restored when
            /// the sequence completes.
            /// </summary>
            public Color AlarmColor;
            public Vector2 StartScale = new Vector2(1, 1);
            public Vector2 EndScale = new Vector2(1.1f, 1.1f);

            /// <summary>
            /// Alpha reached by the second fade; with the default of 0 the text fades fully out
            /// before its color is restored.
            /// </summary>
            public float Invisible;
            /// <summary>
            /// Alpha reached by the first fade, 1 by default.
            /// </summary>
            public float NotInvisible = 1;

            /// <summary>
            /// Filled at runtime with the text color captured just before each pulse, so it is not
            /// meant to be set in the inspector.
            /// </summary>
            [HideInInspector]
            public Color ColorOfText;
        }

        [Header("Happiness Animation Settings")]
        public HappinessAnimationSettings HappinessAnimationSettings_ = new HappinessAnimationSettings();

        [System.Serializable]
        public class HappinessAnimationSettings
        {
            public Ease AnimationCurve;
            public float AnimationSpeed = 30f;

            public float DurationKoef = 2f;
            public float DurationOfScale = 0.5f;

            public Vector2 StartScaleOfText = new Vector2(1, 1);
            public Vector2 EndScaleOfText = new Vector2(1.1f, 1.1f);
        }

        /// <summary>
        /// Shared portrait images and timing ranges used by the eye, mouth, brows and moustache
        /// coroutines; every manager is drawn onto the same Avatar_ images.
        /// </summary>
        [Header("Manager Animation Settings")]
        public ManagerAnimationSettings ManagerAnimationSettings_ = new ManagerAnimationSettings();

        [System.Serializable]
        public class ManagerAnimationSettings
        {
            public ManagerStoreItem.Avatar Avatar_ = new ManagerStoreItem.Avatar();
            public EyeAnimationSettings EyeAnimationSettings_ = new EyeAnimationSettings();
            public MouthAnimationSettings MouthAnimationSettings_ = new MouthAnimationSettings();
            public BrowsAnimationSettings BrowsAnimationSettings_ = new BrowsAnimationSettings();
            public MoustacheAnimationSettings MoustacheAnimationSettings_ = new MoustacheAnimationSettings();
        }

        [System.Serializable]
        public class EyeAnimationSettings
        {
            /// <summary>
            /// Range in seconds, sampled with Random.Range each cycle, for how long the eyes stay
            /// open between blinks.
            /// </summary>
            public float MinBlinkingPeriod;
            public float MaxBlinkingPeriod;
            /// <summary>
            /// Range in seconds, sampled each cycle, for how long the closed-eye image stays shown.
            /// </summary>
            public float MinDurationCloseEye;
            public float MaxDurationCloseEye;
        }

        [System.Serializable]
        public class MouthAnimationSettings
        {
            /// <summary>
            /// Range in seconds for the pause between talking bursts.
            /// </summary>
            public float MinSilenceDuration;
            public float MaxSilenceDuration;
            /// <summary>
            /// Range in seconds for the total length of one talking burst, consumed by ChangeIcon.
            /// </summary>
            public float MinTalkDuration;
            public float MaxTalkDuration;
            /// <summary>
            /// Range in seconds for each single open or closed mouth frame inside a talking burst.
            /// </summary>
            public float MinPeriodChangeIcon; 
            public float MaxPeriodChangeIcon;
        }

        [System.Serializable]
        public class BrowsAnimationSettings
        {
            public float MinAnimationDuration;
            public float MaxAnimationDuration;
            /// <summary>
            /// Strenght, Vibration and Randomness are passed straight to DOShakePosition as
            /// strength, vibrato and randomness; the Range attributes only limit inspector input.
            /// </summary>
            [Range(0, 1)]
            public float Strenght;
            [Range(0, 10)]
            public int Vibration;
            [Range(0, 90)]
            public float Randomness;
            public Ease Curve;
        }

        [System.Serializable]
        public class MoustacheAnimationSettings
        {
            public float MinAnimationDuration;
            public float MaxAnimationDuration;
            [Range(0, 1)]
            public float Strenght;
            [Range(0, 10)]
            public int Vibration;
            [Range(0, 90)]
            public float Randomness;
            public Ease Curve;
        }

        /// <summary>
        /// Chooses which portrait coroutine LaunchAnimationForManager starts.
        /// </summary>
        public enum AnimatinonType
        {
            Eye,
            Mouth,
            Brows,
            Moustache
        }

        [Header("Food Icon")]
        public List<FoodNameAndSprite> FoodNameAndSpriteList = new List<FoodNameAndSprite>();

        [Serializable]
        public class FoodNameAndSprite
        {
            public string Name;
            public Sprite Icon;
        }

        [Header("Dialogs")]
        [SerializeField]
        internal int CountOfHumanShowDialog = 6;

        public HumanPhrases HumanPhrases_ = new HumanPhrases();

        [System.Serializable]
        public class HumanPhrases
        {
            public List<string> StartTimeDialogs = new List<string>();
            public List<string> MiddleTimeDialogs = new List<string>();
            public List<string> EndTimeDialogs = new List<string>();
        }

        [Header("SubSceneControl")]
        [SerializeField]
        internal GameObject ContentParent;

        [SerializeField]
        internal List<Button> PanelMenuButtonList = new List<Button>();

        [SerializeField]
        private TextMeshProUGUI _restaurantNameText;

        [SerializeField]
        private Image _bgRestaurantName;

        [SerializeField]
        internal RectTransform HappinessImage;

        [SerializeField]
        internal RectTransform SoftCurrencyImage, HardCurrencyImage;

        [SerializeField]
        internal GameObject HappinessGameObject, HardCurrencyGameObject, SoftCurrencyGameObject;

        [SerializeField]
        internal GameObject HappinessScoreText, SoftCurrencyScoreText, HardCurrencyScoreText;

        [SerializeField]
        internal RectTransform MoneyImage;

        [SerializeField]
        private GameObject _managerIconBG;

        /// <summary>
        /// Inclusive lower and upper bounds for CurrentSubSceneIndex, read as Min and Max by the
        /// navigation and unlock methods.
        /// </summary>
        [SerializeField]
        private Vector2Int _subSceneBorders;

        /// <summary>
        /// Indexed in parallel with _restaurantGM and _localStoresManagers, so each index inside
        /// _subSceneBorders needs an entry in all three.
        /// </summary>
        [SerializeField]
        private Canvas[] _restaurantsCanvases;

        [SerializeField]
        private Button _leftButton;

        [SerializeField]
        private Button _rightButton;

        /// <summary>
        /// Index of the restaurant on screen; it is also cast to BuildingsEnum and
        /// AudioPlayer.RestaurantSoundType, so those enums must follow the same order.
        /// </summary>
        internal int CurrentSubSceneIndex;

        /// <summary>
        /// True while any menu panel is open; a second panel opened while this is set opens without
        /// animation.
        /// </summary>
        internal bool MenuPanelActive = false;
        /// <summary>
        /// While true, BlockMenuPanelButton keeps the menu buttons non-interactable.
        /// </summary>
        internal bool MenuPanelAnimationActive = false;
        /// <summary>
        /// Polled every frame by AnimationOfDecreasMoneyCor to start or repeat the gold alarm
        /// pulse.
        /// </summary>
        internal bool IsSomeThiefStolenMoneyNow;

        [Header("Limits Image")]
        [SerializeField]
        private NextScreenUnavailable leftImage;

        [SerializeField]
        private NextScreenUnavailable rightImage;

        [Header("StoresControl")]
        [SerializeField]
        private UpgradeStoreContentManager _storeContentManager;

        [SerializeField]
        private RestaurantGM[] _restaurantGM;

        /// <summary>
        /// One upgrade store entry per restaurant, selected by CurrentSubSceneIndex when the store
        /// is built or cleared.
        /// </summary>
        [SerializeField]
        private List<UpgradeStore> _localStoresManagers;

        [Serializable]
        internal class UpgradeStore
        {
            [SerializeField]
            private string _name;
            [SerializeField]
            internal List<ItemManager> ItemManagersList;
        }

        [SerializeField]
        private Canvas _upgradeStoreCanvas;

        [SerializeField]
        private Button _localStoreEnableButton;
        [SerializeField]
        private Button _localStoreDisableButton;

        [SerializeField]
        private GameObject _upgradeStoreDisableState;
        [SerializeField]
        private GameObject _managerStoreDisableState;

        [Header("Managers Control")]
        [SerializeField]
        private ManagerStoreContentManager _managerStoreContentManager;

        /// <summary>
        /// Full manager list; the manager store is built from all of it, and ManagerIconUpdate
        /// searches it for the manager attached to the current restaurant.
        /// </summary>
        [SerializeField]
        private List<ManagerStore> _managerStore;

        [Serializable]
        internal class ManagerStore
        {
            [SerializeField]
            internal string Name;
            [SerializeField]
            internal ManagerBehaviour ManagerBehavioursList;
        }

        [SerializeField]
        private Canvas _managersCanvas;

        [SerializeField]
        private Button _managerStoreEnableButton;
        [SerializeField]
        private Button _managerStoreDisableButton;

        [Header("Boosts Store Control")]
        [SerializeField]
        private Canvas _boostsCanvas;

        [SerializeField]
        private Button _boostsStoreEnableButton;
        [SerializeField]
        private Button _boostsStoreDisableButton;

        [Header("Gems Store Control")]
        [SerializeField]
        private Canvas _gemsCanvas;

        [SerializeField]
        private Button _gemsStoreEnableButton;
        [SerializeField]
        private Button _gemsStoreDisableButton;

        [Header("Daily Foodie Control")]
        [SerializeField]
        private Canvas _dailyfoodieCanvas;

        [SerializeField]
        private Button _dailyfoodieEnableButton;

        [SerializeField]
        private Button _dailyfoodieDisableButton;

        [Header("LogOutDateTime")]
        [SerializeField]
        private DateTime _lastLogoutDateTime;

        /// <summary>
        /// Set in Awake; later duplicates destroy their own GameObject instead of replacing it.
        /// </summary>
        internal static GlobalGameManager Instance;

        /// <summary>
        /// Restaurant at CurrentSubSceneIndex, read on each access rather than cached, so it
        /// follows navigation.
        /// </summary>
        public RestaurantGM CurrentRestaurant
        {
            get { return _restaurantGM[CurrentSubSceneIndex]; }
        }
  
        /// <summary>
        /// Forces a full garbage collection once per second for as long as this component lives;
        /// only the instance that becomes Instance starts it.
        /// </summary>
        private IEnumerator CleanupCoroutine()
        {
            while (true)
            {
                GC.Collect();
                yield return new WaitForSeconds(1);
            }
        }

        public void Awake()
        {
            // Instance is compared with Unity's overloaded null check, so a reference to a
            // destroyed manager counts as null and a newly loaded one takes its place.
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                StartCoroutine(CleanupCoroutine());
            }
        }

        /// <summary>
        /// Hides a navigation arrow when the starting index already sits on a border, then brings
        /// visuals, music and store overlays in line with that restaurant and starts the gold alarm
        /// watcher.
        /// </summary>
        private void Start()
        {
            if (CurrentSubSceneIndex <= _subSceneBorders.Min)
            {
                _leftButton.gameObject.SetActive(false);
            }

            if (CurrentSubSceneIndex >= _subSceneBorders.Max)
            {
                _rightButton.gameObject.SetActive(false);
            }

            ConsumablesGM.UpdateHappinessVisuals();
            PlayMusicForRestaurant();

            StartCoroutine(AnimationOfDecreasMoneyCor());

            CheckButtonsState();
        }

        /// <summary>
        /// Plays the restaurant track whose sound type equals the current index cast to
        /// RestaurantSoundType; for an unpurchased restaurant both restaurant and menu audio are
        /// paused instead.
        /// </summary>
        public void PlayMusicForRestaurant()
        {
            if (_restaurantGM[CurrentSubSceneIndex]._restaurantPurchased)
            {
                AudioPlayer.Instance.SoundForRestaurant((AudioPlayer.RestaurantSoundType)CurrentSubSceneIndex);
            }
            else
            {
                AudioPlayer.Instance.PauseAll(AudioPlayer.Instance.RestaurantAudioList);
                AudioPlayer.Instance.PauseAll(AudioPlayer.Instance.MenuAudioList);
            }
        }

        /// <summary>
        /// Starts menu music only for a purchased restaurant and only if the menu list is empty or
        /// its first source is not yet at full volume, so a second call while it is playing at
        /// volume 1 changes nothing.
        /// </summary>
        public void PlayMusicForMenu()
        {


            if (_restaurantGM[CurrentSubSceneIndex]._restaurantPurchased)
            {
                if (AudioPlayer.Instance.MenuAudioList.Count <= 0 || AudioPlayer.Instance.MenuAudioList[0].volume < 1) //for first start
                {
                    AudioPlayer.Instance.SoundForMenu();
                }
            }
            else
            {
                AudioPlayer.Instance.PauseAll(AudioPlayer.Instance.RestaurantAudioList);
                AudioPlayer.Instance.PauseAll(AudioPlayer.Instance.MenuAudioList);
            }
        }

        /// <summary>
        /// Deletes every PlayerPrefs key and reloads the active scene by name, so all components
        /// start again from default state.
        /// </summary>
        public void ResetSave()
        {
            PlayerPrefs.DeleteAll();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Unlocks the current restaurant only when its index is above Min, not above Max, and the
        /// restaurant just before it is purchased. Example: with borders 0..3 and index 2,
        /// restaurant 1 must already be owned; index 0 can never be unlocked here. The button
        /// overlays are refreshed either way.
        /// </summary>
        public void UnlockRestaurantButton(bool forSoft)
        {
            if (CurrentSubSceneIndex > _subSceneBorders.Min && 
                CurrentSubSceneIndex <= _subSceneBorders.Max && 
                _restaurantGM[CurrentSubSceneIndex - 1]._restaurantPurchased)
            {
                if (forSoft)
                {
                    _restaurantGM[CurrentSubSceneIndex].UnlockRestaurantForSoft(false);
                }
                else
                {
                    _restaurantGM[CurrentSubSceneIndex].UnlockRestaurantForHard(false);
                }
                PlayMusicForRestaurant();
                
            }

            CheckButtonsState();

        }

        /// <summary>
        /// Waits until the end of the frame before reading the purchase flag, so the name
        /// background reflects any change made earlier in the same frame; it is shown only for a
        /// purchased restaurant.
        /// </summary>
        private IEnumerator CheckOnBgForRestaurantName()
        {
            yield return new WaitForEndOfFrame();

            if (!_restaurantGM[CurrentSubSceneIndex]._restaurantPurchased)
            {
                _bgRestaurantName.gameObject.SetActive(false);
            }
            else
            {
                _bgRestaurantName.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Runs for the manager's lifetime, checking the flag once per frame. While the flag stays
        /// true, pulses run back to back, each waiting for the previous sequence to complete and
        /// restore the text color.
        /// </summary>
        private IEnumerator AnimationOfDecreasMoneyCor()
        {
            while (true)
            {
                if (IsSomeThiefStolenMoneyNow)
                {
                    var animationEnd = false;

                    LaunchAnimationOfDecreasMoney().OnComplete(() =>
                    {
                        GoldDecreaseAnimationSettings_.Text.color = GoldDecreaseAnimationSettings_.ColorOfText;
                        animationEnd = true;
                    });
                    yield return new WaitUntil(() => animationEnd == true);
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Saves the current text color, switches to AlarmColor, then builds a sequence of two
        /// fades of Duration seconds each: first to NotInvisible while scaling to EndScale, then to
        /// Invisible while scaling back to StartScale. Example: Duration 0.5 gives a one-second
        /// pulse. The caller restores the saved color on completion.
        /// </summary>
        private Sequence LaunchAnimationOfDecreasMoney()
        {
            GoldDecreaseAnimationSettings_.ColorOfText = GoldDecreaseAnimationSettings_.Text.color;

            var text         = GoldDecreaseAnimationSettings_.Text;
            var startScale   = GoldDecreaseAnimationSettings_.StartScale;
            var endScale     = GoldDecreaseAnimationSettings_.EndScale;
            var duration     = GoldDecreaseAnimationSettings_.Duration;

            text.color       = GoldDecreaseAnimationSettings_.AlarmColor;

            // The scale tweens start from OnStart, so each runs alongside its own fade rather than
            // being part of the sequence's timing.
            var tween = text.DOFade(GoldDecreaseAnimationSettings_.NotInvisible, duration).OnStart(() =>
            {
                text.transform.DOScale(endScale, duration);
            });

            var tween1 = text.DOFade(GoldDecreaseAnimationSettings_.Invisible, duration).OnStart(() =>
            {
                text.transform.DOScale(startScale, duration);
            });

            var sequence = DOTween.Sequence();
            return sequence.Append(tween).Append(tween1);
        }
 
        /// <summary>
        /// Resets only the upgrade and manager store toggle buttons to their closed state; the
        /// other stores reset through DisableAllStores.
        /// </summary>
        private void ReturnButtonsStates()
        {
            _localStoreEnableButton.gameObject.SetActive(true);
            _localStoreDisableButton.gameObject.SetActive(false);

            _managerStoreEnableButton.gameObject.SetActive(true);
            _managerStoreDisableButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the current restaurant's name at once, while the background visibility is decided
        /// one frame-end later.
        /// </summary>
        internal void RestaurantNameUpdate()
        {
            _restaurantNameText.text = _restaurantGM[CurrentSubSceneIndex].RestaurantName;
            StartCoroutine(CheckOnBgForRestaurantName());
        }

        internal void ManagerIconUpdate()
        {
            ManagerStore managerStore = null;
            // The index is cast to BuildingsEnum, so that enum's order must match the restaurant
            // order. Only the first matching manager is used, and entries with no
            // ManagerBehavioursList are skipped.
            foreach (var manager in _managerStore.Where(m => m.ManagerBehavioursList != null && m.ManagerBehavioursList.AttachedTo == (BuildingsEnum)CurrentSubSceneIndex))
            {
                managerStore = manager;
                break;
            }

            if (managerStore == null)
            {
                _managerIconBG.gameObject.SetActive(false);
            }
            else
            {
                _managerIconBG.gameObject.SetActive(true);
                SetEmotionToManagerPortrait(managerStore);
            }
        }

        /// <summary>
        /// Handles of the four running portrait coroutines, kept so the next
        /// SetEmotionToManagerPortrait call can stop them.
        /// </summary>
        private readonly List<Coroutine> _portraitCoroutines = new List<Coroutine>();

        /// <summary>
        /// Copies the manager's sprites onto the shared avatar images, then starts all four
        /// portrait coroutines. Each call stops the previous set, completing its shakes, and starts
        /// a new one. Otherwise the loops end once _managerIconBG is inactive.
        /// </summary>
        private void SetEmotionToManagerPortrait(ManagerStore managerStore)
        {
            _portraitCoroutines.ForEach(StopCoroutine);
            _portraitCoroutines.Clear();
            ManagerAnimationSettings_.Avatar_.Brows.transform.DOComplete();
            ManagerAnimationSettings_.Avatar_.Moustache.transform.DOComplete();

            var managerAnimations = managerStore.ManagerBehavioursList.GetComponent<ManagerAnimations>();

            ManagerAnimationSettings_.Avatar_.MainImage.sprite = managerStore.ManagerBehavioursList._managerSprite;

            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.EyeOpen.IsUse, managerAnimations.EyeOpen.Sprite_, ManagerAnimationSettings_.Avatar_.EyeOpen);
            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.EyeClose.IsUse, managerAnimations.EyeClose.Sprite_, ManagerAnimationSettings_.Avatar_.EyeClose);
            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.MouthOpen.IsUse, managerAnimations.MouthOpen.Sprite_, ManagerAnimationSettings_.Avatar_.MouthOpen);
            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.MouthClose.IsUse, managerAnimations.MouthClose.Sprite_, ManagerAnimationSettings_.Avatar_.MouthClose);
            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.Brows.IsUse, managerAnimations.Brows.Sprite_, ManagerAnimationSettings_.Avatar_.Brows);
            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.Moustache.IsUse, managerAnimations.Moustache.Sprite_, ManagerAnimationSettings_.Avatar_.Moustache);
            managerStore.ManagerBehavioursList.SetEmotionToAvatarImage(managerAnimations.Glass.IsUse, managerAnimations.Glass.Sprite_, ManagerAnimationSettings_.Avatar_.Glass);

            LaunchAnimationForManager(AnimatinonType.Eye);
            LaunchAnimationForManager(AnimatinonType.Mouth);
            LaunchAnimationForManager(AnimatinonType.Brows);
            LaunchAnimationForManager(AnimatinonType.Moustache);
        }

        /// <summary>
        /// Starts the coroutine for the given part and records its handle in _portraitCoroutines;
        /// any other enum value starts nothing.
        /// </summary>
        private void LaunchAnimationForManager(AnimatinonType animatinonType)
        {
            switch (animatinonType)
            {
                case AnimatinonType.Eye:
                    _portraitCoroutines.Add(StartCoroutine(EyeAnimation()));
                    break;
                case AnimatinonType.Mouth:
                    _portraitCoroutines.Add(StartCoroutine(MouthAnimation()));
                    break;
                case AnimatinonType.Brows:
                    _portraitCoroutines.Add(StartCoroutine(BrowsAnimation()));
                    break;
                case AnimatinonType.Moustache:
                    _portraitCoroutines.Add(StartCoroutine(MoustacheAnimation()));
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless both eye images are assigned. Each cycle picks a fresh open time and
        /// closed time, shows the open image then the closed one, and the loop ends at the next
        /// check after _managerIconBG stops being active in the hierarchy.
        /// </summary>
        private IEnumerator EyeAnimation()
        {
            var spriteOn  = ManagerAnimationSettings_.Avatar_.EyeOpen;
            var spriteOff = ManagerAnimationSettings_.Avatar_.EyeClose;

            if (spriteOn != null && spriteOff != null)
            {
                float blinkingPeriod = 0f;
                float durationCloseEye = 0f;

                while (_managerIconBG.activeInHierarchy)
                {
                    blinkingPeriod = UnityEngine.Random.Range(ManagerAnimationSettings_.EyeAnimationSettings_.MinBlinkingPeriod, ManagerAnimationSettings_.EyeAnimationSettings_.MaxBlinkingPeriod);
                    durationCloseEye = UnityEngine.Random.Range(ManagerAnimationSettings_.EyeAnimationSettings_.MinDurationCloseEye, ManagerAnimationSettings_.EyeAnimationSettings_.MaxDurationCloseEye);

                    spriteOn.enabled = true;
                    spriteOff.enabled = false;
                    yield return new WaitForSeconds(blinkingPeriod);
                    spriteOn.enabled = false;
                    spriteOff.enabled = true;
                    yield return new WaitForSeconds(durationCloseEye);
                }
            }
        }

        /// <summary>
        /// Alternates a talking burst of random total length with a random silence, needing both
        /// mouth images and stopping once _managerIconBG is inactive; the mouth is left closed
        /// after each burst.
        /// </summary>
        private IEnumerator MouthAnimation()
        {
            var spriteOn  = ManagerAnimationSettings_.Avatar_.MouthOpen;
            var spriteOff = ManagerAnimationSettings_.Avatar_.MouthClose;
            
            if (spriteOn != null && spriteOff != null)
            {
                float silenceDuration = 0f;
                float talkDuration    = 0f;

                while (_managerIconBG.activeInHierarchy)
                {
                    silenceDuration = UnityEngine.Random.Range(ManagerAnimationSettings_.MouthAnimationSettings_.MinSilenceDuration, ManagerAnimationSettings_.MouthAnimationSettings_.MaxSilenceDuration);
                    talkDuration    = UnityEngine.Random.Range(ManagerAnimationSettings_.MouthAnimationSettings_.MinTalkDuration, ManagerAnimationSettings_.MouthAnimationSettings_.MaxTalkDuration);

                    yield return ChangeIcon(spriteOn, spriteOff, talkDuration);
                    yield return new WaitForSeconds(silenceDuration);
                }
            }
        }

        /// <summary>
        /// Flips the mouth open then closed, subtracting each random frame length from totalTime,
        /// and tests the remaining time only after a full open-close pair. Example: totalTime 1.0
        /// with 0.3 frames leaves 0.7, 0.4, then 0.1 and -0.2 after the second pair, so it runs
        /// four frames. A totalTime of exactly 0 still plays one pair; a negative one plays none.
        /// </summary>
        private IEnumerator ChangeIcon(Image spriteOn, Image spriteOff, float totalTime)
        {
            float periodChangeIcon = 0f;

            while (totalTime >= 0)
            {
                periodChangeIcon = UnityEngine.Random.Range(ManagerAnimationSettings_.MouthAnimationSettings_.MinPeriodChangeIcon, ManagerAnimationSettings_.MouthAnimationSettings_.MaxPeriodChangeIcon);
                totalTime -= periodChangeIcon;
                spriteOn.enabled = true;
                spriteOff.enabled = false;
                yield return new WaitForSeconds(periodChangeIcon);

                periodChangeIcon = UnityEngine.Random.Range(ManagerAnimationSettings_.MouthAnimationSettings_.MinPeriodChangeIcon, ManagerAnimationSettings_.MouthAnimationSettings_.MaxPeriodChangeIcon);
                totalTime -= periodChangeIcon;
                spriteOn.enabled = false;
                spriteOff.enabled = true;
                yield return new WaitForSeconds(periodChangeIcon);
            }
        }

        /// <summary>
        /// Checks whether the brows image is enabled only once, at start. The shake duration is
        /// also drawn once, so every shake in this run lasts the same time; each shake is awaited
        /// through its OnComplete before the next begins.
        /// </summary>
        private IEnumerator BrowsAnimation()
        {
            if (ManagerAnimationSettings_.Avatar_.Brows.enabled)
            {
                float animationDuration = UnityEngine.Random.Range(ManagerAnimationSettings_.BrowsAnimationSettings_.MinAnimationDuration, ManagerAnimationSettings_.BrowsAnimationSettings_.MaxAnimationDuration);
                var animationEnd = false;

                while (_managerIconBG.activeInHierarchy)
                {
                    // The last two arguments turn snapping off and fade-out on, so each shake
                    // eases back to the starting position.
                    ManagerAnimationSettings_.Avatar_.Brows.transform.DOShakePosition(animationDuration, 
                                                                                      ManagerAnimationSettings_.BrowsAnimationSettings_.Strenght, 
                                                                                      ManagerAnimationSettings_.BrowsAnimationSettings_.Vibration, 
                                                                                      ManagerAnimationSettings_.BrowsAnimationSettings_.Randomness, false, true)
                                                                                      .SetEase(ManagerAnimationSettings_.BrowsAnimationSettings_.Curve).OnComplete(() =>
                    {
                        animationEnd = true;
                    });

                    yield return new WaitUntil(() => animationEnd == true);
                    animationEnd = false;
                }
            }
        }

        /// <summary>
        /// Same pattern as BrowsAnimation for the moustache image: enabled state and duration are
        /// read once, then shakes repeat one after another while _managerIconBG is active.
        /// </summary>
        private IEnumerator MoustacheAnimation()
        {
            if (ManagerAnimationSettings_.Avatar_.Moustache.enabled)
            {
                float animationDuration = UnityEngine.Random.Range(ManagerAnimationSettings_.MoustacheAnimationSettings_.MinAnimationDuration, ManagerAnimationSettings_.MoustacheAnimationSettings_.MaxAnimationDuration);
                var animationEnd = false;

                while (_managerIconBG.activeInHierarchy)
                {
                    ManagerAnimationSettings_.Avatar_.Moustache.transform.DOShakePosition(animationDuration,
                                                                                          ManagerAnimationSettings_.MoustacheAnimationSettings_.Strenght,
                                                                                          ManagerAnimationSettings_.MoustacheAnimationSettings_.Vibration,
                                                                                          ManagerAnimationSettings_.MoustacheAnimationSettings_.Randomness, false, true)
                                                                                          .SetEase(ManagerAnimationSettings_.MoustacheAnimationSettings_.Curve).OnComplete(() =>
                    {
                        animationEnd = true;
                    });

                    yield return new WaitUntil(() => animationEnd == true);
                    animationEnd = false;
                }
            }
        }

        /// <summary>
        /// Shows the overlays that block the upgrade and manager store buttons only for an
        /// unpurchased restaurant.
        /// </summary>
        private void CheckButtonsState()
        {
            if (_restaurantGM[CurrentSubSceneIndex]._restaurantPurchased)
            {
                _upgradeStoreDisableState.SetActive(false);
                _managerStoreDisableState.SetActive(false);
            }
            else
            {
                _upgradeStoreDisableState.SetActive(true);
                _managerStoreDisableState.SetActive(true);
            }
        }

        /// <summary>
        /// At the lower border it plays the left limit image and changes nothing else. Stores are
        /// closed before the index changes, because closing the upgrade store clears the entry at
        /// the current index, which must still be the restaurant being left.
        /// </summary>
        public void MovePrevious()
        {
            if (CurrentSubSceneIndex <= _subSceneBorders.Min)
            {
                leftImage.Launch();
                return;
            }

            DisableAllStores();
            ReturnButtonsStates();

            CurrentSubSceneIndex--;

            CheckButtonsState();

            // Turns every restaurant canvas off, then only the new one on, so exactly one stays
            // visible.
            foreach (var c in _restaurantsCanvases)
            {
                c.GetComponent<Canvas>().enabled = false;
            }

            _restaurantsCanvases[CurrentSubSceneIndex].GetComponent<Canvas>().enabled = true;

            // Moving left means the index is now below Max, so the right arrow can always be
            // shown.
            _rightButton.gameObject.SetActive(true);

            if (CurrentSubSceneIndex <= _subSceneBorders.Min)
            {
                _leftButton.gameObject.SetActive(false);
            }

            ManagerIconUpdate();
            RestaurantNameUpdate();
            ConsumablesGM.UpdateHappinessVisuals();
            PlayMusicForRestaurant();

            // The splash runs last, after all per-restaurant state has been switched.
            SplashScreen.Instance.Launch();
        }

        /// <summary>
        /// Mirror of MovePrevious: at the upper border only the right limit image plays, otherwise
        /// stores close before the index grows so the old restaurant's upgrade store is the one
        /// cleared.
        /// </summary>
        public void MoveNextSubScene()
        {
            if (CurrentSubSceneIndex >= _subSceneBorders.Max)
            {
                rightImage.Launch();
                return;
            }

            DisableAllStores();
            ReturnButtonsStates();

            CurrentSubSceneIndex++;

            CheckButtonsState();

            foreach (var c in _restaurantsCanvases)
            {
                c.GetComponent<Canvas>().enabled = false;
            }

            _restaurantsCanvases[CurrentSubSceneIndex].GetComponent<Canvas>().enabled = true;

            _leftButton.gameObject.SetActive(true);

            if (CurrentSubSceneIndex >= _subSceneBorders.Max)
            {
                _rightButton.gameObject.SetActive(false);
            }

            ManagerIconUpdate();
            RestaurantNameUpdate();
            ConsumablesGM.UpdateHappinessVisuals();
            PlayMusicForRestaurant();

            SplashScreen.Instance.Launch();
        }

        /// <summary>
        /// Switches off every store canvas at once, with no panel animation, clearing the upgrade
        /// store for the current index and the manager store content.
        /// </summary>
        public void DisableAllStores()
        {
            DisableLocalStoresCanvases();
            DisableManagersStoreCanvas();
            DisableBoostsStoreCanvas();
            DisableGemsStoreCanvas();
            DisableDailyFoodie();
        }

        /// <summary>
        /// Animated counterpart of DisableAllStores: each panel closes through MovePanel, and its
        /// canvas is disabled by the callback passed to Close. The menu buttons stay blocked until
        /// MenuPanelAnimationActive clears.
        /// </summary>
        public void DisableAllStores_()
        {
            DisableUpgradePanel();
            DisableManagerPanel();
            DisableStorePanel();
            DisableGemPanel();
            DisableDailyFoodiePanel();
            StartCoroutine(BlockMenuPanelButton());

            MenuPanelActive = false;
        }

        /// <summary>
        /// Closes the panels, pauses menu audio, then resumes restaurant music, or pauses
        /// everything if the current restaurant is not purchased.
        /// </summary>
        public void DisableAllStoresAndOffMenuMusic()
        {
            DisableAllStores_();
            AudioPlayer.Instance.PauseAll(AudioPlayer.Instance.MenuAudioList);
            PlayMusicForRestaurant();
        }

        /// <summary>
        /// Makes every menu button non-interactable, waits while MenuPanelAnimationActive is true,
        /// then makes them all interactable again.
        /// </summary>
        private IEnumerator BlockMenuPanelButton()
        {
            PanelMenuButtonList.ForEach(btn =>
            {
                btn.interactable = false;
            });

            yield return new WaitWhile(() => MenuPanelAnimationActive);

            PanelMenuButtonList.ForEach(btn =>
            {
                btn.interactable = true;
            });
        }

        public void DisableUpgradePanel(bool fast = false)
        {
            _upgradeStoreCanvas.GetComponentInChildren<MovePanel>().Close(DisableLocalStoresCanvases, fast);
        }

        /// <summary>
        /// If another panel is already open the new one opens without animation. The callback
        /// handed to Open calls DisableAllStores first, so only the requested store canvas remains
        /// enabled.
        /// </summary>
        public void EnableUpgradePanel(bool fast = false)
        {
            if (MenuPanelActive) fast = true;
            MenuPanelActive = true;
            _upgradeStoreCanvas.GetComponentInChildren<MovePanel>().Open(EnableLocalStoreCanvas, fast);
            StartCoroutine(BlockMenuPanelButton());
        }

        public void DisableManagerPanel(bool fast = false)
        {
            _managersCanvas.GetComponentInChildren<MovePanel>().Close(DisableManagersStoreCanvas, fast);
        }

        public void EnableManagerPanel(bool fast = false)
        {
            if (MenuPanelActive) fast = true;
            MenuPanelActive = true;
            _managersCanvas.GetComponentInChildren<MovePanel>().Open(EnableManagersStore, fast);
            StartCoroutine(BlockMenuPanelButton());
        }

        public void DisableStorePanel(bool fast = false)
        {
            _boostsCanvas.GetComponentInChildren<MovePanel>().Close(DisableBoostsStoreCanvas, fast);
        }

        public void EnableStorePanel(bool fast = false)
        {
            if (MenuPanelActive) fast = true;
            MenuPanelActive = true;
            _boostsCanvas.GetComponentInChildren<MovePanel>().Open(EnableBoostsStore, fast);
            StartCoroutine(BlockMenuPanelButton());
        }

        public void DisableGemPanel(bool fast = false)
        {
            _gemsCanvas.GetComponentInChildren<MovePanel>().Close(DisableGemsStoreCanvas, fast);
        }

        public void EnableGemPanel(bool fast = false)
        {
            if (MenuPanelActive) fast = true;
            MenuPanelActive = true;
            _gemsCanvas.GetComponentInChildren<MovePanel>().Open(EnableGemsStore, fast);
            StartCoroutine(BlockMenuPanelButton());
        }

        public void DisableDailyFoodiePanel(bool fast = false)
        {
            _dailyfoodieCanvas.GetComponentInChildren<MovePanel>().Close(DisableDailyFoodie, fast);
        }

        public void EnableDailyFoodiePanel(bool fast = false)
        {
            if (MenuPanelActive) fast = true;
            MenuPanelActive = true;
            _dailyfoodieCanvas.GetComponentInChildren<MovePanel>().Open(EnableDailyFoodie, fast);
            StartCoroutine(BlockMenuPanelButton());
        }

        /// <summary>
        /// Clears the upgrade store using the current index, so it must run before
        /// CurrentSubSceneIndex changes when leaving a restaurant.
        /// </summary>
        private void DisableLocalStoresCanvases()
        {
            _upgradeStoreCanvas.GetComponent<Canvas>().enabled = false;

            _localStoreEnableButton.gameObject.SetActive(true);
            _localStoreDisableButton.gameObject.SetActive(false);

            _storeContentManager.ClearStore(_localStoresManagers[CurrentSubSceneIndex]);
        }

        /// <summary>
        /// Closes every store first; for an unpurchased restaurant it stops there, leaving all
        /// store canvases off. Otherwise it builds the upgrade store for the current restaurant and
        /// swaps the toggle buttons.
        /// </summary>
        public void EnableLocalStoreCanvas()
        {
            DisableAllStores();

            if (!_restaurantGM[CurrentSubSceneIndex]._restaurantPurchased)
            {
                return;
            }

            _storeContentManager.ConstructStore(_localStoresManagers[CurrentSubSceneIndex]);

            _upgradeStoreCanvas.GetComponent<Canvas>().enabled = true;

            _localStoreEnableButton.gameObject.SetActive(false);
            _localStoreDisableButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears the manager store content built from the full _managerStore list and restores its
        /// open button.
        /// </summary>
        private void DisableManagersStoreCanvas()
        {
            _managersCanvas.GetComponent<Canvas>().enabled = false;

            _managerStoreEnableButton.gameObject.SetActive(true);
            _managerStoreDisableButton.gameObject.SetActive(false);

            _managerStoreContentManager.ClearStore(_managerStore);
        }

        /// <summary>
        /// Like EnableLocalStoreCanvas, it opens nothing for an unpurchased restaurant, but it
        /// builds the store from every manager rather than from a per-restaurant list.
        /// </summary>
        public void EnableManagersStore()
        {
            DisableAllStores();

            if (!_restaurantGM[CurrentSubSceneIndex]._restaurantPurchased)
            {
                return;
            }

            _managerStoreContentManager.ConstructStore(_managerStore);

            _managersCanvas.GetComponent<Canvas>().enabled = true;

            _managerStoreEnableButton.gameObject.SetActive(false);
            _managerStoreDisableButton.gameObject.SetActive(true);
        }

        private void DisableBoostsStoreCanvas()
        {
            _boostsCanvas.GetComponent<Canvas>().enabled = false;

            _boostsStoreEnableButton.gameObject.SetActive(true);
            _boostsStoreDisableButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the boosts canvas after closing the others, without checking whether the
        /// restaurant is purchased.
        /// </summary>
        public void EnableBoostsStore()
        {
            DisableAllStores();

            _boostsCanvas.GetComponent<Canvas>().enabled = true;

            _boostsStoreEnableButton.gameObject.SetActive(false);
            _boostsStoreDisableButton.gameObject.SetActive(true);
        }

        private void DisableGemsStoreCanvas()
        {
            _gemsCanvas.GetComponent<Canvas>().enabled = false;

            _gemsStoreEnableButton.gameObject.SetActive(true);
            _gemsStoreDisableButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the gems canvas after closing the others, with no purchase check.
        /// </summary>
        public void EnableGemsStore()
        {
            DisableAllStores();

            _gemsCanvas.GetComponent<Canvas>().enabled = true;

            _gemsStoreEnableButton.gameObject.SetActive(false);
            _gemsStoreDisableButton.gameObject.SetActive(true);
        }

        private void DisableDailyFoodie()
        {
            _dailyfoodieCanvas.GetComponent<Canvas>().enabled = false;

            _dailyfoodieEnableButton.gameObject.SetActive(true);
            _dailyfoodieDisableButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the daily foodie canvas after closing the others, with no purchase check.
        /// </summary>
        public void EnableDailyFoodie()
        {
            DisableAllStores();

            _dailyfoodieCanvas.GetComponent<Canvas>().enabled = true;

            _dailyfoodieEnableButton.gameObject.SetActive(false);
            _dailyfoodieDisableButton.gameObject.SetActive(true);
        }
    }
}
