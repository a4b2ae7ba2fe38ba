/*
 * Sequence step that calls Focus or UnFocus on one FocusObject, according to the serialized flag,
 * and then finishes.
 */
using System;
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.XR;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Focus/Toggle Focus Object")]
    public class ToggleFocusObject : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private FocusObject _focusObject;
        
        public override void InternalPlay()
        {
            if (_state)
            {
                _focusObject.Focus();
            }
            else
            {
                _focusObject.UnFocus();
            }
            
            Finish();
        }

        /// <summary>
        /// Skipping finishes without calling Focus or UnFocus, so the object keeps its current
        /// focus state.
        /// </summary>
        public override void Skip()
        {
            Finish();
        }
    }
}
