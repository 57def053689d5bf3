/*
 * Shared movement for UI-based NPCs. On enable it finds its animator and parent rect and picks a
 * random speed. Subclasses place the NPC, build a route with CreatePath and walk it with MoveTo
 * inside their MoveByPath coroutine. MoveTo runs a speed-based DOTween on the anchored position,
 * turns the sprite toward the target and switches the walk and idle triggers, with IsMoving
 * marking a tween in progress. Clearing Enabled hands control to LateUpdate, which kills the
 * current tween once, walks the NPC off a random side of its parent and destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Random = UnityEngine.Random;

namespace NPC
{
    public abstract class NpcBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Checked every LateUpdate; the exit walk starts only after at least one MoveTo has set
        /// PathTweener.
        /// </summary>
        [SerializeField, Tooltip("If not Enabled, this GameObject will be Destroyed in LateUpdate")]
        internal bool Enabled;
        [SerializeField, Tooltip("Base moving DOTWEEN speed")]
        protected Vector2 NpcSpeed;
        [SerializeField, Tooltip("Self Transfrorm")]
        protected RectTransform NpcTransform;
        [Tooltip("Parent RectTransform of this GameObject")]
        protected RectTransform ParentRectTransform;
        [Tooltip("Is true if any tweener currently running")]
        protected bool IsMoving;
        [SerializeField, Tooltip("This value is that how much seconds Thief will wait untill he leaves the area")]
        protected int _waitTime;
        /// <summary>
        /// Fractions of the parent's width (0 to 1) that every path x must stay within.
        /// </summary>
        [SerializeField, Tooltip("Minimum and maximum percent between destination that Customer will stop and post a order")]
        private Vector2 _stoppingBoundsX;
        [SerializeField, Tooltip("Minimum and the maximum count of those moves")]
        private Vector2 _nearbyMovesWhileWaitingCount;
        [SerializeField, Tooltip("Minimum and the maximum destance of nearby moves from stop position;")]
        private Vector2 _nearbyMovesDistancePercentage;
        [SerializeField] 
        protected GameObject _animation;

        protected int idleHash = Animator.StringToHash("Idle");
        protected int eatHash = Animator.StringToHash("Eat");
        int walkHash = Animator.StringToHash("Walk");
        protected float MovesCount;

        protected RestaurantGM LocalGm;

        protected bool LateUpdateDisabled;

        protected Tweener PathTweener;
        private float _npcSpeed;
        protected Animator anim;

        #region VirtualMethods

        protected abstract void Start();
        protected abstract void SetGameObjectAnchorPos();
        protected abstract IEnumerator MoveByPath();
        #endregion

        protected void OnEnable()
        {
            // Needs _animation to carry an Animator and the parent to have a RectTransform.
            anim = _animation.gameObject.GetComponent<Animator>();
            ParentRectTransform = transform.parent.GetComponent<RectTransform>();
            // Random of npc speed from the boundaries
            _npcSpeed = Random.Range(NpcSpeed.x, NpcSpeed.y);
        }
        protected List<Vector3> CreatePath()
        {
            // Reseeds Unity's shared random state from a new GUID hash, which affects every later
            // Random call, not only this path.
            Random.InitState(System.Guid.NewGuid().GetHashCode());
            // First stop: a fraction of the parent's width, shifted so that 0 is the parent's
            // centre, e.g. width 1000 and 0.3 give x -200; y stays on the NPC's current row.
            List<Vector3> path = new List<Vector3>
            {
                new Vector3(
                    ParentRectTransform.rect.width * Random.Range(_stoppingBoundsX.x, _stoppingBoundsX.y) -
                    ParentRectTransform.rect.width / 2,
                    NpcTransform.anchoredPosition.y)
            };

            // Float count; the loop adds points while i < MovesCount, e.g. 3.4 runs indices 1 to
            // 3, giving 3 extra points and 4 in all.
            MovesCount = Random.Range(_nearbyMovesWhileWaitingCount.x, _nearbyMovesWhileWaitingCount.y);

            for (int i = 1; i < MovesCount; i++)
            {
                // Random sign sends each step left or right of the previous point.
                int k = Random.value > 0.5f ? 1 : -1;

                Vector2 targetRandomPosition = new Vector2(
                    path[i - 1].x + Random.Range(
                        ParentRectTransform.rect.width * _nearbyMovesDistancePercentage.x,
                        ParentRectTransform.rect.width * _nearbyMovesDistancePercentage.y) * k,
                    NpcTransform.anchoredPosition.y);

                // A point outside the stopping bounds is dropped and i-- retries the same index,
                // so every kept point lies within the bounds.
                if (targetRandomPosition.x < ParentRectTransform.rect.width * _stoppingBoundsX.x - ParentRectTransform.rect.width / 2 ||
                    targetRandomPosition.x > ParentRectTransform.rect.width * _stoppingBoundsX.y - ParentRectTransform.rect.width / 2)
                {
                    i--;
                }
                else
                {
                    path.Add(targetRandomPosition);
                }
            }
            return path;
        }

        /// <summary>
        /// Sums straight segment lengths in x and y only; returns 0 for fewer than two points.
        /// </summary>
        protected float CalcPathDistance(List<Vector3> pathList)
        {
            float pathDistance = 0f;

            for (int i = 1; i < pathList.Count; i++)
            {
                pathDistance += Vector2.Distance(pathList[i - 1], pathList[i]);
            }

            return pathDistance;
        }

        protected float GetXPositionOutsideOfParent()
        {
            // Picks the left or right edge at even odds, one NPC width beyond the parent.
            return Random.value < 0.5 ? ParentRectTransform.rect.xMin - NpcTransform.rect.width : ParentRectTransform.rect.xMax + NpcTransform.rect.width;
        }
        protected void MoveTo(Vector2 destination, System.Action onCompleteAction = null)
        {
            // Stays true until the tween completes; a killed tween never clears it.
            IsMoving = true;
            
            anim.SetTrigger(walkHash);
            FlipCharacter(destination);

            // Speed-based, so _npcSpeed is units per second and the duration follows the distance;
            // PathTweener keeps only the latest tween.
            PathTweener = NpcTransform
                .DOAnchorPos(destination, _npcSpeed, false)
                .SetSpeedBased()
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    IsMoving = false;
                    anim.SetTrigger(idleHash);
                    onCompleteAction?.Invoke();
                });
            
     
        }

        protected void LateUpdate()
        {
            // Does nothing while Enabled, before any tween exists, or once the exit has begun.
            if (Enabled || PathTweener == null || LateUpdateDisabled)
                return;

            LateUpdateDisabled = true;
            PathTweener.Kill();
            // Keeps subclass coroutines that wait for !IsMoving blocked during the exit.
            IsMoving = true;
            
            MoveTo(new Vector2(GetXPositionOutsideOfParent(),NpcTransform.anchoredPosition.y), DestoySelf);
        }

        protected void DestoySelf()
        {
            // Unity delays Destroy until the end of the frame, so the GM list inspection below
            // still runs while this object exists.
            Destroy(gameObject);
            LocalGm.InspectHumanList();
            LocalGm.InspectThiefList();
        }

        protected void FlipCharacter(Vector3 destination)
        {
            // Mirrors the visual on x when the target lies to the left.
            if (destination.x < NpcTransform.anchoredPosition.x)
            {
                _animation.gameObject.transform.localScale = new Vector3(-1,1,1);
            }
            else
            {
                _animation.gameObject.transform.localScale = new Vector3(1,1,1);
            }
        }
    }
}
