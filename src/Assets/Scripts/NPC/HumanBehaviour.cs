/*
 * Drives one restaurant customer from arrival to payment. Initialize must hand it a RestaurantGM
 * before Start, which places it outside its parent, builds a path and walks it in MoveByPath. When
 * it stops with no happiness tween yet launched, it picks a wanted item, totals its happiness and
 * dollar rewards, rolls a gem bonus and starts a draining patience bar. A tap while that bar runs
 * calls Eating, which halts the walk and times an eating animation. RateRestaurant then fills
 * stars and triggers animations that fly reward icons to the counters. The flags Enabled,
 * HappinessTweenerLaunched, isInPlace and LateUpdateDisabled coordinate these coroutines and
 * tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools;
using DG.Tweening;
using NPC;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.NPC
{
    public sealed class HumanBehaviour : NpcBehaviour, IPointerClickHandler
    {
        #region Fields

        private bool _initialized;

        [Tooltip("Linearly decreases with the waiting time. Reaching the zero activates the leaving trigger")]
        private int _happiness;

        [Tooltip("Enables and disables while behaviour in process")]
        [SerializeField] private GameObject _happinessParentGameObject;

        [Tooltip("Linearly decreases with the waiting time. Reaching the zero activates the leaving trigger")]
        [SerializeField] private Image _filledHappinessImage;

        [Tooltip("Image of this behaviour. We need this field to disable raycast target after there is no need in that.")]
        [SerializeField] private Image _selfImage;

        [Tooltip("Moving destionation for now(MoveTo method)")]
        private List<Vector3> _behaviourPath;

        [SerializeField] private GameObject _dialogWindowGameObject;
        [SerializeField] private TextMeshProUGUI _dialogWindowTextMeshProUgui;

        [SerializeField] private GameObject _starManagerGameObject;
        [SerializeField] private StarManager _starManager;

        [SerializeField] private Image foodIcon;
        [SerializeField] private Image foodFieldImage;

        /// <summary>
        /// Compared with GlobalGameManager.Instance.CurrentSubSceneIndex to decide whether this
        /// customer is on screen; when it is not, sounds are skipped and rewards are credited
        /// without flying animations.
        /// </summary>
        internal int RestaurantId;

        private string _wantedItemStringId;
        /// <summary>
        /// Set once the patience tween starts. MoveByPath uses it to order only once per visit, and
        /// OnPointerClick accepts taps only while it is true.
        /// </summary>
        internal bool HappinessTweenerLaunched;
        private Tweener _localtweener;

        [SerializeField] private Sprite _hardCurrencySprite;
        private bool _withHardCurrency;

        /// <summary>
        /// Consumed by CalculateHardCurrencyBonus as a number of random draws, not as a direct
        /// probability.
        /// </summary>
        [Range(0, 100), SerializeField] private float _hardCurrencyBonusChance = 10;
        [SerializeField] private Vector2 _hardCurrencyAmountCanGive = new Vector2(1, 5);

        /// <summary>
        /// Random.Range with ints excludes its maximum, so the +1 makes the y bound inclusive: (1,
        /// 5) yields 1 to 5. Every read draws a new value.
        /// </summary>
        private int hardCurrencyAmount
        {
            get { return Random.Range((int)_hardCurrencyAmountCanGive.x, (int)_hardCurrencyAmountCanGive.y + 1); }
        }

        /// <summary>
        /// Dollar reward for this visit; it starts at zero and CalcSoftCurrencyValue adds the
        /// item's current tick value once per order.
        /// </summary>
        private double _softCurrency;

        public double SoftCurrency => _softCurrency;

        /// <summary>
        /// Set in the patience tween's OnStart; the dialog coroutine waits for it before showing
        /// any phrase.
        /// </summary>
        private bool isInPlace;
        public int Happiness => _happiness;
        private float HappinessMultiplier => LocalGm.GetItemHappinessMultiplierByStringId(_wantedItemStringId);

        #endregion

        #region MethodsForTween

        protected override void SetGameObjectAnchorPos()
        {
            // Keeps the current y and moves x outside the parent so the customer starts off
            // screen.
            var xpos = GetXPositionOutsideOfParent();
            NpcTransform.anchoredPosition = new Vector2(xpos, NpcTransform.anchoredPosition.y);
        }

        #endregion

        #region CalcMethods

        /// <summary>
        /// Happiness is added only when the restaurant has an assigned manager or a head item; with
        /// neither, _happiness keeps its previous value (zero for a fresh customer). Both branches
        /// read the same item manager's HappinessAmount, so the lookup by _wantedItemStringId must
        /// succeed once either condition holds.
        /// </summary>
        private void CalcHappinessValue()
        {
            if (LocalGm.ManagerAssigned != null)
            {
                _happiness += LocalGm.GetItemManagerByStringId(_wantedItemStringId).HappinessAmount;
            }
            else if (LocalGm.HeadItem != null)
            {
                _happiness += LocalGm.GetItemManagerByStringId(_wantedItemStringId).HappinessAmount;
            }
        }

        /// <summary>
        /// Same gating as CalcHappinessValue, but it accumulates CurrentTickValue into
        /// _softCurrency, which later becomes the dollar payout.
        /// </summary>
        private void CalcSoftCurrencyValue()
        {
            if (LocalGm.ManagerAssigned != null)
            {
                _softCurrency += LocalGm.GetItemManagerByStringId(_wantedItemStringId).CurrentTickValue;
            }
            else if (LocalGm.HeadItem != null)
            {
                _softCurrency += LocalGm.GetItemManagerByStringId(_wantedItemStringId).CurrentTickValue;
            }
        }

        #endregion


        /// <summary>
        /// Matches food names to the wanted item case-insensitively by upper-casing both sides.
        /// ForEach does not stop early, so with duplicate names the last match wins. Null is
        /// returned if nothing matches or no item is wanted yet.
        /// </summary>
        private Sprite GetActualIconOfFood()
        {
            Sprite icon = null;
            GlobalGameManager.Instance.FoodNameAndSpriteList.ForEach(food =>
            {
                if (_wantedItemStringId != null && food.Name.ToUpper() == _wantedItemStringId.ToUpper())
                    icon = food.Icon;
            });
            return icon;
        }

        public void ShowDialog()
        {
            // Uses the base _waitTime, so the three phrases span the same time as the patience
            // bar.
            StartCoroutine(ShowDialogsAfterCetainPeriodOfTime(_waitTime));
        }

     
        private IEnumerator ShowDialogsAfterCetainPeriodOfTime(float waitTime)
        {
            // After arrival it shows a random start, middle and end phrase, each a third of
            // waitTime apart: with waitTime 9 the text changes at 0, 3 and 6 seconds.
            // Random.Range(int, int) excludes its maximum, so each index stays within its list.
            yield return new WaitUntil(() => isInPlace);

            _dialogWindowGameObject.SetActive(true);

            _dialogWindowTextMeshProUgui.text =
                GlobalGameManager.Instance.HumanPhrases_.StartTimeDialogs[
                    Random.Range(0, GlobalGameManager.Instance.HumanPhrases_.StartTimeDialogs.Count)];
            yield return new WaitForSeconds(waitTime / 3f);
            _dialogWindowTextMeshProUgui.text =
                GlobalGameManager.Instance.HumanPhrases_.MiddleTimeDialogs[
                    Random.Range(0, GlobalGameManager.Instance.HumanPhrases_.MiddleTimeDialogs.Count)];
            yield return new WaitForSeconds(waitTime / 3f);
            _dialogWindowTextMeshProUgui.text =
                GlobalGameManager.Instance.HumanPhrases_.EndTimeDialogs[
                    Random.Range(0, GlobalGameManager.Instance.HumanPhrases_.EndTimeDialogs.Count)];
    
        }

        private void StartHappinessDecrease(float duration, Action onComplete, bool withHardCurrency = false)
        {
            // When the gem bonus was rolled, the bar background and the fill both switch to the
            // gem sprite, and _withHardCurrency is remembered for the reward step in
            // RateRestaurant.
            if (withHardCurrency)
            {
                _withHardCurrency = withHardCurrency;
                _happinessParentGameObject.GetComponent<Image>().sprite = _hardCurrencySprite;
                _filledHappinessImage.sprite = _hardCurrencySprite;
            }

            // Drains the fill from its current amount to zero over duration. onComplete is bound
            // as a method group, so it must not be null; the caller's callback disables the
            // customer when patience runs out.
            _localtweener = DOTween.To(() => _filledHappinessImage.fillAmount,
                    value => _filledHappinessImage.fillAmount = value, 0, duration)
                .OnStart(() =>
                {
                    isInPlace = true;
                    _happinessParentGameObject.SetActive(true);
                    _selfImage.raycastTarget = true;
                    HappinessTweenerLaunched = true;
                })
                .OnUpdate(() =>
                {
                    // Disabling the customer (as Eating does) kills the bar on its next update.
                    // Kill(false) skips OnComplete, so the leave callback does not run for a
                    // served customer.
                    if (!Enabled)
                        _localtweener.Kill(false);
                })
                .OnKill(() =>
                {
                    // OnKill runs both after an early kill and after the tween completes and is
                    // auto-killed, so the bar, the bubble and the tap target are hidden in either
                    // case. The IsComplete check limits the tap sound to early kills in the
                    // visible restaurant.
                    _selfImage.raycastTarget = false;
                    _dialogWindowGameObject.SetActive(false);
                    _happinessParentGameObject.SetActive(false);
                    if (RestaurantId == GlobalGameManager.Instance.CurrentSubSceneIndex && !_localtweener.IsComplete())
                        Audio.AudioPlayer.Instance.PlaySFXTapCustomer();
                }).OnComplete(onComplete.Invoke);
        }



        /// <summary>
        /// Walks the path point by point and waits for each move to finish. If the manager returns
        /// no item id, the customer walks straight to the final point, disables itself and the loop
        /// ends. The pause between points is _waitTime divided by MovesCount, and the loop stops
        /// early once the customer is disabled.
        /// </summary>
        protected override IEnumerator MoveByPath()
        {
            for (int i = 0; i < _behaviourPath.Count; i++)
            {
                {
                    if (!Enabled) break;
                    MoveTo(_behaviourPath[i]);
                    yield return new WaitUntil(() => !IsMoving);
                    if (!HappinessTweenerLaunched)
                    {
                        _wantedItemStringId = LocalGm.GetRandomItemStringId();
                        if (string.IsNullOrEmpty(_wantedItemStringId))
                        {
                            MoveTo(_behaviourPath.Last(), () => { Enabled = false; });
                            break;
                        }

                        // Both sums must follow the item choice because each looks up the item
                        // manager by _wantedItemStringId.
                        CalcHappinessValue();
                        CalcSoftCurrencyValue();
                        StartHappinessDecrease(_waitTime, () => { Enabled = false; }, CalculateHardCurrencyBonus());
                    }

                    yield return new WaitForSeconds(_waitTime / MovesCount);
                }
            }
        }

        /// <summary>
        /// Draws one number in 0–99 per loop pass; the float bound rounds up, so 10 gives 10 draws
        /// and 10.5 gives 11. A hit occurs if any draw equals one more random draw. Repeated
        /// numbers add no chance, so 10 draws give at most about 1 - 0.99^10, roughly 9.6 percent,
        /// and 0 never grants the bonus.
        /// </summary>
        private bool CalculateHardCurrencyBonus()
        {
            List<int> hardCurrencyNumbers = new List<int>();

            for (int i = 0; i < _hardCurrencyBonusChance; i++)
                hardCurrencyNumbers.Add(Random.Range(0, 100));

            int randomValue = Random.Range(0, 100);

            foreach (int number in hardCurrencyNumbers)
            {
                if (number == randomValue)
                    return true;
            }

            return false;
        }

        #region Dependencies For Interaction

        internal void Eating()
        {
            // The Enabled guard makes repeat taps do nothing. Setting Enabled to false also makes
            // the patience tween kill itself on its next update, and PathTweener.Kill stops any
            // walk in progress.
            if (!Enabled) return;

            anim.SetTrigger(eatHash);
            LateUpdateDisabled = true;
            Enabled = false;
            PathTweener.Kill(false);

            var eatDuration = LocalGm.GetItemEatDurationByStringId(_wantedItemStringId);
            var tempDuration = (int)eatDuration;

            Sprite actualIconOfFood = GetActualIconOfFood();
            foodIcon.sprite = actualIconOfFood;
            foodFieldImage.sprite = actualIconOfFood;

            // The shared icon fill drains to zero over eatDuration while the icon is shown, ending
            // together with the timer tween below.
            DOTween.To(() => foodFieldImage.fillAmount,
                    value => foodFieldImage.fillAmount = value, 0, eatDuration)
                .OnStart(() =>
                {
                    foodIcon.gameObject.SetActive(true);
                })
                .OnComplete(() =>
                {
                    foodIcon.gameObject.SetActive(false);
                });

            // tempDuration serves only as a countdown target. This tween is a timer whose
            // completion switches to idle and starts the rating.
            DOTween.To(() => tempDuration, value => tempDuration = value, 0, eatDuration)
                .OnComplete(() =>
                {
                    anim.SetTrigger(idleHash);
                    RateRestaurant();
                });
        }

        #endregion

        #region NPCRateAndBonusAnimation

        private float CalcStarCount()
        {
            // The star target is the wanted item's eat level.
            return LocalGm.GetItemEatLevelByStringId(_wantedItemStringId);
        }

        /// <summary>
        /// Started twice at once, with fadeIn true and false. The fade-in lasts duration /
        /// DurationKoef, and the fade-out waits that long and then fades to zero over the rest.
        /// With duration 2 and DurationKoef 4, the icon fades in over 0.5 seconds and out from 0.5
        /// to 2 seconds. A null rt skips the fading but still does the wait.
        /// </summary>
        private IEnumerator FadeImage(bool fadeIn, float duration, RectTransform rt)
        {
            var startDuration = duration;
            var endValue = 1f;

            if (!fadeIn)
            {
                endValue = 0f;
                yield return new WaitForSeconds(duration / GlobalGameManager.Instance.HappinessAnimationSettings_.DurationKoef);
            }


            if (!fadeIn)
            {
                if (rt != null)
                {
                    var images = rt.GetComponentsInChildren<Image>();
                    foreach (var im in images)
                    {
                        im.DOFade(endValue, startDuration - (duration / GlobalGameManager.Instance.HappinessAnimationSettings_.DurationKoef));
                    }
                }
            }
            else
            {
                if (rt != null)
                {
                    var images = rt.GetComponentsInChildren<Image>();
                    foreach (var im in images)
                    {
                        im.DOFade(endValue, duration / GlobalGameManager.Instance.HappinessAnimationSettings_.DurationKoef);
                    }
                }
            }
        }

        private void ScaleScoreOfHappiness(GameObject go)
        {
            // Pulses the counter: it scales up to EndScaleOfText, then back to StartScaleOfText,
            // each step over DurationOfScale.
            go.GetComponent<RectTransform>()
                    .DOScale(GlobalGameManager.Instance.HappinessAnimationSettings_.EndScaleOfText,
                        GlobalGameManager.Instance.HappinessAnimationSettings_.DurationOfScale)
                    .OnComplete(() =>
                    {
                        go.GetComponent<RectTransform>().DOScale(GlobalGameManager.Instance.HappinessAnimationSettings_.StartScaleOfText, GlobalGameManager.Instance.HappinessAnimationSettings_.DurationOfScale)
                            ;
                    })
                ;
        }

        /// <summary>
        /// Credits Happiness through ConsumablesGM.SetHappinessCount. Off screen this happens at
        /// once; on screen an icon spawns at the patience bar, flies to the happiness counter and
        /// credits on arrival.
        /// </summary>
        private void HappinessAddedAnimation()
        {
            if (RestaurantId != GlobalGameManager.Instance.CurrentSubSceneIndex)
            {
                ConsumablesGM.SetHappinessCount(LocalGm.RestaurantID, Happiness);
                return;
            }

            var animationSpeed = GlobalGameManager.Instance.HappinessAnimationSettings_.AnimationSpeed;

            GameObject image = Instantiate(GlobalGameManager.Instance.HappinessGameObject,
                GlobalGameManager.Instance.ContentParent.transform);
            image.GetComponent<RectTransform>().position = _happinessParentGameObject.transform.position;

            var rt = image.GetComponent<RectTransform>();

            #region DOTweenMoveAnimation

            var distance = Vector2.Distance(transform.position,
                GlobalGameManager.Instance.HappinessImage.position);

            // Flight time scales with distance, so 600 units at AnimationSpeed 300 take 2 seconds
            // and icons travel at a fixed speed.
            var duration = distance / animationSpeed;

            rt.DOMove(GlobalGameManager.Instance.HappinessImage.position, duration, false)
                .SetEase(GlobalGameManager.Instance.HappinessAnimationSettings_.AnimationCurve)
                .OnStart(() =>
                {
                    StartCoroutine(FadeImage(true, duration, rt));
                    StartCoroutine(FadeImage(false, duration, rt));
                })
                .OnUpdate(() =>
                {
                    // If the player switches restaurant mid-flight, DOComplete jumps the move to
                    // its end, which fires OnComplete, so the reward is still credited and the
                    // icon destroyed.
                    if (RestaurantId != GlobalGameManager.Instance.CurrentSubSceneIndex)
                    {
                        rt.DOComplete(false);
                        return;
                    }
                })
                .OnComplete(() =>
                {
                    ConsumablesGM.SetHappinessCount(LocalGm.RestaurantID, Happiness);

                    ScaleScoreOfHappiness(GlobalGameManager.Instance.HappinessScoreText);

                    Destroy(image);
                });

            #endregion
        }

        /// <summary>
        /// Soft currency pays the truncated _softCurrency, so 12.9 becomes 12 dollars. Hard
        /// currency pays a fresh hardCurrencyAmount roll. It follows the same on-screen and
        /// off-screen split as HappinessAddedAnimation.
        /// </summary>
        private void CurrencyAddedAnimation(bool softCurrency)
        {
            if (RestaurantId != GlobalGameManager.Instance.CurrentSubSceneIndex)
            {
                if (softCurrency)
                    ConsumablesGM.DollarsCount += (int)_softCurrency;
                else
                    ConsumablesGM.GemsCount += hardCurrencyAmount;
                return;
            }

            var animationSpeed = GlobalGameManager.Instance.HappinessAnimationSettings_.AnimationSpeed;

            GameObject image = null;

            if (softCurrency)
                image = Instantiate(GlobalGameManager.Instance.SoftCurrencyGameObject,
                    GlobalGameManager.Instance.ContentParent.transform);
            else
                image = Instantiate(GlobalGameManager.Instance.HardCurrencyGameObject,
                    GlobalGameManager.Instance.ContentParent.transform);
            image.GetComponent<RectTransform>().position = _happinessParentGameObject.transform.position;

            var rt = image.GetComponent<RectTransform>();

            #region DOTweenMoveAnimation

            float distance;

            if (softCurrency)
                distance = Vector2.Distance(transform.position,
                    GlobalGameManager.Instance.SoftCurrencyImage.position);
            else
                distance = Vector2.Distance(transform.position,
                    GlobalGameManager.Instance.HardCurrencyImage.position);

            var duration = distance / animationSpeed;

            if (softCurrency)
            {
                rt.DOMove(GlobalGameManager.Instance.SoftCurrencyImage.position, duration, false)
                    .SetEase(GlobalGameManager.Instance.HappinessAnimationSettings_.AnimationCurve)
                    .OnStart(() =>
                    {
                        StartCoroutine(FadeImage(true, duration, rt));
                        StartCoroutine(FadeImage(false, duration, rt));
                    })
                    .OnUpdate(() =>
                    {
                        if (RestaurantId != GlobalGameManager.Instance.CurrentSubSceneIndex)
                        {
                            rt.DOComplete(false);
                            return;
                        }
                    })
                    .OnComplete(() =>
                    {
                        ConsumablesGM.DollarsCount += (int)_softCurrency;

                        ScaleScoreOfHappiness(GlobalGameManager.Instance.SoftCurrencyScoreText);

                        Destroy(image);

                        // Checked again because a mid-flight restaurant switch completes the tween
                        // early; in that case the dollars are credited silently.
                        if (RestaurantId == GlobalGameManager.Instance.CurrentSubSceneIndex)
                            Audio.AudioPlayer.Instance.PlaySFXCurrency();
                    });
            }
            else
            {
                rt.DOMove(GlobalGameManager.Instance.HardCurrencyImage.position, duration, false)
                    .SetEase(GlobalGameManager.Instance.HappinessAnimationSettings_.AnimationCurve)
                    .OnStart(() =>
                    {
                        StartCoroutine(FadeImage(true, duration, rt));
                        StartCoroutine(FadeImage(false, duration, rt));
                    })
                    .OnUpdate(() =>
                    {
                        if (RestaurantId != GlobalGameManager.Instance.CurrentSubSceneIndex)
                        {
                            rt.DOComplete(false);
                            return;
                        }
                    })
                    .OnComplete(() =>
                    {
                        // The gem amount is rolled here on arrival, between the configured bounds.
                        ConsumablesGM.GemsCount += hardCurrencyAmount;

                        ScaleScoreOfHappiness(GlobalGameManager.Instance.HardCurrencyScoreText);

                        Destroy(image);
                    });
            }

            #endregion
        }

        private void RateRestaurant()
        {
            var startValue = 0f;

            // SetSpeedBased turns the 3 into a speed of three units per second, so 4.5 stars fill
            // in 1.5 seconds while StarManager.ActiveStars follows startValue.
            DOTween.To(() => startValue, value => startValue = value, CalcStarCount(), 3f)
                .SetSpeedBased()
                .OnStart(() => { _starManagerGameObject.SetActive(true); })
                .OnUpdate(() => { _starManager.ActiveStars = startValue; })
                .OnComplete(() =>
                {
                    // The nested StaticInvoke calls, passed 0.5 and 1.5, defer the rewards. After
                    // that the stars are hidden and LateUpdateDisabled, which Eating set, is
                    // cleared.
                    CustomInvoke.StaticInvoke(() =>
                    {
                        CustomInvoke.StaticInvoke(() =>
                        {
                            HappinessAddedAnimation();
                            CurrencyAddedAnimation(true);
                            // Gems are paid only if StartHappinessDecrease received a successful
                            // bonus roll.
                            if (_withHardCurrency)
                                CurrencyAddedAnimation(false);

                            _starManagerGameObject.SetActive(false);
                            LateUpdateDisabled = false;
                        }, 1.5f);
                    }, 0.5f);
                });
        }

        #endregion

        #region Interaction

        public void OnPointerClick(PointerEventData eventData)
        {
            // Taps count only while the patience bar runs; after the customer is served or leaves,
            // Eating returns at its Enabled guard.
            if (HappinessTweenerLaunched)
            {
                Eating();
            }
        }

        #endregion



        protected override void Start()
        {
            // Throws unless Initialize ran first, so whatever creates the customer must call
            // Initialize before its first Start.
            if (!_initialized) throw new Exception("Object need to be Initialized");

            SetGameObjectAnchorPos();
            _behaviourPath = CreatePath();
            foodIcon.gameObject.SetActive(false);
            StartCoroutine(MoveByPath());
        }

        /// <summary>
        /// Stores the restaurant manager that every item lookup uses, and hides the stars, patience
        /// bar and speech bubble until they are needed.
        /// </summary>
        internal void Initialize(RestaurantGM localgm)
        {
            LocalGm = localgm;
            _initialized = true;
            _starManagerGameObject.SetActive(false);
            _happinessParentGameObject.SetActive(false);
            _dialogWindowGameObject.SetActive(false);
        }
    }
}
