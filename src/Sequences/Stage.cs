/*
 * Groups child Sequence components into one stage that plays them one after another. Awake
 * collects the sequences in hierarchy order and listens to each one's OnComplete. Play starts the
 * first, and CompleteSequence moves to the next unless there is none or it has AutoProgressToThis
 * false, in which case the stage raises OnComplete and ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelmeLin.Platforms;


namespace WelmeLin.Sequences
{
    public class Stage : MonoBehaviour
    {
        public Platform Platform;
        
        public string Name => _name;
        
        public bool AutoProgressToThis = true;
        
        public int _currentSequenceIndex;
        
        [HideInInspector]
        public bool IsActive;
        
        [HideInInspector]
        public bool IsComplete;
        
        [SerializeField]
        private string _name;

        private List<Sequence> _sequences = new List<Sequence>();

        public event System.Action<Stage> OnComplete;

        private void Awake()
        {
            _sequences = GetComponentsInChildren<Sequence>().ToList();

            foreach (var sequence in _sequences)
            {
                sequence.OnComplete += CompleteSequence;
            }
        }

        private void OnValidate()
        {
            if (AutoProgressToThis)
            {
                gameObject.name = $"{gameObject.transform.GetSiblingIndex() + 1} - {_name}";
            }
            else
            {
                gameObject.name = $"[Unsequenced] - {_name}";
            }
        }

        public void Play()
        {
            IsActive = true;

            // Needs at least one child Sequence, or indexing throws.
            StartSequence(0);
        }

        public void StartSequence(int index)
        {
            _currentSequenceIndex = index;
            _sequences[index].Play();
        }

        private void Update()
        {
            // DEBUG - Skip the current sequence on backquote+P
            if (IsActive && !IsComplete && Input.GetKeyDown(KeyCode.P) && Input.GetKey(KeyCode.BackQuote))
            {
                _sequences[_currentSequenceIndex].Skip();
            }
        }

        public void CompleteSequence(Sequence sequence)
        {
            // i stays 0 for the last sequence, and 0 then means no next sequence, since index 0
            // can never follow another; with three sequences, finishing index 1 starts index 2,
            // while finishing index 2 completes the stage.
            var i = 0;
            var index = _sequences.IndexOf(sequence);
            var isLast = index == _sequences.Count - 1;

            if (!isLast)
            {
                i = index + 1;
            }

            // A next sequence with AutoProgressToThis false ends the stage here, so it and any
            // later sequences are not played by this method.
            if (i != 0 && _sequences[i].AutoProgressToThis)
            {
                StartSequence(i);
            }
            else
            {
                // OnComplete is raised before the flags change, so listeners still see the stage
                // as active and not complete.
                if (OnComplete != null)
                {
                    OnComplete.Invoke(this);
                }

                IsComplete = true;
                IsActive = false;
            }
        }
    }
}
