/*
 * Listens to every topic in _allTopics and, when one is selected, plays an optional feedback
 * sequence and loads that topic's scene after _loadDelay seconds. Subscriptions made in Awake are
 * removed in OnDestroy, skipping topics already destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.ApplicationUtils;
using WelmeLin.InteractiveObjects;
using WelmeLin.Logs;
using WelmeLin.Sequences;
using WelmeLin.Utils;


namespace WelmeLin.WelmeLin
{
    public class TopicsManager : Singleton<TopicsManager>
    {
        [SerializeField]
        private Sequence _onSelectTopicSequence;

        [SerializeField]
        private List<Topic> _allTopics = new List<Topic>();

        [SerializeField]
        private float _loadDelay = 2f;

        private void Awake()
        {
            // Only topics listed in _allTopics are heard; any other Topic raises its event with no
            // listener here.
            foreach (var topic in _allTopics)
            {
                topic.OnSelectedEvent += TopicSelected;
            }
        }

        private void OnDestroy()
        {
            foreach (var topic in _allTopics)
            {
                if (topic != null)
                {
                    topic.OnSelectedEvent -= TopicSelected;
                }
            }
        }

        public void TopicSelected(Topic topic)
        {
            LogManager.Log($"Selected topic {topic.TopicName}...");
            
            if (_onSelectTopicSequence != null)
            {
                // Play runs on every selection, even if an earlier selection already started the
                // sequence.
                _onSelectTopicSequence.Play();
            }
            
            // A second selection during the delay replaces the pending scene load, so the last one wins.
            StopAllCoroutines();
            StartCoroutine(DelayedTopicSelected(topic));
        }

        private IEnumerator DelayedTopicSelected(Topic topic)
        {
            // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the load waits.
            yield return new WaitForSeconds(_loadDelay);
            
            LoadTopicScene(topic);
        }

        private void LoadTopicScene(Topic topic)
        {
            // Load scene (fade-in)
            SceneManager.Instance.LoadScene(topic.SceneName, true, false);
        }
    }
}
