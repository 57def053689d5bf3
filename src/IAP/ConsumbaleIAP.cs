/*
 * ScriptableObject asset pairing a consumable purchase size with its gem reward and per-platform
 * store product ids.
 */
using UnityEngine;

namespace IAP
{
    [CreateAssetMenu(fileName = "ConsumbaleIAP_", menuName = "IAP", order = 1)]
    public class ConsumbaleIAP : ScriptableObject
    {
        public IAPSize IAPSize;
        public double GemCount;
        public string AndroidId = string.Empty;
        public string IOSId = string.Empty;
    }
}
