/*
 * Sequence step that sets CanPress on every listed InteractiveButtonProxy to one serialized value
 * and then finishes. Skipping applies the same value.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.InteractiveObjects;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Interactions/Toggle Interactive Buttons")]
    public class ToggleInteractiveButtons : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<InteractiveButtonProxy> _interactiveButtonProxies = new List<InteractiveButtonProxy>();

        public override void InternalPlay()
        {
            foreach (var buttonProxy in _interactiveButtonProxies)
            {
                // Only the proxy's CanPress flag changes; the proxy's own enabled flag and its
                // GameObject are left as they are.
                buttonProxy.CanPress = _state;
            }
            
            Finish();
        }

        public override void Skip()
        {
            foreach (var buttonProxy in _interactiveButtonProxies)
            {
                buttonProxy.CanPress = _state;
            }
            
            Finish();
        }
    }
}
