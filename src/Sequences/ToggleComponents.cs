/*
 * Sequence step that enables or disables every listed script component to one serialized state and
 * then finishes at once. Skipping applies the same state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/GameObjects/Toggle Components")]
    public class ToggleComponents : SequenceAction
    {
        [SerializeField] private bool _state;
        /// <summary>
        /// The list is typed as MonoBehaviour, so built-in components such as colliders or
        /// renderers cannot be listed here.
        /// </summary>
        [SerializeField] private List<MonoBehaviour> _components = new List<MonoBehaviour>();

        public override void InternalPlay()
        {
            foreach (var component in _components)
            {
                component.enabled = _state;
            }
            
            Finish();
        }

        public override void Skip()
        {
            foreach (var component in _components)
            {
                component.enabled = _state;
            }
            
            Finish();
        }
    }
}
