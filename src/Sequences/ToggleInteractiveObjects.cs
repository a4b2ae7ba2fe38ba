/*
 * Sequence step that sets CanSelect on every listed InteractiveObjectProxy to one serialized value
 * and then finishes. Skipping applies the same value.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.InteractiveObjects;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Interactions/Toggle Interactive Objects")]
    public class ToggleInteractiveObjects : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<InteractiveObjectProxy> _interactiveObjectProxies = new List<InteractiveObjectProxy>();

        public override void InternalPlay()
        {
            foreach (var proxy in _interactiveObjectProxies)
            {
                // Only CanSelect changes; the proxy component and its GameObject stay enabled or
                // disabled as they were.
                proxy.CanSelect = _state;
                
            }
            Finish();
        }

        public override void Skip()
        {
            foreach (var proxy in _interactiveObjectProxies)
            {
                proxy.CanSelect = _state;
            }
            Finish();
        }
    }
}
