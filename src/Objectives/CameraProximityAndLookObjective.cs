/*
 * Completes once the active camera is within a distance of one target while facing a second
 * target. It is checked each frame after Begin, and completion goes through Objective.Complete.
 * Both force variants simply complete.
 */
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class CameraProximityAndLookObjective : Objective
    {
        [SerializeField] private Transform _proximityTarget;
        [SerializeField] private float _rangeThreshold;
        [SerializeField] private Transform _lookTarget;
        [SerializeField][Range(-1.0f, 1.0f)] private float _dotThreshold;
        private bool _isMonitoring;
        private Transform _activeCamera;
        
        private void Start()
        {
            // The camera transform is read once at Start, so a camera switched to later in
            // PlayerViewsManager is not tracked.
            _activeCamera = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
        }

        private void Update()
        {
            if (_isMonitoring)
            {
                float dist = Vector3.Distance(_proximityTarget.position, _activeCamera.position);

                Vector3 dir = (_lookTarget.position - _activeCamera.position).normalized;
                // The dot of a unit direction and the camera's unit forward is the cosine of the
                // angle between them. 1 is dead ahead, 0 is sideways and -1 is behind. A threshold
                // of 0.9 accepts targets within about 26° of the view centre.
                float dot = Vector3.Dot(dir, _activeCamera.forward);

                if (dot >= _dotThreshold && dist <= _rangeThreshold)
                    Complete();
            }
        }

        public override void Begin()
        {
            base.Begin();
            _isMonitoring = true;
        }

        public override void Complete()
        {
            _isMonitoring = false;
            base.Complete();
        }

        public override void ForceComplete()
        {
            Complete();
        }

        public override void ForceCompleteInstant()
        {
            Complete();
        }
    }
}
