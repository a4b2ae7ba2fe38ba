/*
 * Sequence step that sets the enabled flag of one RollableBody component to a serialized value and
 * then finishes. Skipping applies the same value.
 */
using WelmeLin.FirstAid;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Toggle Rollable Body")]
    public class ToggleRollableBody : SequenceAction
    {
        [SerializeField] private RollableBody _rollableBody;
        [SerializeField] private bool _state;
        
        public override void InternalPlay()
        {
            // The reference must be assigned; the code does not check it for null.
            _rollableBody.enabled = _state;
            
            Finish();
        }

        public override void Skip()
        {
            _rollableBody.enabled = _state;
            
            Finish();
        }
    }
}
