using System;
using UnityEngine;
using WelmeLin.XR;
using WelmeLin.Utils;

namespace WelmeLin.Sequences
{
    /// <summary>
    /// Sequence step that uses the VRFocusManager singleton. When _state is true it highlights the
    /// target transform; when false it removes the highlight from whatever item is currently
    /// highlighted. It then finishes, and skipping does the same.
    /// </summary>
    [AddComponentMenu("Sequence Actions/GameObjects/Toggle Focus Arrow Object")]
    public class ToggleFocusArrowObject : SequenceAction
    {
        [SerializeField] Transform _target;
        /// <summary>
        /// Defaults to true, so a newly added step highlights its target.
        /// </summary>
        [SerializeField] bool _state = true;

        public override void InternalPlay()
        {
            if (_state)
                Singleton<VRFocusManager>.Instance.HighlightFocusItem(_target);
            else
                Singleton<VRFocusManager>.Instance.UnhighlightCurrentFocusItem();

            Finish();
        }

        public override void Skip()
        {
            if (_state)
                Singleton<VRFocusManager>.Instance.HighlightFocusItem(_target);
            else
                Singleton<VRFocusManager>.Instance.UnhighlightCurrentFocusItem();

            Finish();
        }
    }
}
