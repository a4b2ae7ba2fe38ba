/*
 * Fades an object in and out by driving the _StartPoint of each listed renderer's material between
 * a per-subobject invisible value and visible value. Materialize and Dematerialize set the
 * direction and starting point, play an optional clip, and start a coroutine that waits out the
 * transition duration before ending the transition. While it runs, Update moves a single 0-to-1
 * progress value that all subobjects share. Enabling the object can start materializing on its
 * own, and dematerializing deactivates the object at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Effects
{
    /// <summary>
    /// Script that will support object materialize/dematerialize effect (shader must support)
    /// </summary>
    public class Materializable : MonoBehaviour
    {
        // Audio properties
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _materializeAudioClip;
        [SerializeField] private AudioClip _dematerializeAudioClip;

        [SerializeField] private bool _materializeOnEnable = true;

        [SerializeField] private float _transitionDuration = 2f;

        [SerializeField] private List<MaterializableSubobject> _subObjects = new List<MaterializableSubobject>();

        private bool _isTransitioning;
        private bool _isMaterializing;
        private float _lerp;

        [System.Serializable]
        public class MaterializableSubobject
        {
            public Renderer Renderer;
            public float InvisibleAmount;
            public float VisibleAmount;
            public bool UseSharedMaterial = false;

            [HideInInspector] public Material Material;
        }

        public bool IsMaterialized { get; set; }

        private void Awake()
        {
            foreach (var subObject in _subObjects)
            {
                // .material gives this renderer its own copy of the material, while sharedMaterial
                // is the asset itself, so changes to it show on every renderer that uses it.
                subObject.Material = subObject.UseSharedMaterial
                                     ? subObject.Renderer.sharedMaterial
                                     : subObject.Renderer.material;
            }
        }

        private void OnDestroy()
        {
            foreach (var subObject in _subObjects)
            {
                // The copies made by .material are this object's own and go with it.
                if (!subObject.UseSharedMaterial)
                {
                    Destroy(subObject.Material);
                }
            }
        }

        private void OnEnable()
        {
            if (_materializeOnEnable)
            {
                Materialize();
            }
        }

        private void Update()
        {
            if (!_isTransitioning)
            {
                return;
            }

            if (_isMaterializing)
            {
                // Progress moves by 1 per transition duration: with 2 seconds and 0.02-second
                // frames it changes by 0.01 a frame. Mathf.Lerp clamps, so any overshoot past 0 or
                // 1 holds the end values.
                _lerp += Time.deltaTime * (1f / _transitionDuration);
            }
            else
            {
                _lerp -= Time.deltaTime * (1f / _transitionDuration);
            }

            foreach (var subObject in _subObjects)
            {
                // Progress 0 gives InvisibleAmount and progress 1 gives VisibleAmount; with
                // amounts 0 and 10, progress 0.25 gives 2.5.
                var value = Mathf.Lerp(subObject.InvisibleAmount, subObject.VisibleAmount, _lerp);

                subObject.Material.SetFloat("_StartPoint", value);
            }
        }

        public void MaterializeToggle(bool state)
        {
            if (state)
            {
                Materialize();
            }
            else
            {
                Dematerialize();
            }
        }

        [ContextMenu("Materialize")]
        public void Materialize()
        {
            // Progress restarts from fully invisible on each call, even if a dematerialize was
            // halfway through.
            _lerp = 0f;

            // If the object was inactive, this also runs OnEnable, which may call Materialize
            // again before this call continues.
            gameObject.SetActive(true);

            _isTransitioning = true;
            _isMaterializing = true;

            if(_audioSource != null && _materializeAudioClip != null)
            {
                _audioSource.clip = _materializeAudioClip;
                _audioSource.Play();
            }

            // A pending wait of an earlier call would end this transition early.
            StopAllCoroutines();
            StartCoroutine(DelayedMaterialize());
        }

        private System.Collections.IEnumerator DelayedMaterialize()
        {
            yield return new WaitForSeconds(_transitionDuration);

            // IsMaterialized changes only when the wait completes, not when the transition begins.
            _isTransitioning = false;
            IsMaterialized = true;
        }

        [ContextMenu("Dematerialize")]
        public void Dematerialize()
        {
            // Starts from fully visible and counts down.
            _lerp = 1f;

            _isTransitioning = true;
            _isMaterializing = false;

            if (_audioSource != null && _dematerializeAudioClip != null)
            {
                _audioSource.clip = _dematerializeAudioClip;
                _audioSource.Play();
            }

            StopAllCoroutines();
            StartCoroutine(DelayedDematerialize());
        }

        private System.Collections.IEnumerator DelayedDematerialize()
        {
            yield return new WaitForSeconds(_transitionDuration);

            _isTransitioning = false;
            IsMaterialized = false;

            gameObject.SetActive(false);
        }
    }
}
