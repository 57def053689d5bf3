/*
 * Holds an NPC's RectTransform and behaviour component; subclasses hide SelfBehaviour with typed
 * fields.
 */
using UnityEngine;

namespace NPC
{
    public class AddedBehaviourClass
    {
        internal RectTransform SelfRectTransform;
        internal Component SelfBehaviour;
    }
}
