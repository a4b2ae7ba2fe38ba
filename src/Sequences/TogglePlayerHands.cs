/*
 * Sequence step that shows or hides each VR hand mesh on its own, through the
 * PlayerReferencesManager singleton, and then finishes. Skipping does the same.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Player/Toggle Player Hands")]
    public class TogglePlayerHands : SequenceAction
    {
        /// <summary>
        /// Left and right are set separately, so one hand can be hidden while the other is shown.
        /// </summary>
        [SerializeField] private bool _rightHandState;
        [SerializeField] private bool _leftHandState;
        
        public override void InternalPlay()
        {
            // On other platforms nothing changes, but the step still finishes, so the same
            // sequence can run on any platform.
            if (PlatformManager.IsVr)
            {
                Singleton<PlayerReferencesManager>.Instance.VrPlayerHandMeshRight.enabled = _rightHandState;
                Singleton<PlayerReferencesManager>.Instance.VrPlayerHandMeshLeft.enabled = _leftHandState;
            }
            
            Finish();
        }

        public override void Skip()
        {
            if (PlatformManager.IsVr)
            {
                Singleton<PlayerReferencesManager>.Instance.VrPlayerHandMeshRight.enabled = _rightHandState;
                Singleton<PlayerReferencesManager>.Instance.VrPlayerHandMeshLeft.enabled = _leftHandState;
            }
            
            Finish();
        }
    }
}
