/*
 * Makes a UI button clickable when the objective begins and completes on its first click. Complete
 * then disables the button and removes itself as listener, on forced paths too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Objectives
{
    public class UiButtonPressObjective : Objective
    {
        [SerializeField] private Button _button;

        public override void Begin()
        {
            base.Begin();
            _button.interactable = true;
            _button.onClick.AddListener(Complete);
        }

        public override void Complete()
        {
            base.Complete();
            _button.interactable = false;
            _button.onClick.RemoveListener(Complete);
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
