/*
 * Save data for quest progress. Serialize records the completed quest IDs and, for each active
 * quest, its ID plus the JSON of its state machine, then converts itself to JSON with JsonUtility;
 * Deserialize reads that back. The list properties map the stored IDs to quest assets that are
 * loaded once from Resources. Quests keeps the order of the stored active data, so index i there
 * matches GetSerializedQuestData(i).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuestSystem
{
    [Serializable]
    public class QuestHolderSerializedData
    {
        /// <summary>
        /// Static, so JsonUtility leaves it out of the JSON; it is filled on first access and
        /// shared by every instance.
        /// </summary>
        static QuestStateMachine[] availableQuests;

        public static QuestStateMachine[] AvailableQuests
        {
            get
            {
                if(availableQuests == null)
                {
                    GC.Collect();
                    availableQuests = Resources.LoadAll<QuestStateMachine>("Quests");
                }

                return availableQuests;
            }
        }

        [SerializeField]
        List<string> completedQuestsIds = new List<string>();

        [SerializeField]
        List<ActiveQuestData> activeQuestsData = new List<ActiveQuestData>();

        public List<QuestStateMachine> CompletedQuests
        {
            get
            {
                var completedQuests = new List<QuestStateMachine>();

                // The result follows the order of the loaded assets, not the order of the stored
                // IDs, and IDs with no matching asset are dropped.
                var quests = Array.FindAll(AvailableQuests, x=> completedQuestsIds.Contains(x.QuestId));

                completedQuests.AddRange(quests);

                return completedQuests;
            }
        }

        public List<QuestStateMachine> Quests
        {
            get
            {
                var quests = new List<QuestStateMachine>();

                // An active ID with no matching asset gives a null entry instead of being skipped,
                // so index positions still line up.
                quests.AddRange(activeQuestsData.ConvertAll(y => Array.Find(AvailableQuests, x => x.QuestId == y.questID)));

                return quests;
            }
        }

        public string Serialize(List<KeyValuePair<QuestStateMachine, QuestStateMachine>> questsList, List<QuestStateMachine> completedQuestsList)
        {
            completedQuestsIds.Clear();
            activeQuestsData.Clear();

            completedQuestsIds.AddRange(completedQuestsList.ConvertAll(x=>x.QuestId));

            for (int i = 0; i < questsList.Count; i++)
            {
                var pair = questsList[i];
                activeQuestsData.Add(new ActiveQuestData(){ questID = pair.Key.QuestId, serializedQuestState = pair.Value.ToJson() });
            }

            return JsonUtility.ToJson(this);
        }

        public string GetSerializedQuestData(int index)
        {
            return activeQuestsData[index].serializedQuestState;
        }

        public static QuestHolderSerializedData Deserialize(string value)
        {
            var data = JsonUtility.FromJson<QuestHolderSerializedData>(value);

            return data;
        }
    }
}
