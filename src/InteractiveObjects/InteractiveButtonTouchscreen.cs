/*
 * Mouse- and touch-driven button added by InteractiveButtonProxy on mobile. A press invokes the
 * shared OnPress event and then OnPressStartedEvent, and a release raises OnPressEndedEvent, both
 * only while the proxy's CanPress is true.
 */
using System;
using UnityEngine.Events;

namespace WelmeLin.InteractiveObjects
{
    public class InteractiveButtonTouchscreen : InteractiveButtonEquivalent
    {
        public UnityEvent OnPress { get; set; }

        public event Action OnPressStartedEvent;
        public event Action OnPressEndedEvent;

        /// <summary>
        /// Shows the hover effect as soon as the component is added.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (_interactiveObjectHoverEffect != null)
            {
                _interactiveObjectHoverEffect.OnHover();
            }
        }

        public void OnMouseDown()
        {
            if (!CanPress)
                return;

            OnPress.Invoke();

            if (OnPressStartedEvent != null)
            {
                OnPressStartedEvent();
            }
        }

        public void OnMouseUp()
        {
            if (!CanPress)
                return;

            if (OnPressEndedEvent != null)
            {
                OnPressEndedEvent();
            }
        }
    }
}
