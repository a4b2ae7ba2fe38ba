/*
 * Finishes the drag setup for a joint: after one frame it takes the proxy from this object and
 * subscribes the base class's hover, select and deselect handlers. It then waits until the
 * effector's MovableJoint, or failing that its MovableJointSubstitute, reports IsInitialised.
 */
using System.Collections;

using UnityEngine;

using WelmeLin.InteractiveObjects;

namespace WelmeLin.FirstAid
{
    [RequireComponent(typeof(InteractiveObjectProxy))]
    public class DragJoint : DragObject
    {
        private MovableJoint            _effectorLerp;
        private MovableJointSubstitute  _effectorLerpSubstitute;


        protected override IEnumerator DelayedStart()
        {
            yield return 0;

            Proxy = GetComponent<InteractiveObjectProxy>();
            Proxy.OnUnhoveredEvent += OnUnhovered;
            Proxy.OnSelectedEvent += OnSelected;
            Proxy.OnDeselectedEvent += OnDeselected;

            _effectorLerp = _effector.GetComponent<MovableJoint>();

            if (_effectorLerp != null)
            {
                // Yielding any plain value waits a single frame, so this polls once per frame.
                while (!_effectorLerp.IsInitialised)
                    yield return 1;
            }
            else
            {
                _effectorLerpSubstitute = _effector.GetComponent<MovableJointSubstitute>();

                while (!_effectorLerpSubstitute.IsInitialised)
                    yield return 1;
            }
        }
    }
}
