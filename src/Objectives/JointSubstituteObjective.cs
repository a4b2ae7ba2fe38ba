/*
 * Reads a substitute joint's progress each frame after Begin and tests it against an inclusive
 * range; the first frame inside the range completes the objective.
 */
using WelmeLin.FirstAid;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class JointSubstituteObjective : Objective, IProgressObjective
    {
        /// <summary>
        /// Read by the tooltip each frame to fill its radial bar, whether or not monitoring is on.
        /// </summary>
        public float ProgressPercentage => _jointSubstitute.PercentageProgress;
        
        [SerializeField] private MovableJointSubstitute _jointSubstitute;
        [SerializeField] [Range(0, 1)] private float _requiredRangeMin;
        [SerializeField] [Range(0, 1)] private float _requiredRangeMax;
        private bool _isMonitoring;

        private void Update()
        {
            if (!_isMonitoring)
                return;

            // E.g. a range of 0 to 0.1 completes as soon as progress drops to 0.1 or lower.
            if (_jointSubstitute.PercentageProgress >= _requiredRangeMin && _jointSubstitute.PercentageProgress <= _requiredRangeMax)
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
            _jointSubstitute.DragJoint.OnDeselected(_jointSubstitute.DragJoint.Proxy);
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
