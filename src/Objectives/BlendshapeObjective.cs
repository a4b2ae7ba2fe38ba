/*
 * Completes once the movable blendshape's progress falls inside a min–max range, checked every
 * frame after Begin. Completing stops the check and deselects the blendshape's drag object before
 * the base completion runs. Both force variants simply complete.
 */
using WelmeLin.FirstAid;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class BlendshapeObjective : Objective, IProgressObjective
    {
        [SerializeField] private MovableBlendshape _movableBlendshape;
        [SerializeField][Range(0f, 1f)] private float _requiredRangeMin;
        [SerializeField][Range(0f, 1f)] private float _requiredRangeMax;
        private bool _isMonitoring;

        public float ProgressPercentage => _movableBlendshape.PercentageProgress;
        
        private void Update()
        {
            if (!_isMonitoring)
                return;

            // Both ends are inclusive. With a range of 0.4–0.6, a progress of 0.6 completes and
            // 0.61 does not. If min is above max, no value ever completes.
            if (_movableBlendshape.PercentageProgress >= _requiredRangeMin && _movableBlendshape.PercentageProgress <= _requiredRangeMax)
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
            // Deselects the drag object before the base completion runs.
            _movableBlendshape.DragBlendshape.OnDeselected(_movableBlendshape.DragBlendshape.Proxy);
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
