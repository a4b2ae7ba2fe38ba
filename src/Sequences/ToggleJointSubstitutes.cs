/*
 * Sequence step that sets the enabled flag of every listed MovableJointSubstitute to one
 * serialized value and then finishes at once. Skipping applies the same value.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.FirstAid;
using WelmeLin.Utils;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Toggle Joint Substitutes")]
    public class ToggleJointSubstitutes : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<MovableJointSubstitute> _movableJointSubstitutes = new List<MovableJointSubstitute>();

        public override void InternalPlay()
        {
            // An empty list changes nothing, but the step still finishes.
            foreach (var joint in _movableJointSubstitutes)
            {
                joint.enabled = _state;
            }

            Finish();
        }

        public override void Skip()
        {
            foreach (var joint in _movableJointSubstitutes)
            {
                joint.enabled = _state;
            }

            Finish();
        }
    }
}
