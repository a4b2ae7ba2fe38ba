/*
 * Points a Final IK LookAtIK solver at a chosen transform and finishes the step at once; Skip
 * applies the same choice. An assigned override transform takes priority. Otherwise Gameplay aims
 * the solver at the active camera and Touchscreen aims it at the touchscreen player's camera.
 */
using RootMotion.FinalIK;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Player/Set Look At Ik Target")]
    public class SetLookAtIkTarget : SequenceAction
    {
        /// <summary>
        /// Selects which camera the solver looks at when no override is assigned.
        /// </summary>
        public enum LookAtTarget
        {
            Touchscreen,
            Gameplay
        }

        [SerializeField] private LookAtTarget _target = LookAtTarget.Gameplay;
        [SerializeField] private Transform _overrideTarget;
        [SerializeField] private LookAtIK _lookAtIk;

        public override void InternalPlay()
        {
            if (_overrideTarget == null)
            {
                // Touchscreen takes effect only on VR platforms; elsewhere the solver's current
                // target stays as it is.
                if (_target == LookAtTarget.Gameplay)
                    _lookAtIk.solver.target = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
                else if (_target == LookAtTarget.Touchscreen && PlatformManager.IsVr)
                    _lookAtIk.solver.target = Singleton<PlayerViewsManager>.Instance.TouchscreenPlayer.Camera.transform;
            }
            else
            {
                // An assigned override is used on every platform, whatever _target is set to.
                _lookAtIk.solver.target = _overrideTarget;
            }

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
            if (_overrideTarget == null)
            {
                if (_target == LookAtTarget.Gameplay)
                    _lookAtIk.solver.target = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
                else if (_target == LookAtTarget.Touchscreen && PlatformManager.IsVr)
                    _lookAtIk.solver.target = Singleton<PlayerViewsManager>.Instance.TouchscreenPlayer.Camera.transform;
            }
            else
            {
                _lookAtIk.solver.target = _overrideTarget;
            }

            Finish();
        }
    }
}
