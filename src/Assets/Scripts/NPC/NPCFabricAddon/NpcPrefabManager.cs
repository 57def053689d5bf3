using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC.NPCFabricAddon
{
    /*
     * NpcPrefabManager MonoBehaviour is a class to manage all existing NPCs.
     */
    public class NpcPrefabManager : MonoBehaviour
    {
        [Tooltip("List of the customers NPC.")]
        [SerializeField]
        private List<NpcPrefab> _customersPrefabArray;
        [Tooltip("List of the thieves NPC.")]
        [SerializeField]
        private List<NpcPrefab> _thievesPrefabArray;

        // Getter for a customer GameObject
        internal GameObject RandomCustomerGameObject
        {
            get
            {
                return GetListItemWithCumulativeRandom(_customersPrefabArray);
            }
        }
        
        // Getter for a thief GameObject
        internal GameObject RandomThiefGameObject
        {
            get
            {
                return GetListItemWithCumulativeRandom(_thievesPrefabArray);
            }
        }
        
        // Returns random item from list by spawnchance parameters as percentage factors.
        private static GameObject GetListItemWithCumulativeRandom(List<NpcPrefab> target)
        {
            float rng = UnityEngine.Random.value;
            float sum = 0f;
            GameObject chosen = null;
            foreach (var npc in target)
            {
                sum += npc.CharacterSpawnChance;
                if (rng < sum)
                {
                    chosen = npc.CharacterGameObject;
                    break;

                }
            }
            return chosen;
        }
    }
}
