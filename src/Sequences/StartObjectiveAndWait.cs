/*
 * Starts an objective and keeps the step open until the objective raises its completed event, then
 * unsubscribes and finishes. Skip force-completes the objective instantly and finishes directly.
 */
using WelmeLin.Objectives;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Objectives/Start Objective and Wait")]
    public class StartObjectiveAndWait : SequenceAction
    {
        [SerializeField] private Objective _objective;

        public override void InternalPlay()
        {
            _objective.Begin();
            _objective.CompletedEvent += OnObjectiveCompleted;
        }

        private void OnObjectiveCompleted()
        {
            // Unsubscribing first stops a later completion from calling Finish again.
            _objective.CompletedEvent -= OnObjectiveCompleted;
            Finish();
        }

        public override void Stop()
        {
        }

        public override void Undo()
        {
        }

        public override void Skip()
        {
            _objective.ForceCompleteInstant();
            Finish();
        }
    }
}
