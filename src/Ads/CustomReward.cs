/*
 * Asset pairing a reward Type with an Amount, created from the Reward menu.
 */
using UnityEngine;

namespace Ads
{
    [CreateAssetMenu(fileName = "Reward_", menuName = "Reward", order = 0)]
    public class CustomReward : ScriptableObject
    {
        public Type   Type;
        public double Amount;
    }
}
