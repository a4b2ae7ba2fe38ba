/*
 * Tweens the shared guided camera to a target transform's position and Euler angles, or to the
 * stored position and rotation when no target is assigned. The step finishes after the full camera
 * duration. InternalPlay starts the tweens and a coroutine that waits _cameraDuration before
 * calling Finish. When the optional look-at phase is on, the move and rotate tweens are delayed by
 * its length and shortened by the same amount, so every phase ends together. Skip stops the
 * coroutine, snaps the camera to the end state, cancels its tweens and finishes.
 */
using System.Collections;
using DG.Tweening;
using WelmeLin.Tweening;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Camera/Move Camera")]
    public class MoveCamera : SequenceAction
    {
        [SerializeField] private bool _moveCamera = true;
        [SerializeField] private bool _rotateCamera = true;
        /// <summary>
        /// Total length of the step: the finish timer waits this long, and the move and rotate
        /// tweens share it with the look-at phase.
        /// </summary>
        [SerializeField] private float _cameraDuration = 2.0f;
        /// <summary>
        /// Length of the look-at tween, and also the delay before the move and rotate tweens when
        /// the look-at is on.
        /// </summary>
        [SerializeField] private float _lookAtBeforeMoveDuration = 1.0f;
        [SerializeField] private Transform _target;
        /// <summary>
        /// Hidden in the Inspector but still serialized. It replaces _target whenever _target is
        /// null, both as the look-at point and as the destination.
        /// </summary>
        [HideInInspector] [SerializeField] private Vector3 _newCameraPosition;
        [HideInInspector] [SerializeField] private Quaternion _newCameraRotation;
        [SerializeField] private bool _lookAtBeforeMove;

        /// <summary>
        /// Each access reads the singleton again, so every use can see a null camera.
        /// </summary>
        private Camera _camera => Singleton<PlayerCamera.PlayerViewsManager>.Instance.GuidedCamera;

        public override void InternalPlay()
        {
            AnimateCamera();
            // The finish timer starts whether or not any tween was started, so the step still ends
            // after _cameraDuration when there is no camera.
            StartCoroutine(DelayedFinish());
        }

        private IEnumerator DelayedFinish()
        {
            yield return new WaitForSeconds(_cameraDuration);
            Finish();
        }

        private void AnimateCamera()
        {
            // With no guided camera no tween starts, but the timer from InternalPlay still
            // finishes the step.
            if (_camera == null)
                return;

            if (_lookAtBeforeMove)
                LookAt();

            if (_moveCamera)
                Position();

            if (_rotateCamera)
                Rotation();
        }

        private void LookAt()
        {
            if (_target == null)
                Singleton<TweenManager>.Instance.LookAt(_camera.gameObject, _newCameraPosition,
                    _lookAtBeforeMoveDuration);
            else
                Singleton<TweenManager>.Instance.LookAt(_camera.gameObject, _target.position, _lookAtBeforeMoveDuration);
        }

        public void Position()
        {
            // Example: _cameraDuration 2 and _lookAtBeforeMoveDuration 1 with the look-at on give
            // a 1-second move after a 1-second delay, ending at 2 seconds together with the finish
            // timer.
            var duration = _lookAtBeforeMove ? _cameraDuration - _lookAtBeforeMoveDuration : _cameraDuration;
            var delay = _lookAtBeforeMove ? _lookAtBeforeMoveDuration : 0.0f;

            if (_target == null)
            {
                Singleton<TweenManager>.Instance.MoveTo(_camera.gameObject, _newCameraPosition, duration, delay);
            }
            else
            {
                Singleton<TweenManager>.Instance.MoveTo(_camera.gameObject, _target.position, duration, delay);
            }
        }

        public void Rotation()
        {
            var duration = _lookAtBeforeMove ? _cameraDuration - _lookAtBeforeMoveDuration : _cameraDuration;
            var delay = _lookAtBeforeMove ? _lookAtBeforeMoveDuration : 0.0f;

            if (_target == null)
                Singleton<TweenManager>.Instance.RotateTo(_camera.gameObject, _newCameraRotation.eulerAngles, duration,
                    delay);
            else
                Singleton<TweenManager>.Instance.RotateTo(_camera.gameObject, _target.eulerAngles, duration, delay);
        }

        public override void Stop()
        {
        }

        public override void Undo()
        {
        }

        public override void Skip()
        {
            // DelayedFinish is stopped first so its timer cannot call Finish a second time.
            StopAllCoroutines();

            // With no guided camera there is nothing to snap, but the step still finishes.
            if (_camera == null)
            {
                Finish();
                return;
            }

            if (_target == null)
            {
                // The look-at is applied before the position and rotation, so with _rotateCamera
                // on, the final orientation comes from the stored rotation.
                if (_lookAtBeforeMove) _camera.transform.LookAt(_newCameraPosition);
                if (_moveCamera) _camera.transform.position = _newCameraPosition;
                if (_rotateCamera) _camera.transform.eulerAngles = _newCameraRotation.eulerAngles;
            }
            else
            {
                if (_lookAtBeforeMove) _camera.transform.LookAt(_target);
                if (_moveCamera) _camera.transform.position = _target.position;
                if (_rotateCamera) _camera.transform.eulerAngles = _target.eulerAngles;
            }


            // Tweens are cancelled after the direct assignments so that running tweens cannot move
            // the camera off the snapped end state.
            Singleton<TweenManager>.Instance.CancelTweensOnGameObject(_camera.gameObject, false);
            Finish();
        }
    }
}
