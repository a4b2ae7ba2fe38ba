/*
 * Completes on the first press start of the main button proxy or, when one is assigned, of the
 * alternative one; either press detaches the handler from both.
 */
using WelmeLin.InteractiveObjects;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class ObjectTouchObjective : Objective
    {
        [SerializeField] private InteractiveButtonProxy _interactiveButtonProxy;
        [SerializeField] private InteractiveButtonProxy _alternativeButtonProxy;

        public override void Begin()
        {
            base.Begin();
            // Complete is added directly as the handler, so it also removes itself from both
            // proxies, and a second press does nothing here.
            _interactiveButtonProxy.OnPressStartedEvent += Complete;
            if(_alternativeButtonProxy != null)
                _alternativeButtonProxy.OnPressStartedEvent += Complete;
        }

        public override void Complete()
        {
            base.Complete();
            _interactiveButtonProxy.OnPressStartedEvent -= Complete;
            if (_alternativeButtonProxy != null)
                _alternativeButtonProxy.OnPressStartedEvent -= Complete;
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
