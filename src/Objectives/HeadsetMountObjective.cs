/*
 * Completes when the headset's user-presence reading matches the configured state, polled each
 * frame while monitoring. An OffHead objective blocks pause-state changes from the moment it
 * begins. This class allows them again only when an OnHead objective completes, so pausing stays
 * blocked between those two.
 */
using WelmeLin.ApplicationUtils;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.XR;

namespace WelmeLin.Objectives
{
    public class HeadsetMountObjective : Objective
    {
        public enum HeadsetState
        {
            OnHead,
            OffHead
        }

        [SerializeField] private HeadsetState _expectedState;
        private bool _isMonitoring;
        private bool _isMounted;

        private void Update()
        {
            if (!_isMonitoring)
                return;

            // Only Present counts as mounted; any other presence state, including an unknown one,
            // counts as off the head.
            _isMounted = XRDevice.userPresence == UserPresenceState.Present;

            if (_expectedState == HeadsetState.OnHead && _isMounted)
            {
                Complete();
            }
            else if (_expectedState == HeadsetState.OffHead && !_isMounted)
            {
                Complete();
            }
        }

        public override void Begin()
        {
            if (_expectedState == HeadsetState.OffHead)
                PauseManager.Instance.CanChangePauseState = false;
            
            base.Begin();
            _isMonitoring = true;
        }

        public override void Complete()
        {
            // Cleared first so Update stops calling Complete on later frames.
            _isMonitoring = false;
            base.Complete();

            if (_expectedState == HeadsetState.OnHead)
                PauseManager.Instance.CanChangePauseState = true;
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
