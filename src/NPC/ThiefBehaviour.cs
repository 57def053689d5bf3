/*
 * Drives a thief NPC that walks in, drains the player's money over time and can be clicked to
 * catch it. NPCFabric calls Initialize first, which fixes the amount as a percentage of current
 * dollars and sets ThiefPresent. Start then places the thief off-screen and walks the shared path.
 * At the first stop a DOTween counts the amount down and takes money as it goes. A click during
 * the theft sets the caught flag and clears Enabled, so the tween's kill handler refunds part of
 * the take and the base class walks the thief out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Audio;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

namespace NPC
{
    public sealed class ThiefBehaviour : NpcBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Set by Initialize; Start throws while it is false.
        /// </summary>
        bool _initialized;
        /// <summary>
        /// Percent values, divided by 100 in Initialize.
        /// </summary>
        [SerializeField, Tooltip("Minimum and maximum percent from whole money count to steal")]
        Vector2 _moneyStealPercentLimit;
        /// <summary>
        /// Integer percent of the stolen sum returned on capture, e.g. 40 with 250 stolen returns
        /// 100.
        /// </summary>
        [SerializeField, Tooltip("Percent of money that thief will return when you find him")]
        int _refundMoneyPercent;
        [SerializeField, Tooltip("Enables and disables while behaviour in process")]
        GameObject _stealedMoneyParentGameObject;
        [SerializeField, Tooltip("Linearly decreases with the waiting time. Reaching the zero activates the leaving trigger")]
        Image _stealedMoneyImage;
        [SerializeField, Tooltip("Image of this behaviour. We need this field to disable raycast target after there is no need in that.")]
        Image _selfImage;
        [Tooltip("Moving destionation for now(MoveTo method)")]
        List<Vector3> _behaviourPath;
        /// <summary>
        /// Set when the steal tween starts; it gates both click capture and a new theft at later
        /// stops.
        /// </summary>
        internal bool ThiefTweenerLaunched;
        [SerializeField]
        GameObject _dialogWindowGameObject;
        [SerializeField]
        TextMeshProUGUI _dialogWindowTextMeshProUgui;
        /// <summary>
        /// Set only by Eating; decides in OnKill whether a refund is paid.
        /// </summary>
        bool _thiefCaught;
        /// <summary>
        /// Amount still to steal; the tween counts it down to 0.
        /// </summary>
        int _moneyToSteal;
        Tweener _localtweener;
        protected override void SetGameObjectAnchorPos()
        {
            float xPos = GetXPositionOutsideOfParent();
            NpcTransform.anchoredPosition = new Vector2(xPos, NpcTransform.anchoredPosition.y);
        }

        void StartMoneyStealing(float duration, Action onComplete)
        {
            var originalValue = _moneyToSteal;
            int stolenMoneyCount = 0;
            int lastValue = 0;
            // The fill drains on its own tween over the same duration and is not killed with the
            // money tween.
            DOTween.To(() => _stealedMoneyImage.fillAmount, value => _stealedMoneyImage.fillAmount = value, 0f, duration);
            // Each update, stolen so far is original minus remaining, and only the growth since
            // the last update is taken, e.g. from 500, remaining 250 then 200 takes 250 and then
            // 50.
            _localtweener = DOTween.To(() => _moneyToSteal, value => _moneyToSteal = value, 0, duration).
                OnStart(() =>
                {
                    ThiefTweenerLaunched = true;
                    _dialogWindowGameObject.SetActive(true);
                    _stealedMoneyParentGameObject.SetActive(true);
                    // Enables clicks on the thief only while it steals.
                    _selfImage.raycastTarget = true;
                })
                .OnUpdate(() =>
                {

                    // Disables tween when the NPC is disabled
                    if (!Enabled)
                    {
                        _localtweener.Kill();
                    }
                    // An empty wallet ends the theft without setting the caught flag, so no refund
                    // is paid.
                    if(ConsumablesGM.DollarsCount <= 0)
                    {
                        Enabled = false;
                        _localtweener.Kill();
                        return;
                    }
                    GlobalGameManager.Instance.IsSomeThiefStolenMoneyNow = true;
                    _dialogWindowTextMeshProUgui.text = $"{originalValue - _moneyToSteal} $" + '\n' + "STOLEN ";
                    stolenMoneyCount = originalValue - _moneyToSteal;
                    ConsumablesGM.DollarsCount -= stolenMoneyCount - lastValue;
                    lastValue = stolenMoneyCount;
                })
                .OnKill(() =>
                {
                    // DOTween also kills finished tweens, so this cleanup runs after a capture, an
                    // empty wallet or a normal finish.
                    _selfImage.raycastTarget = false;
                    _dialogWindowGameObject.SetActive(false);
                    _stealedMoneyParentGameObject.SetActive(false);
                    GlobalGameManager.Instance.IsSomeThiefStolenMoneyNow = false;

                    if (_thiefCaught)
                    {
                        ConsumablesGM.DollarsCount += stolenMoneyCount * _refundMoneyPercent / 100;
                    }

                    if (GlobalGameManager.Instance.CurrentRestaurant.ThiefPresent == true)
                    {
                        AudioPlayer.Instance.PlaySFXCatchThief();
                    };

                    _moneyToSteal = 0;
                    
                })
                .OnComplete(onComplete.Invoke);
        }

        protected override IEnumerator MoveByPath()
        {
            foreach (Vector3 objVector3 in _behaviourPath)
            {
                if (!Enabled)
                    break;

                MoveTo(objVector3);
                yield return new WaitUntil(() => !IsMoving);

                // Only the first stop starts a theft.
                if (!ThiefTweenerLaunched)
                {
                    // When the theft finishes, clearing Enabled lets LateUpdate lead the thief
                    // out.
                    StartMoneyStealing(_waitTime, () => Enabled = false);
                }
                yield return new WaitForSeconds(_waitTime);
            }
        }

        internal void Eating()
        {
            // Ignored once the thief is already leaving.
            if (!Enabled) return;
            _thiefCaught = true;
            Enabled = false;
            // Stops the current walk. The steal tween sees Enabled false on its next update and
            // kills itself, so OnKill pays the refund.
            PathTweener.Kill();
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks count only after stealing has begun.
            if (ThiefTweenerLaunched)
            {
                Eating();
            }
        }

        protected override void Start()
        {
            if (_initialized == false)
                throw new Exception("Object need to be Initialized");

            // An amount truncated to 0 removes the thief at once and clears the presence flag.
            if (_moneyToSteal == 0)
            {
                Enabled = false;
                LocalGm.ThiefPresent = false;
                DestoySelf();
                return;
            }

            SetGameObjectAnchorPos();
            _behaviourPath = CreatePath();
            StartCoroutine(MoveByPath());
        }
        
        /// <summary>
        /// Initializes GameObject before start. Also makes method Start run without errors.
        /// </summary>
        /// <param name="localgm">RestaurantGM.cs.This is the game manager, 
        /// and if _initialized == false the next object will throw error at start.</param>
        internal void Initialize(RestaurantGM localgm)
        {
            _initialized = true;
            // Truncated to int, e.g. 5000 dollars at 8 percent gives 400.
            _moneyToSteal = (int)(ConsumablesGM.DollarsCount * Random.Range(_moneyStealPercentLimit.x, _moneyStealPercentLimit.y) / 100);
            LocalGm = localgm;
            // Blocks further thief spawns until OnDisable or Start's zero-amount branch clears it.
            LocalGm.ThiefPresent = true;
            _stealedMoneyParentGameObject.SetActive(false);
            _dialogWindowGameObject.SetActive(false);
        }

        void OnDisable()
        {
            LocalGm.ThiefPresent = false;
        }
    }
}
