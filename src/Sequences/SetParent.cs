/*
 * Reparents every transform in the list under one new parent and finishes the step at once; Skip
 * does the same. SetParent is called with its default argument, so each transform keeps its world
 * position, rotation and scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Transform/Set Parent")]
    public class SetParent : SequenceAction
    {
        [SerializeField] private Transform _newParent;
        [SerializeField] private List<Transform> _transforms = new List<Transform>();

        public override void InternalPlay()
        {
            foreach (var transform in _transforms)
            {
                // A null _newParent moves the transforms to the scene root.
                transform.SetParent(_newParent);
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
            foreach (var transform in _transforms)
            {
                transform.SetParent(_newParent);
            }

            Finish();
        }
    }
}
