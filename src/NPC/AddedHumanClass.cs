/*
 * Pairs a customer's RectTransform and HumanBehaviour with its RestaurantGM, so the entry can
 * remove itself from HumanStructList once the customer is gone.
 */
using Assets.Scripts;
using Assets.Scripts.NPC;
using UnityEngine;

namespace NPC
{
    public class AddedHumanClass : AddedBehaviourClass
    {
        /// <summary>
        /// Hiding with new leaves the base SelfBehaviour unassigned here.
        /// </summary>
        internal new HumanBehaviour SelfBehaviour;
        private readonly RestaurantGM _localGm;

        internal AddedHumanClass(RectTransform rectTransform, HumanBehaviour humanBehaviour, RestaurantGM localGm)
        {
            SelfRectTransform = rectTransform;
            SelfBehaviour = humanBehaviour;
            _localGm = localGm;
        }

        internal bool InspectSelf()
        {
            // Unity's null check also treats destroyed objects as null.
            if (SelfBehaviour != null) return false;
            _localGm.HumanStructList.Remove(this);
            return true;
        }
    }
}
