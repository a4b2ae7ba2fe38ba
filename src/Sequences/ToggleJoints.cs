/*
 * Sequence step that sets the enabled flag of every listed MovableJoint to one serialized value
 * and then finishes at once. Skipping applies the same value.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.FirstAid;
using WelmeLin.Utils;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Toggle Joints")]
    public class ToggleJoints : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<MovableJoint> _movableJoints = new List<MovableJoint>();

        public override void InternalPlay()
        {
            // Only the components' enabled flags change; their GameObjects stay as they are.
            foreach (var joint in _movableJoints)
            {
                joint.enabled = _state;
            }

            Finish();
        }

        public override void Skip()
        {
            foreach (var joint in _movableJoints)
            {
                joint.enabled = _state;
            }

            Finish();
        }
    }
}
