using System;
using UnityEngine;

namespace Assets.Scripts.NPC.NPCFabricAddon
{
    [Serializable]

    /*
     * NpcPrefab class is a class to manage info about all NPCs on scene.
     */
    public class NpcPrefab
    {
        [Tooltip("Put character prefab here.")]
        [SerializeField] 
        internal GameObject CharacterGameObject;
        [Tooltip("This is only chance to spawn exactly this character.")]
        [Range(0,1)]
        [SerializeField]
        internal float CharacterSpawnChance;
    }
}
