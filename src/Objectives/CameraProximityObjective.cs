/*
 * Completes once the active camera, cached at Start, comes within a set distance of a target. It
 * is checked every frame after Begin, and both force variants simply complete.
 */
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class CameraProximityObjective : Objective
    {
        [SerializeField] private Transform _target;
        [SerializeField] private float _rangeThreshold;
        private bool _isMonitoring;
        private Transform _activeCamera;
        
        private void Start()
        {
            _activeCamera = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
        }

        private void Update()
        {
            if (_isMonitoring)
            {
                float dist = Vector3.Distance(_target.position, _activeCamera.position);

                // The check is inclusive. With a threshold of 2, a distance of exactly 2.0
                // completes.
                if (dist <= _rangeThreshold)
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
