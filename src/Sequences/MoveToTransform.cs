/*
 * Moves, rotates and optionally scales an assigned transform to match a target transform, then
 * finishes the step after _duration seconds. During play the object's Rigidbody is looked up, and
 * when one exists the rigidbody tweens are used for position and rotation. A _duration of exactly
 * zero assigns the end values directly instead of tweening. Objects that carry a Camera component
 * are not animated, though the finish timer still runs. Skip snaps to the end state, cancels the
 * object's tweens and finishes at once.
 */
using System.Collections;
using WelmeLin.Tweening;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Transforms/Move to Transform")]
    public class MoveToTransform : SequenceAction
    {
        [SerializeField] private bool _position = true;
        [SerializeField] private bool _rotate = true;
        [SerializeField] private bool _scale;
        [SerializeField] private float _duration = 2.0f;
        [SerializeField] private float _lookAtBeforeMoveDuration = 1.0f;
        [SerializeField] private Transform _transform;
        [SerializeField] private Transform _target;
        [SerializeField] private bool _lookAtBeforeMove;

        /// <summary>
        /// Looked up from _transform during play and again in Skip. A null value selects the plain
        /// transform tweens.
        /// </summary>
        private Rigidbody _rigidBody;

        public override void InternalPlay()
        {
            _rigidBody = _transform.GetComponent<Rigidbody>();

            // Transforms that have a Camera are not animated at all; only the finish timer below
            // runs.
            if (_transform.GetComponent<Camera>() == null)
            {
                if (_lookAtBeforeMove)
                    LookAt();

                if (_position)
                    Position();

                if (_rotate)
                    Rotation();

                if (_scale)
                    Scale();
            }

            StartCoroutine(DelayedFinish());
        }

        private void LookAt()
        {
            Singleton<TweenManager>.Instance.LookAt(_transform.gameObject, _target.position, _lookAtBeforeMoveDuration);
        }

        private void Position()
        {
            // An exact zero skips the tween and its delay and applies the target position at once.
            // The look-at tween, if on, still runs separately.
            if (_duration == 0.0f)
            {
                _transform.position = _target.position;
            }
            else
            {
                // Example: _duration 3 with a 1-second look-at makes the move wait 1 second and
                // last 2, so it ends with the finish timer at 3 seconds.
                var duration = _lookAtBeforeMove ? _duration - _lookAtBeforeMoveDuration : _duration;
                var delay = _lookAtBeforeMove ? _lookAtBeforeMoveDuration : 0.0f;

                if (_rigidBody != null)
                    Singleton<TweenManager>.Instance.MoveToRigidbody(_rigidBody, _target.position, duration, delay);
                else
                    Singleton<TweenManager>.Instance.MoveTo(_transform.gameObject, _target.position, duration, delay);
            }
        }

        private void Rotation()
        {
            if (_duration == 0.0f)
            {
                _transform.rotation = _target.rotation;
            }
            else
            {
                var duration = _lookAtBeforeMove ? _duration - _lookAtBeforeMoveDuration : _duration;
                var delay = _lookAtBeforeMove ? _lookAtBeforeMoveDuration : 0.0f;

                // Rigidbody objects use the rigidbody tween and others use the transform tween,
                // the same choice Position makes.
                if (_rigidBody != null)
                    Singleton<TweenManager>.Instance.RotateToRigidbody(_rigidBody, _target.rotation.eulerAngles,
                        duration, delay);
                else
                    Singleton<TweenManager>.Instance.RotateTo(_transform.gameObject, _target.rotation.eulerAngles,
                        duration,
                        delay);
            }
        }

        private void Scale()
        {
            if (_duration == 0.0f)
            {
                _transform.localScale = _target.localScale;
            }
            else
            {
                var duration = _lookAtBeforeMove ? _duration - _lookAtBeforeMoveDuration : _duration;
                var delay = _lookAtBeforeMove ? _lookAtBeforeMoveDuration : 0.0f;

                // Scale always uses the transform tween, whether or not the object has a
                // Rigidbody.
                Singleton<TweenManager>.Instance.ScaleTo(_transform.gameObject, _target.localScale, duration, delay);
            }
        }

        private IEnumerator DelayedFinish()
        {
            // StartCoroutine runs only up to this yield, so Finish is never called inside
            // InternalPlay itself, even when _duration is zero.
            yield return new WaitForSeconds(_duration);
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
            StopAllCoroutines();

            if (_transform.GetComponent<Camera>() == null)
            {
                // Skip can run without InternalPlay having run, so the Rigidbody is looked up
                // again here.
                _rigidBody = _transform.GetComponent<Rigidbody>();

                // Skip snaps only the look-at, position and rotation; _scale is not read here.
                if (_lookAtBeforeMove) _transform.LookAt(_target.position);
                if (_position) _transform.position = _target.position;

                if (_rotate)
                {
                    // Rigidbody objects are turned with MoveRotation instead of having their
                    // transform rotation written.
                    if (_rigidBody != null)
                        _rigidBody.MoveRotation(_target.rotation);
                    else
                        _transform.rotation = _target.rotation;
                }
            }

            // This cancel also runs for Camera objects, even though nothing else about them was
            // changed.
            Singleton<TweenManager>.Instance.CancelTweensOnGameObject(_transform.gameObject, false);
            Finish();
        }
    }
}
