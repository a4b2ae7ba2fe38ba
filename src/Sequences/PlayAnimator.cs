/*
 * Sets one bool parameter on an Animator and finishes the step at once. Optionally, every
 * parameter of the controller is first set to false.
 */
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Animation/Play Animator")]
    public class PlayAnimator : SequenceAction
    {
        [SerializeField] private bool _animationParameterState = true;
        [SerializeField] private bool _resetAllOtherStates = true;
        [SerializeField] private Animator _animationController;
        [SerializeField] private string _animationParameterName;


        public override void InternalPlay()
        {
            // The reset calls SetBool on every parameter by name, whatever its declared type. The
            // named parameter is cleared too, but the line after the loop then sets it to
            // _animationParameterState.
            if (_resetAllOtherStates)
                for (int i = 0; i < _animationController.parameterCount; i++)
                {
                    var parameter = _animationController.GetParameter(i);

                    _animationController.SetBool(parameter.name, false);
                }

            _animationController.SetBool(_animationParameterName, _animationParameterState);
            Finish();
        }

        public override void Stop()
        {
        }

        public override void Undo()
        {
        }

        public override void Skip()
        {
            Finish();
        }
    }
}
