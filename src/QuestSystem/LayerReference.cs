/*
 * Serializable, read-only pair of a quest ID and a layer name, set only through the constructor.
 */
using System;
using UnityEngine;

namespace QuestSystem
{
    [Serializable]
    public class LayerReference
    {
        [SerializeField]
        private string questId;
        public string QuestId { get { return questId; } }

        [SerializeField]
        private string layerName;
        public string LayerName { get { return layerName; } }

        public LayerReference(string questID, string layerName)
        {
            questId = questID;
            this.layerName = layerName;
        }
    }
}
