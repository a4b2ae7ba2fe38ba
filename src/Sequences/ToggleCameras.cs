/*
 * Sequence step that enables or disables every listed Camera component to one serialized state and
 * then finishes at once. Skipping applies the same state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/GameObjects/Toggle Cameras")]
    public class ToggleCameras : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<Camera> _cameras = new List<Camera>();

        public override void InternalPlay()
        {
            // Only the Camera component is switched; the camera's GameObject keeps its active
            // state.
            foreach (var cameraObject in _cameras)
            {
                cameraObject.enabled = _state;
            }
            
            Finish();
        }

        public override void Skip()
        {
            foreach (var cameraObject in _cameras)
            {
                cameraObject.enabled = _state;
            }
            
            Finish();
        }
    }
}
