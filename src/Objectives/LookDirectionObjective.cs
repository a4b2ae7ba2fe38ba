/*
 * Completes once the active camera faces the target closely enough, tested each frame after Begin
 * by a dot product against a threshold.
 */
using WelmeLin.Logs;
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class LookDirectionObjective : Objective
    {
        [SerializeField] private Transform _lookTarget;
        [SerializeField] [Range(-1, 1)] private float _dotThreshold;
        private bool _isMonitoring;

        private void Update()
        {
            if (!_isMonitoring)
                return;

            // The camera is looked up every frame, so a switch of active camera is followed.
            var directionToTarget = (_lookTarget.position - PlayerViewsManager.Instance.ActiveCamera.transform.position).normalized;
            var dot = Vector3.Dot(directionToTarget, PlayerViewsManager.Instance.ActiveCamera.transform.forward);

            // With unit vectors the dot is the cosine of the angle: 0.9 allows about 26 degrees,
            // and -1 passes at once.
            if (dot >= _dotThreshold)
                Complete();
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
