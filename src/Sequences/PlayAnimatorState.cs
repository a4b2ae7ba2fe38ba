/*
 * Sends an Animator straight to the named state with Animator.Play and finishes the step in the
 * same call; Skip finishes without touching the Animator.
 */
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Animation/Play Animator State")]
    public class PlayAnimatorState : SequenceAction
    {
        [SerializeField] private Animator _animationController;
        [SerializeField] private string _animationStateName;

        public override void InternalPlay()
        {
            _animationController.Play(_animationStateName);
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
            Finish();
        }
    }
}
