/*
 * Drag handle for an effector that carries a MovableBlendshape. After one frame, it connects the
 * proxy's hover and selection events to the inherited handlers. It then waits until the blend
 * shape is initialised and moves itself onto the effector.
 */
using UnityEngine;
using System.Collections;
using WelmeLin.InteractiveObjects;

namespace WelmeLin.FirstAid
{
    [RequireComponent(typeof(InteractiveObjectProxy))]
    public class DragBlendshape : DragObject
    {
        private MovableBlendshape _effectorLerp;

        protected override IEnumerator DelayedStart()
        {
            yield return 0;

            Proxy = GetComponent<InteractiveObjectProxy>();
            Proxy.OnUnhoveredEvent += OnUnhovered;
            Proxy.OnSelectedEvent += OnSelected;
            Proxy.OnDeselectedEvent += OnDeselected;


            _effectorLerp = _effector.GetComponent<MovableBlendshape>();
            while (!_effectorLerp.IsInitialised)
                yield return 1;

            transform.position = _effector.position;
        }
    }
}
