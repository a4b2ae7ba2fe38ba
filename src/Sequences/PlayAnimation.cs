/*
 * Plays or stops a legacy Animation component and finishes the step at once, without waiting for
 * the clip to end. When _play is set and a clip is assigned, that clip replaces the component's
 * current clip before playing. Skip only finishes.
 */
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Animation/Play Animation")]
    public class PlayAnimation : SequenceAction
    {
        [SerializeField] private bool _play = true;
        [SerializeField] private Animation _animation;
        [SerializeField] private AnimationClip _clip;

        public override void InternalPlay()
        {
            if (_play)
            {
                if (_clip != null)
                    _animation.clip = _clip;
                _animation.Play();
            }
            else
            {
                _animation.Stop();
            }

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
