/*
 * Rolls a body to an end pose as a drag hotspot moves along the line from the body's start
 * position to _endPosition. The same clamped fraction that places the body also blends each listed
 * joint from the local pose it had at Start to its Target's local pose, so limbs and body move
 * together. Past _snapOnPercentage, a coroutine finishes the motion and marks it complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class RollableBody : MonoBehaviour
    {
        /// <summary>
        /// Pairs a bone with a transform whose local pose it should reach; InitialPos and
        /// InitialRot are filled in Start rather than set by hand.
        /// </summary>
        [Serializable]
        public class RollableJoint
        {
            public Transform    Transform;
            public Transform    Target;
            [HideInInspector]
            public Vector3      InitialPos;
            [HideInInspector]
            public Quaternion   InitialRot;
        }


        private Vector3                     _startPosition;
        private Quaternion                  _startRotation;
        [SerializeField]
        private List<RollableJoint>         _rollableJoints = new List<RollableJoint>();
        [SerializeField]
        private Transform                   _endPosition;
        [SerializeField]
        private Transform                   _dragHotspot;
        [SerializeField]
        private bool                        _allowSnapping = true;
        [SerializeField]
        private float                       _snapOnPercentage = 0.9f;
        [SerializeField]
        private float                       _snapDuration = 0.5f;
        [SerializeField]
        private bool                        _lockOnComplete = true;
        public DragBody                     DragBody;       
        private bool                        _isSnapping;
        private bool                        _isComplete;
        public float                        PercentageProgress;
        public bool                         IsInitialised;


        /// <summary>
        /// Returns the list itself, so changes made through it affect what Start records and what
        /// Update blends.
        /// </summary>
        public List<RollableJoint> RollableJoints
        {
            get { return _rollableJoints; }
        }

        private void Start()
        {
            _startPosition = transform.position;
            _startRotation = transform.rotation;

            foreach(var rollableJoint in _rollableJoints)
            {
                // Local values are stored, so each joint blends relative to its parent while the
                // body itself moves.
                rollableJoint.InitialPos = rollableJoint.Transform.localPosition;
                rollableJoint.InitialRot = rollableJoint.Transform.localRotation;
            }

            IsInitialised = true;
        }

        private void Update()
        {
            if (_lockOnComplete && _isComplete)
                return;

            if (_isSnapping)
                return;

            Vector3 startEndDirection            = _endPosition.position - _startPosition;
            Vector3 startDragHotspotDirection    = _dragHotspot.position - _startPosition;
            
            // Projects the hotspot onto the start-to-end line: start (0,0,0), end (4,0,0) and
            // hotspot (1,2,0) give 4 / 16 = 0.25, so the body and every joint are a quarter of the
            // way to their end poses.
            float t = Vector3.Dot(startEndDirection, startDragHotspotDirection) / startEndDirection.sqrMagnitude;
            t = Mathf.Clamp01(t);

            transform.position = Vector3.Lerp(_startPosition, _endPosition.position, t);
            transform.rotation = Quaternion.Lerp(_startRotation, _endPosition.rotation, t);
            
            PercentageProgress = t;

            foreach (var rollableJoint in _rollableJoints)
            {
                // Target.localPosition is read every frame, so moving a target while dragging
                // changes where the joint ends up.
                rollableJoint.Transform.localPosition = Vector3.Lerp(rollableJoint.InitialPos, rollableJoint.Target.localPosition, t);
                rollableJoint.Transform.localRotation = Quaternion.Lerp(rollableJoint.InitialRot, rollableJoint.Target.localRotation, t);
            }

            // Exactly 1 completes without a snap. Otherwise, a fraction at or above the threshold
            // starts the snap, which sets _isSnapping before its first yield so later frames skip
            // this update.
            if (!_isComplete && PercentageProgress == 1)
                _isComplete = true;

            else if (_allowSnapping && PercentageProgress >= _snapOnPercentage)
                StartCoroutine(StartSnap());
        }

        /// <summary>
        /// The snap carries the body and its joints on to the end pose.
        /// </summary>
        private IEnumerator StartSnap()
        {
            _isSnapping = true;
            float currentProgress = PercentageProgress;
            float timer = 0f;

            while (timer <= _snapDuration)
            {
                // Progress rises linearly from where the drag left it to 1 over _snapDuration
                // seconds.
                float t = Mathf.Lerp(currentProgress, 1, timer / _snapDuration);
                t = Mathf.Clamp01(t);

                transform.position = Vector3.Lerp(_startPosition, _endPosition.position, t);
                transform.rotation = Quaternion.Lerp(_startRotation, _endPosition.rotation, t);

                foreach (var rollableJoint in _rollableJoints)
                {
                    rollableJoint.Transform.localPosition = Vector3.Lerp(rollableJoint.InitialPos, rollableJoint.Target.localPosition, t);
                    rollableJoint.Transform.localRotation = Quaternion.Lerp(rollableJoint.InitialRot, rollableJoint.Target.localRotation, t);
                }

                timer += Time.deltaTime;
                yield return null;
            }

            // The loop can end just short of 1, so the final body and joint poses are set exactly
            // here.
            transform.position = _endPosition.position;
            transform.rotation = _endPosition.rotation;

            foreach (var rollableJoint in _rollableJoints)
            {
                rollableJoint.Transform.localPosition = rollableJoint.Target.localPosition;
                rollableJoint.Transform.localRotation = rollableJoint.Target.localRotation;
            }

            _isSnapping = false;
            _isComplete = true;
            PercentageProgress = 1;

            yield return null;
        }
    }
}
