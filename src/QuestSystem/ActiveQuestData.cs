/*
 * Serializable record pairing an active quest's ID with its state JSON.
 */
using System;
using UnityEngine;

namespace QuestSystem
{
    [Serializable]
    public class ActiveQuestData
    {
        [SerializeField]
        public string questID;

        [SerializeField]
        public string serializedQuestState;
    }
}
