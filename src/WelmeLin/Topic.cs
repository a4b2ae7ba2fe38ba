/*
 * Describes one selectable topic by name and scene, with unlock and completion flags set from
 * outside, and raises OnSelectedEvent when SelectTopic is called so a listener such as
 * TopicsManager can load its scene.
 */
using UnityEngine;
using WelmeLin.InteractiveObjects;


namespace WelmeLin.WelmeLin
{
    public interface ITopic
    {
        string TopicName { get; }
        
        string SceneName { get; }
        
        bool IsUnlocked { get; }
        
        bool IsCompleted { get; }
    }
    
    public class Topic : MonoBehaviour, ITopic
    {
        [SerializeField]
        private string _topicId;
        
        [SerializeField]
        private string _topicName;

        [SerializeField]
        private string _sceneName;

        public string TopicName  => _topicName;

        public string SceneName => _sceneName;

        /// <summary>
        /// SelectTopic does not read IsUnlocked or IsCompleted; the event is raised either way.
        /// </summary>
        public bool IsUnlocked { get; set; }

        public bool IsCompleted { get; set; }

        public event System.Action<Topic> OnSelectedEvent;

        public void SelectTopic(InteractiveAnchor anchor)
        {
            if (OnSelectedEvent != null)
            {
                OnSelectedEvent.Invoke(this);
            }
        }
    }
}
