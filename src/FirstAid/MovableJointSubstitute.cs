/*
 * Moves and rotates this object from its start pose to _jointEndPosition according to how far a
 * drag hotspot has travelled along a separate drag line, so the drag path and the joint's path can
 * differ. Start records the pose and the line direction. Update projects the hotspot onto that
 * line and snaps the rest of the way once progress passes _snapOnPercentage. DragJoint uses this
 * when the effector has no MovableJoint.
 */
using System.Collections;

using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class MovableJointSubstitute : MonoBehaviour
    {
        private Vector3             _startPosition;
        private Quaternion          _startRotation;
        [SerializeField]
        private Transform           _jointEndPosition;
        [SerializeField]
        private Transform           _dragStartPosition;
        [SerializeField]
        private Transform           _dragEndPosition;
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
        /// <summary>
        /// Direction from the drag start to the drag end, fixed in Start; the line's origin is
        /// still read from _dragStartPosition each frame.
        /// </summary>
        private Vector3              _line;
        



        private void Start()
        {
            _startPosition = transform.position;
            _startRotation = transform.rotation;
            _line = _dragEndPosition.position - _dragStartPosition.position;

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

            float t;
            Vector3 lineHotspotDirection = _dragHotspot.position - _dragStartPosition.position;
            // For a line of (0,0,2) and a hotspot offset of (0,0.5,1), the dot product is 2 and
            // the squared length 4, so the joint sits halfway through its motion.
            t = Vector3.Dot(_line, lineHotspotDirection) / _line.sqrMagnitude;
            t = Mathf.Clamp01(t);

            transform.position = Vector3.Lerp(_startPosition, _jointEndPosition.position, t);
            transform.rotation = Quaternion.Lerp(_startRotation, _jointEndPosition.rotation, t);

            PercentageProgress = t;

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

            while (timer <= _snapDuration)
            {
                // Progress runs linearly from its value when the snap began to 1, and the joint
                // pose follows it along the same start-to-end interpolation as Update.
                float t = Mathf.Lerp(currentProgress, 1, timer / _snapDuration);
                t = Mathf.Clamp01(t);

                transform.position = Vector3.Lerp(_startPosition, _jointEndPosition.position, t);
                transform.rotation = Quaternion.Lerp(_startRotation, _jointEndPosition.rotation, t);

                timer += Time.deltaTime;
                yield return null;
            }

            transform.position = _jointEndPosition.position;
            transform.rotation = _jointEndPosition.rotation;
            _isSnapping = false;
            _isComplete = true;
            PercentageProgress = 1;

            yield return null;
        }
    }
}
