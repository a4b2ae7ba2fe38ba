/*
 * Drives one named blend shape on several skinned meshes from how far a drag hotspot has travelled
 * along a straight path from this object's start position to _endPosition. Each frame Update
 * projects the hotspot onto that path and maps the clamped fraction to a weight between
 * _startValue and _endValue. Once the fraction passes _snapOnPercentage, a snap finishes the rest
 * of the way. MoveToValue animates the weight directly, and while it or a snap runs, Update leaves
 * the weights alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class MovableBlendshape : MonoBehaviour
    {
        [Serializable]
        public class Blendshape
        {
            /// <summary>
            /// The blend shape index is looked up by name on this Mesh, then applied to this
            /// renderer.
            /// </summary>
            public SkinnedMeshRenderer  SkinnedMeshRenderer;
            public Mesh                 Mesh;
        }


        [SerializeField]
        private List<Blendshape>    _blendshapes = new List<Blendshape>();
        [SerializeField]
        private string              _blendshapeName;
        [SerializeField]
        private float               _startValue;
        [SerializeField]
        private float               _endValue;
        /// <summary>
        /// Captured in Start, so the path begins wherever this object stood then; moving the object
        /// later does not shift the path.
        /// </summary>
        private Vector3             _startPosition;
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
        public DragBlendshape       DragBlendshape;
        private bool                _isSnapping;
        private bool                _isComplete;
        public float                PercentageProgress;
        public bool                 IsInitialised;
        private Coroutine           _moveCoroutine;
        private bool                _isMoving;


        private void Start()
        {
            _startPosition = transform.position;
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

            if (_isMoving)
                return;

            if (_endPosition == null)
                return;

            float t;
            Vector3 startEndDirection = _endPosition.position - _startPosition;
            Vector3 startDragHotspotDirection = _dragHotspot.position - _startPosition;
            // Projects the hotspot onto the start-to-end path: for start (0,0,0), end (2,0,0) and
            // hotspot (1.5,1,0), the dot product is 3 and the squared length 4, so t is 0.75.
            // Clamping keeps positions behind the start or past the end at 0 or 1.
            t = Vector3.Dot(startEndDirection, startDragHotspotDirection) / startEndDirection.sqrMagnitude;
            t = Mathf.Clamp01(t);

            // With _startValue 0 and _endValue 100, the 0.75 above gives a weight of 75.
            float value = Mathf.Lerp(_startValue, _endValue, t);

            foreach (var blendshape in _blendshapes)
            {
                blendshape.SkinnedMeshRenderer.SetBlendShapeWeight(blendshape.Mesh.GetBlendShapeIndex(_blendshapeName), value);
            }

            PercentageProgress = t;

            // The exact value 1 marks completion without a snap. Once complete, which only reaches
            // this point when locking is off, a fraction at or above the threshold starts another
            // snap instead.
            if (!_isComplete && PercentageProgress == 1)
                _isComplete = true;

            else if (_allowSnapping && PercentageProgress >= _snapOnPercentage)
                StartCoroutine(StartSnap());
        }

        public void MoveToValue(float value, float duration)
        {
            if (_moveCoroutine != null)
                StopCoroutine(_moveCoroutine);

            // Also ends any snap in progress; stopping here, before the move starts, leaves the move running.
            StopAllCoroutines();
            _moveCoroutine = StartCoroutine(MoveTo(value, duration));
        }

        public void MoveToStart(float duration)
        {
            MoveToValue(_startValue, duration);
        }

        public void MoveToEnd(float duration)
        {
            MoveToValue(_endValue, duration);
        }

        /// <summary>
        /// A snap that MoveToValue ended leaves its flag set, so it is cleared here.
        /// </summary>
        private IEnumerator MoveTo(float value, float duration)
        {
            _isSnapping = false;

            _isMoving = true;
            float timer = 0f;

            while (timer <= duration)
            {
                foreach (var blendshape in _blendshapes)
                {
                    float currentvalue = blendshape.SkinnedMeshRenderer.GetBlendShapeWeight(blendshape.Mesh.GetBlendShapeIndex(_blendshapeName));
                    // Lerps from the current weight each frame, so motion eases out rather than
                    // being linear; with duration 0 the loop body runs once and sets the value.
                    float newValue = Mathf.Lerp(currentvalue, value, duration > 0f ? timer / duration : 1f);
                    blendshape.SkinnedMeshRenderer.SetBlendShapeWeight(blendshape.Mesh.GetBlendShapeIndex(_blendshapeName), newValue);
                }

                timer += Time.deltaTime;
                yield return null;
            }

            _isMoving = false;
        }

        private IEnumerator StartSnap()
        {
            // StartCoroutine runs this body up to its first yield at once, so the flag is set
            // before Update returns and later frames skip their own projection.
            _isSnapping = true;
            float timer = 0f;

            while (timer <= _snapDuration)
            {
                foreach (var blendshape in _blendshapes)
                {
                    float currentBlendshapeValue = blendshape.SkinnedMeshRenderer.GetBlendShapeWeight(blendshape.Mesh.GetBlendShapeIndex(_blendshapeName));
                    // Each frame closes a share of the remaining gap to _endValue, a share that
                    // grows with elapsed time, so the weight eases out over about _snapDuration
                    // seconds.
                    float value = Mathf.Lerp(currentBlendshapeValue, _endValue, timer / _snapDuration);
                    blendshape.SkinnedMeshRenderer.SetBlendShapeWeight(blendshape.Mesh.GetBlendShapeIndex(_blendshapeName), value);
                }

                timer += Time.deltaTime;
                yield return null;
            }

            _isSnapping = false;
            // Marking completion stops Update while _lockOnComplete is on, leaving the weight
            // where the snap put it.
            _isComplete = true;
            PercentageProgress = 1;

            yield return null;
        }
    }
}
