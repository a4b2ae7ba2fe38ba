/*
 * Polls the joint's progress each frame after Begin and completes once it falls inside the
 * inclusive range from _requiredRangeMin to _requiredRangeMax. The same progress is exposed for
 * the tooltip's fill.
 */
using WelmeLin.FirstAid;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class JointRotationObjective : Objective, IProgressObjective
    {
        public float ProgressPercentage => _joint.PercentageProgress;
        
        [SerializeField] private MovableJoint _joint;
        [SerializeField][Range(0, 1)] private float _requiredRangeMin;
        [SerializeField][Range(0, 1)] private float _requiredRangeMax;
        private bool _isMonitoring;

        private void Update()
        {
            if (!_isMonitoring)
                return;

            // E.g. min 0.8 and max 1 completes at progress 0.85 but not at 0.79; a min above the
            // max can never be met.
            if (_joint.PercentageProgress >= _requiredRangeMin && _joint.PercentageProgress <= _requiredRangeMax)
            {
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
            // Deselecting the drag joint through its own proxy happens on every completion path,
            // forced ones included.
            _joint.DragJoint.OnDeselected(_joint.DragJoint.Proxy);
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
