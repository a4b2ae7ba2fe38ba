/*
 * Tracks per-topic completion flags in a static dictionary, so every instance and every caller
 * reads and writes the same shared state.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.Utils;

namespace WelmeLin.Database
{
    public class UserTopicDataManager : Singleton<UserTopicDataManager>
    {
        public static Dictionary<string, bool> TopicCompletionStatuses = new Dictionary<string, bool>();

        public static bool HasSeenFinishScene = false;


        /// <summary>
        /// Adds the topic on first use and overwrites it afterwards, so repeated calls with the
        /// same id never throw on a duplicate key.
        /// </summary>
        public void SetTopicCompletionStatus(string topicId, bool status)
        {
            if (TopicCompletionStatuses.ContainsKey(topicId))
            {
                TopicCompletionStatuses[topicId] = status;
            }
            else
            {
                TopicCompletionStatuses.Add(topicId, status);
            }
        }

        /// <summary>
        /// Topics never set read as not completed.
        /// </summary>
        public bool GetTopicCompletionStatus(string topicId)
        {
            if (!TopicCompletionStatuses.ContainsKey(topicId))
            {
                return false;
            }

            return TopicCompletionStatuses[topicId];
        }
    }
}
