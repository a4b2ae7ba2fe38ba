/*
 * Sequence step that tells the PauseManager singleton whether the pause state may be changed,
 * using one serialized flag, and then finishes.
 */
using UnityEngine;
using WelmeLin.ApplicationUtils;
using WelmeLin.Utils;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Application/Toggle Can Pause")]

    public class ToggleCanPause : SequenceAction
    {
        /// <summary>
        /// Passed unchanged to SetCanChangePauseState on both play and skip.
        /// </summary>
        [SerializeField] private bool _state;
        
        public override void InternalPlay()
        {
            Singleton<PauseManager>.Instance.SetCanChangePauseState(_state);
            
            Finish();
        }

        public override void Skip()
        {
            Singleton<PauseManager>.Instance.SetCanChangePauseState(_state);
            
            Finish();
        }
    }
}
