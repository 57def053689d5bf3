/*
 * Pairs a thief's RectTransform and ThiefBehaviour with its RestaurantGM, so the entry can remove
 * itself from ThiefStructList once the thief is gone.
 */
using Assets.Scripts;
using UnityEngine;

namespace NPC
{
    public class AddedThiefClass : AddedBehaviourClass
    {
        /// <summary>
        /// Hiding with new leaves the base SelfBehaviour unassigned.
        /// </summary>
        internal new ThiefBehaviour SelfBehaviour;
        private readonly RestaurantGM _localGm;

        internal AddedThiefClass(RectTransform rectTransform, ThiefBehaviour thiefBehaviour, RestaurantGM localGm)
        {
            SelfRectTransform = rectTransform;
            SelfBehaviour = thiefBehaviour;
            _localGm = localGm;
        }

        internal bool InspectSelf()
        {
            // Destroyed objects also count as null here.
            if (SelfBehaviour != null) return false;
            _localGm.ThiefStructList.Remove(this);
            return true;
        }
    }
}
