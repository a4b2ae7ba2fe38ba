/*
 * Tracks a rollable body's progress: from Begin it is checked each frame against an inclusive
 * range, and the objective completes on the first frame inside it. The same value feeds the
 * tooltip fill.
 */
using WelmeLin.FirstAid;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class RollBodyObjective : Objective, IProgressObjective
    {
        public float ProgressPercentage => _rollableBody.PercentageProgress;
        
        [SerializeField] private RollableBody _rollableBody;
        [SerializeField] [Range(0, 1)] private float _requiredRangeMin;
        [SerializeField] [Range(0, 1)] private float _requiredRangeMax;
        private bool _isMonitoring;

        private void Update()
        {
            if (!_isMonitoring)
                return;

            // E.g. a range of 0.45 to 0.55 needs the body held near halfway; progress that jumps
            // over that band within one frame is not caught.
            if (_rollableBody.PercentageProgress >= _requiredRangeMin && _rollableBody.PercentageProgress <= _requiredRangeMax)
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
            _rollableBody.DragBody.OnDeselected(_rollableBody.DragBody.Proxy);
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
