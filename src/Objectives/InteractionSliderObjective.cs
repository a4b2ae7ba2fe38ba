/*
 * Listens to a UI slider from Begin and completes when its value passes a threshold; Complete
 * removes the listener first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Objectives
{
    public class InteractionSliderObjective : Objective
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private float _expectedValue = 1;
        [SerializeField] private bool _useMin = true;

        public override void Begin()
        {
            base.Begin();
            _slider.onValueChanged.AddListener(OnHorizontalSlide);
        }

        private void OnHorizontalSlide(float value)
        {
            // With _useMin the threshold is a minimum, otherwise a maximum; e.g. expected 0.2 with
            // _useMin off completes at 0.2 or below. Only value changes arrive here, so a slider
            // already past the threshold at Begin must move first.
            if (_useMin)
            {
                if (value >= _expectedValue)
                    Complete();
            }
            else
            {
                if (value <= _expectedValue)
                    Complete();
            }
        }

        public override void Complete()
        {
            _slider.onValueChanged.RemoveListener(OnHorizontalSlide);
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
