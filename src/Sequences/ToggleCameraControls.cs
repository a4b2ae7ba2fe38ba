/*
 * Sequence step that asks the PlayerViewsManager singleton to turn camera movement on or off,
 * passing the serialized state and reset flags. It finishes at once whether played or skipped.
 */
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Camera/Toggle Camera Controls")]
    public class ToggleCameraControls : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private bool _reset;
        
        public override void InternalPlay()
        {
            // If no manager instance exists the call is left out, but the step still finishes, so
            // the sequence keeps moving.
            if (Singleton<PlayerViewsManager>.Instance != null)
            {
                Singleton<PlayerViewsManager>.Instance.ToggleCameraMovement(_state, _reset);    
            }
            
            Finish();
        }

        public override void Skip()
        {
            if (Singleton<PlayerViewsManager>.Instance != null)
            {
                Singleton<PlayerViewsManager>.Instance.ToggleCameraMovement(_state, _reset);    
            }
            
            Finish();
        }
    }
}
