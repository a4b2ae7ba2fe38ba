/*
 * Drag handle for an effector that carries a RollableBody. After one frame, it connects the
 * proxy's hover and selection events to the inherited handlers. It then waits until the body is
 * initialised and moves itself onto the effector.
 */
using System.Collections;
using WelmeLin.InteractiveObjects;

namespace WelmeLin.FirstAid
{
    [UnityEngine.RequireComponent(typeof(InteractiveObjectProxy))]
    public class DragBody : DragObject
    {
        private RollableBody _effectorLerp;

        protected override IEnumerator DelayedStart()
        {
            yield return 0;

            Proxy = GetComponent<InteractiveObjectProxy>();
            Proxy.OnUnhoveredEvent += OnUnhovered;
            Proxy.OnSelectedEvent += OnSelected;
            Proxy.OnDeselectedEvent += OnDeselected;


            _effectorLerp = _effector.GetComponent<RollableBody>();
            while (!_effectorLerp.IsInitialised)
                yield return 1;

            transform.position = _effector.position;
        }
    }
}
