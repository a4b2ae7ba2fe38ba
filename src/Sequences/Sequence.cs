/*
 * Runs a group of child SequenceAction components as one step. Awake keeps only the actions for
 * the current platform or for All, and points each one back at this sequence. Play starts every
 * kept action as a coroutine, and CheckCompletion decides when the step is done, waiting on OnEnd
 * actions only. On completion each action gets OnSequenceFinished, OnComplete listeners are told,
 * and the sequence becomes inactive, marked complete unless it is redoable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelmeLin.Logs;
using WelmeLin.Platforms;


namespace WelmeLin.Sequences
{
    public class Sequence : MonoBehaviour
    {
        public bool AutoProgressToThis = true;
        /// <summary>
        /// When true, completion leaves IsComplete false, so Skip still acts on the sequence
        /// afterwards.
        /// </summary>
        public bool IsRedoable;
        
        [HideInInspector]
        public bool IsActive;
        
        [HideInInspector]
        public bool IsComplete;

        [SerializeField]
        private string _name;

        private List<SequenceAction> _sequenceActions = new List<SequenceAction>();

        public virtual void Awake()
        {
            var currentPlatform = PlatformManager.IsVr ? Platform.VR : Platform.PC;
            
            // Actions for the other platform are dropped here, so Play, Stop, Undo, Skip and
            // completion never see them; on VR, a PC action is left out while VR and All actions
            // stay.
            _sequenceActions = GetComponentsInChildren<SequenceAction>()
                .Where(s => s.Platform == currentPlatform || s.Platform == Platform.All)
                .ToList();
            
            foreach (var sequenceAction in _sequenceActions)
            {
                sequenceAction.Sequence = this;
            }
        }

        public event System.Action<Sequence> OnComplete;

        public virtual void OnValidate()
        {
            // Names the object by its 1-based sibling position, so the third child with _name
            // Intro becomes "3 - Intro".
            gameObject.name = $"{gameObject.transform.GetSiblingIndex() + 1} - {_name}";
        }

        public virtual void Play()
        {
            LogManager.Log($"Playing sequence {_name}...");
            
            IsActive = true;

            foreach (var sequenceAction in _sequenceActions)
            {
                StartCoroutine(sequenceAction.Play());
            }

            // With no actions there is nothing left to finish, so completion is checked at once
            // and an empty sequence completes inside Play.
            if (_sequenceActions.Count == 0)
            {
                CheckCompletion();
            }
        }

        public virtual void Stop()
        {
            LogManager.Log($"Stopping sequence {_name}");
            
            foreach (var sequenceAction in _sequenceActions)
            {
                sequenceAction.Stop();
            }
        }

        public virtual void Undo()
        {
            LogManager.Log($"Undoing sequence {_name}");
            
            foreach (var sequenceAction in _sequenceActions)
            {
                sequenceAction.Undo();
            }
        }
        
        /// <summary>
        /// Does nothing while any OnEnd action is unfinished; with no OnEnd actions it completes on
        /// the first call, and every call that passes runs the whole completion again.
        /// </summary>
        public virtual void CheckCompletion()
        {
            var allEndsFinished = true;

            foreach (var sequenceAction in _sequenceActions)
            {
                if (sequenceAction.Trigger == SequenceAction.TriggerType.OnEnd && !sequenceAction.IsFinished)
                {
                    allEndsFinished = false;
                    break;
                }
            }

            if (allEndsFinished)
            {
                LogManager.Log($"Completed sequence {_name}");
                
                foreach (var sequenceAction in _sequenceActions)
                {
                    sequenceAction.OnSequenceFinished();
                }

                if (OnComplete != null)
                {
                    OnComplete.Invoke(this);
                }
                
                if (!IsRedoable)
                {
                    IsComplete = true;
                }
                
                IsActive = false;
            }
        }

        public void Skip()
        {
            if (IsComplete)
            {
                return;
            }

            LogManager.Log($"Skipping sequence {_name}...");
            
            // OnStart actions go first in rising Delay order, then OnEnd actions in list order, so
            // Delays 2, 0, 1 are skipped as 0, 1, 2; actions with any other trigger are not
            // skipped.
            var startActions = _sequenceActions
                .Where(s => s.Trigger == SequenceAction.TriggerType.OnStart)
                .OrderBy(s => s.Delay)
                .ToList();
            
            var endActions = _sequenceActions
                .Where(s => s.Trigger == SequenceAction.TriggerType.OnEnd)
                .ToList();
            
            startActions.AddRange(endActions);
            
            foreach (var sequenceAction in startActions)
            {
                if (sequenceAction.IsFinished)
                {
                    continue;
                }

                sequenceAction.Skip();
            }
        }
    }
}
