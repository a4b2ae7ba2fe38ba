/*
 * Starts another sequence and finishes this step straight away without waiting for it; Skip skips
 * that sequence instead.
 */
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Sequences/Start Sequence")]
    public class StartSequence : SequenceAction
    {
        [SerializeField] private Sequence _sequence;

        public override void InternalPlay()
        {
            _sequence.Play();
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
            // Once this step has finished, Skip does nothing, so a sequence already started during
            // play is not also skipped.
            if(IsFinished)
                return;
            
            _sequence.Skip();
            Finish();
        }
    }
}
