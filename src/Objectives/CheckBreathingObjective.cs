/*
 * Requires two conditions to hold together for a set time: the chest button proxy pressed, and the
 * camera near the head target while looking at the look target. While active, Update checks the
 * head condition each frame and starts a UtcNow-based timer when both conditions hold. It
 * tolerates a short lapse before resetting the timer, fills a UI image with progress, and
 * completes once the duration has passed. Begin shows the head target and chest button and
 * subscribes to the press events; Complete hides them and unsubscribes.
 */
using WelmeLin.FirstAid;
using WelmeLin.InteractiveObjects;
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Objectives
{
    public class CheckBreathingObjective : Objective, IProgressObjective
    {
        [SerializeField] private float _requiredDurationSeconds;
        [SerializeField] private InteractiveButtonProxy _chestButtonProxy;
        [SerializeField] private Transform _headProximityTarget;
        [SerializeField] private float _headProximityRange;
        [SerializeField] private Transform _headLookTarget;
        [SerializeField] [Range(-1.0f, 1.0f)] private float _headLookDotThreshold;
        [SerializeField] private Image _progressFillImage;
        private bool _isMonitoringHead;
        private Transform _activeCamera;

        private bool _chestTouchActive;
        private bool _headInProximityAndLookingActive;

        private bool _isTiming;
        private DateTime _startTime = new DateTime();

        private bool _lostTracking;
        private DateTime _lostTrackingTime = new DateTime();
        [SerializeField] private float _lostTrackingTimeAllowance = 1f;

        /// <summary>
        /// Rounded to whole seconds. With a 5 s duration and 2.4 s elapsed, 2.6 s remain and it
        /// returns 3. When not timing it returns the full duration, rounded.
        /// </summary>
        private int _timeRemaining
        {
            get
            {
                if (_isTiming)
                {
                    float totalTimeRemaining = (float)(_startTime.AddSeconds(_requiredDurationSeconds) - DateTime.UtcNow).TotalSeconds;
                    return Mathf.RoundToInt(totalTimeRemaining);
                }

                return Mathf.RoundToInt(_requiredDurationSeconds);
            }
        }

        public float ProgressPercentage
        {
            get
            {
                // No progress until a hold starts; _startTime is only meaningful while timing.
                if (!_isTiming)
                    return 0f;

                // With a 5 s duration and 2 s elapsed, 3 s remain, so progress is 1 − 3/5 = 0.4.
                float totalTimeRemaining = (float)(_startTime.AddSeconds(_requiredDurationSeconds) - DateTime.UtcNow).TotalSeconds;
                return 1f - totalTimeRemaining / _requiredDurationSeconds;
            }
        }

        private void Start()
        {
            _activeCamera = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
        }

        public override void Begin()
        {
            base.Begin();
            _isMonitoringHead = true;
            _headProximityTarget.gameObject.SetActive(true);
            _progressFillImage.fillAmount = 0;
            _chestButtonProxy.gameObject.SetActive(true);
            // Chest presses arrive as events, while the head condition is polled in Update.
            _chestButtonProxy.OnPressStartedEvent += OnChestTouch;
            _chestButtonProxy.OnPressEndedEvent += OnChestStopTouch;
        }

        private void OnChestTouch()
        {
            _chestTouchActive = true;
        }

        private void OnChestStopTouch()
        {
            _chestTouchActive = false;
        }

        private void OnHeadInProximityAndLooking()
        {
            _headInProximityAndLookingActive = true;
        }

        private void OnHeadNotInProximityOrNotLooking()
        {
            _headInProximityAndLookingActive = false;
        }

        private void Update()
        {
            // IsActive is set by Begin and cleared by Complete. Once inactive, the fill image
            // keeps its last value until the next Begin sets it to 0.
            if (!IsActive)
                return;

            _progressFillImage.fillAmount = ProgressPercentage;

            if (_isMonitoringHead)
            {
                float dist = Vector3.Distance(_headProximityTarget.position, _activeCamera.position);

                Vector3 dir = (_headLookTarget.position - _activeCamera.position).normalized;
                float dot = Vector3.Dot(dir, _activeCamera.forward);

                if (dot >= _headLookDotThreshold && dist <= _headProximityRange)
                    OnHeadInProximityAndLooking();
                else
                    OnHeadNotInProximityOrNotLooking();
            }

            if (!_isTiming)
            {
                if (_headInProximityAndLookingActive && _chestTouchActive)
                    StartTimer();
            }
            else
            {
                // On the first frame either condition fails, the time is recorded and the frame
                // returns early, still timing. After that the clock keeps running and completion
                // can still happen during the lapse. With a 1 s allowance and a loss at t=10.0,
                // regaining both at 10.6 keeps the original start time, but still having lost one
                // at 11.1 resets the timer so the hold must start over.
                if (!_headInProximityAndLookingActive || !_chestTouchActive)
                {
                    if (!_lostTracking)
                    {
                        _lostTracking = true;
                        _lostTrackingTime = DateTime.UtcNow;
                        return;
                    }
                    else if (_lostTrackingTime.AddSeconds(_lostTrackingTimeAllowance) < DateTime.UtcNow)
                    {
                        ResetTimer();
                        _lostTracking = false;
                        _lostTrackingTime = DateTime.MinValue;
                        return;
                    }
                }
                else
                {
                    if (_lostTracking)
                    {
                        _lostTracking = false;
                        _lostTrackingTime = DateTime.MinValue;
                    }
                }

                // Strict comparison: the duration has to be fully exceeded before completion.
                if (_startTime.AddSeconds(_requiredDurationSeconds) < DateTime.UtcNow)
                    Complete();
            }            
        }

        private void StartTimer()
        {
            _startTime = DateTime.UtcNow;
            _isTiming = true;
        }

        private void ResetTimer()
        {
            _isTiming = false;
            _startTime = DateTime.MinValue;
        }

        /// <summary>
        /// The timer is reset first, so ProgressPercentage reads 0 afterward. The cleanup below
        /// runs even when base.Complete returns early because the objective was not active.
        /// </summary>
        public override void Complete()
        {
            ResetTimer();
            base.Complete();
            _isMonitoringHead = false;
            _headProximityTarget.gameObject.SetActive(false);
            _chestButtonProxy.gameObject.SetActive(false);
            _chestButtonProxy.OnPressStartedEvent -= OnChestTouch;
            _chestButtonProxy.OnPressEndedEvent -= OnChestStopTouch;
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
