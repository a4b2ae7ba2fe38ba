/*
 * Sequence step that sets the enabled flag of every listed MovableBlendshape to one serialized
 * value and then finishes at once. Playing and skipping do the same thing.
 */
using WelmeLin.FirstAid;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Toggle Blendshapes")]
    public class ToggleBlendshape : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<MovableBlendshape> _movableBlendshapes = new List<MovableBlendshape>();

        public override void InternalPlay()
        {
            // An empty list changes nothing, but the step still finishes.
            foreach (var blendshape in _movableBlendshapes)
            {
                blendshape.enabled = _state;
            }

            Finish();
        }

        public override void Skip()
        {
            foreach (var blendshape in _movableBlendshapes)
            {
                blendshape.enabled = _state;
            }

            Finish();
        }
    }
}
