/*
 * Moves and rotates this object to follow a drag hotspot. It travels either along a single path
 * from its start pose to _endPosition or, when _midPosition is set, along two straight legs
 * through that mid pose. Update projects the hotspot onto the active leg, interpolates position
 * and rotation, and reports overall progress from 0 to 1. Near the end, a coroutine snaps the rest
 * of the way and sets the exact end pose. DragJoint waits on IsInitialised before relying on this
 * component.
 */
using System.Collections;

using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class MovableJoint : MonoBehaviour
    {
        private Vector3             _startPosition;
        private Quaternion          _startRotation;
        [SerializeField]
        private Transform           _midPosition;
        [SerializeField]
        private Transform           _endPosition;
        [SerializeField]
        private Transform           _dragHotspot;
        [SerializeField]
        private bool                _allowSnapping = true;
        [SerializeField]
        private float               _snapOnPercentage = 0.9f;
        [SerializeField]
        private float               _snapDuration = 0.5f;
        [SerializeField]
        private bool                _lockOnComplete = true;
        public DragJoint            DragJoint;
        private bool                _isSnapping;
        private bool                _isComplete;
        public float                PercentageProgress;
        public bool                 IsInitialised;


        private void Start()
        {
            // The start pose is captured once; the single-path mode and the first leg interpolate
            // from it.
            _startPosition = transform.position;
            _startRotation = transform.rotation;

            IsInitialised = true;
        }

        private void Update()
        {
            if (!IsInitialised)
                return;

            if (_lockOnComplete && _isComplete)
                return;

            if (_isSnapping)
                return;

            if (_endPosition == null)
                return;

            float t;
            
            if(_midPosition == null)
            {
                Vector3 startEndDirection = _endPosition.position - _startPosition;
                Vector3 startDragHotspotDirection = _dragHotspot.position - _startPosition;
                // Same projection as the other draggers: start (0,0,0), end (0,0,4) and hotspot
                // (0,1,3) give 12 / 16 = 0.75 before clamping.
                t = Vector3.Dot(startEndDirection, startDragHotspotDirection) / startEndDirection.sqrMagnitude;
                t = Mathf.Clamp01(t);

                transform.position = Vector3.Lerp(_startPosition, _endPosition.position, t);
                transform.rotation = Quaternion.Lerp(_startRotation, _endPosition.rotation, t);

                PercentageProgress = t;
            }
            else
            {
                float startToDistance  = Vector3.Distance(_dragHotspot.position, _startPosition);
                float endToDistance    = Vector3.Distance(_dragHotspot.position, _endPosition.position);

                // Picks the leg by which end the hotspot is closer to; an exact tie counts as near
                // the start.
                bool hotspotIsNearEnd = endToDistance < startToDistance;

                if (!hotspotIsNearEnd)
                {
                    Vector3 startEndDirection = _midPosition.position - _startPosition;
                    Vector3 startDragHotspotDirection = _dragHotspot.position - _startPosition;
                    t = Vector3.Dot(startEndDirection, startDragHotspotDirection) / startEndDirection.sqrMagnitude;
                    t = Mathf.Clamp01(t);

                    transform.position = Vector3.Lerp(_startPosition, _midPosition.position, t);
                    transform.rotation = Quaternion.Lerp(_startRotation, _midPosition.rotation, t);

                    // Each leg covers half of the overall progress, so halfway along the first leg
                    // reports 0.25.
                    PercentageProgress = t / 2;
                }
                else
                {
                    Vector3 startEndDirection = _endPosition.position - _midPosition.position;
                    Vector3 startDragHotspotDirection = _dragHotspot.position - _midPosition.position;
                    t = Vector3.Dot(startEndDirection, startDragHotspotDirection) / startEndDirection.sqrMagnitude;
                    t = Mathf.Clamp01(t);

                    transform.position = Vector3.Lerp(_midPosition.position, _endPosition.position, t);
                    transform.rotation = Quaternion.Lerp(_midPosition.rotation, _endPosition.rotation, t);

                    // Halfway along the second leg reports 0.75; the end of the first leg and the
                    // start of the second both report 0.5.
                    PercentageProgress = 0.5f + t / 2;
                }
            }

            // Completion at exactly 1 needs no snap. Otherwise, crossing _snapOnPercentage
            // (default 0.9) starts the snap, which sets _isSnapping before its first yield so
            // Update skips later frames.
            if (!_isComplete && PercentageProgress == 1)
                _isComplete = true;

            else if (_allowSnapping && PercentageProgress >= _snapOnPercentage)
                StartCoroutine(StartSnap());
        }

        private IEnumerator StartSnap()
        {           
            _isSnapping = true;
            float currentProgress = PercentageProgress;
            float timer = 0f;

            while(timer <= _snapDuration)
            {
                // Progress moves linearly from where the drag left it to 1 over _snapDuration
                // seconds: from 0.9 with a 0.5 s duration, it reaches 0.95 after 0.25 s.
                float t = Mathf.Lerp(currentProgress, 1, timer / _snapDuration);
                t = Mathf.Clamp01(t);

                // With a mid point, overall progress 0.5 to 1 maps back onto the mid-to-end half,
                // so a progress of 0.9 is placed at 80% of that half.
                if(_midPosition != null)
                {
                    transform.position = Vector3.Lerp(_midPosition.position, _endPosition.position, t * 2 - 1);
                    transform.rotation = Quaternion.Lerp(_midPosition.rotation, _endPosition.rotation, t * 2 - 1);
                }
                else
                {
                    transform.position = Vector3.Lerp(_startPosition, _endPosition.position, t);
                    transform.rotation = Quaternion.Lerp(_startRotation, _endPosition.rotation, t);
                }

                timer += Time.deltaTime;
                yield return null;
            }

            // The loop's last frame can stop short of 1, so the exact end pose is set here.
            transform.position = _endPosition.position;
            transform.rotation = _endPosition.rotation;
            _isSnapping = false;
            _isComplete = true;
            PercentageProgress = 1;

            yield return null;
        }
    }
}
