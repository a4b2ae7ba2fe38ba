/*
 * Combines several actions into one timed presentation started together in InternalPlay: a
 * guided-camera tween, a voiceover on the character's audio source, captions, and a bool on the
 * character's Animator. The step finishes after _duration, separately from _cameraDuration; after
 * that the captions are cleared and the animation bool is set back to false. The voiceover comes
 * from the first caption whose language matches the localization manager's current language. Skip
 * snaps the camera to the stored position and rotation, cancels its tweens and finishes, leaving
 * captions, audio and animation as they are.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using WelmeLin.Characters;
using WelmeLin.Localization;
using WelmeLin.PlayerCamera;
using WelmeLin.Tweening;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Presentation/Play Cinematic")]
    public class PlayCinematic : SequenceAction
    {
        /// <summary>
        /// Length of the whole step. The camera tweens use _cameraDuration on their own, so the
        /// camera can settle before or after the step ends.
        /// </summary>
        [SerializeField] private float _duration = 5.0f;
        [SerializeField] private bool _moveCamera = true;
        [SerializeField] private bool _rotateCamera = true;
        [SerializeField] private float _cameraDuration = 2.0f;
        [SerializeField] private float _lookAtBeforeMoveDuration = 1.0f;
        [SerializeField] private Transform _target;
        [HideInInspector] [SerializeField] private Vector3 _newCameraPosition;
        [HideInInspector] [SerializeField] private Quaternion _newCameraRotation;
        [SerializeField] private bool _lookAtBeforeMove;
        /// <summary>
        /// Read only when the character uses custom captions. When set, the manager keeps its
        /// current captions source instead of switching to the character's panel.
        /// </summary>
        [SerializeField] private bool useDefaultCaptions;
        [SerializeField] private Character _character;
        [SerializeField] private string _animationParameterName;
        [SerializeField] private List<Caption> _localizedCaptions = new List<Caption>();
        /// <summary>
        /// Read again from the character in both PlayAnimation and StopAnimation rather than kept
        /// from play.
        /// </summary>
        private Animator _animator;

        private Camera _camera => Singleton<PlayerViewsManager>.Instance.GuidedCamera;

        public override void InternalPlay()
        {
            AnimateCamera();
            PlayVoiceover();
            UpdateCaptions();
            PlayAnimation();
            StartCoroutine(DelayedFinish());
        }

        private IEnumerator DelayedFinish()
        {
            yield return new WaitForSeconds(_duration);
            Finish();
            
            ClearCaptions();
            StopAnimation();
        }

        private void PlayVoiceover()
        {
            // With no caption in the current language, FirstOrDefault yields null and the
            // null-conditional makes the voiceover null, which is then assigned as the clip.
            var voiceover = _localizedCaptions
                .Where(c => c.Language == Singleton<LocalizationManager>.Instance.CurrentLanguage)
                .FirstOrDefault()?.Voiceover;

            _character.AudioSource.clip = voiceover;
            _character.AudioSource.Play();
        }

        private void PlayAnimation()
        {
            // With no parameter name the method returns before the reset loop, so no parameters
            // are touched.
            if (string.IsNullOrEmpty(_animationParameterName))
                return;

            _animator = _character.Animator;

            if (_animator == null)
                return;

            // As in PlayAnimator, every parameter is treated as a bool and reset.
            for (int i = 0; i < _animator.parameterCount; i++)
            {
                var parameter = _animator.GetParameter(i);

                _animator.SetBool(parameter.name, false);
            }

            // Only this parameter is raised, and StopAnimation lowers the same one when the timer
            // ends.
            _animator.SetBool(_animationParameterName, true);
        }

        private void StopAnimation()
        {
            if (string.IsNullOrEmpty(_animationParameterName))
                return;

            _animator = _character.Animator;

            if (_animator == null)
                return;

            _animator.SetBool(_animationParameterName, false);
        }

        private void AnimateCamera()
        {
            // This checks the singleton directly; the _camera property reads the same value.
            if (Singleton<PlayerViewsManager>.Instance.GuidedCamera == null)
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
            // Unlike Position and Rotation, the look-at always aims at the stored position, even
            // when _target is assigned.
            Singleton<TweenManager>.Instance.LookAt(_camera.gameObject, _newCameraPosition, _lookAtBeforeMoveDuration);
        }

        public void Position()
        {
            // Example: _cameraDuration 2 with a 1-second look-at starts the move at 1 second and
            // makes it last 1 second. Without the look-at it starts at once and lasts 2.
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

        private void UpdateCaptions()
        {
            // Captions are skipped when no captions manager instance exists; ClearCaptions makes
            // the same check.
            if (Singleton<CaptionsManager>.Instance == null)
                return;

            if (_character != null && _character.UseCustomCaptions)
            {
                if (!useDefaultCaptions)
                    Singleton<CaptionsManager>.Instance.SwitchCaptionsSource(_character.CaptionsPanel,
                        _character.CaptionsText, Singleton<CaptionsManager>.Instance.CurrentAvatarPanel,
                        Singleton<CaptionsManager>.Instance.CurrentAvatarImage, Singleton<CaptionsManager>.Instance.CurrentNextButton);
                Singleton<CaptionsManager>.Instance.ChangeCaptions(_localizedCaptions, _character);
            }
            else
            {
                Singleton<CaptionsManager>.Instance.ChangeCaptions(_localizedCaptions, _character);
            }
        }

        private void ClearCaptions()
        {
            if (Singleton<CaptionsManager>.Instance == null)
                return;

            Singleton<CaptionsManager>.Instance.ClearCaptions();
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

            // The snap always uses the stored position and rotation, even when _target is set.
            if (Singleton<PlayerViewsManager>.Instance.GuidedCamera != null)
            {
                if (_lookAtBeforeMove) _camera.transform.LookAt(_newCameraPosition);
                if (_moveCamera) _camera.transform.position = _newCameraPosition;
                if (_rotateCamera) _camera.transform.eulerAngles = _newCameraRotation.eulerAngles;

                // Cancelling after the assignments keeps running tweens from moving the camera
                // again.
                Singleton<TweenManager>.Instance.CancelTweensOnGameObject(_camera.gameObject, false);
            }

            // Finish is reached whether or not there is a guided camera.
            Finish();
        }
    }
}
