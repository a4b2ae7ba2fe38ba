/*
 * Sequence step that enables or disables every listed Collider to one serialized state and then
 * finishes at once. Skipping applies the same state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/GameObjects/Toggle Colliders")]
    public class ToggleColliders : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<Collider> _colliders = new List<Collider>();

        public override void InternalPlay()
        {
            foreach (var collider in _colliders)
            {
                // Only the Collider component is switched; its GameObject and other components are
                // left as they are.
                collider.enabled = _state;
            }
            
            Finish();
        }

        public override void Skip()
        {
            foreach (var collider in _colliders)
            {
                collider.enabled = _state;
            }
            
            Finish();
        }
    }
}
