/*
 * Drives a dissolve offset on a list of materials, optionally playing a clip, to fade an object in
 * or out over a given time. Start sets the mask mode, axis, inversion, and zero offset and noise
 * on every material. DissolveIn and DissolveOut then run a coroutine that steps a normalized
 * offset between 0 and 1, and SetOffset remaps that value into the configured range before writing
 * it. DissolveOut ends by deactivating the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace WelmeLin.Effects
{
    public class DissolveController : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _dissolveInAudioClip;
        [SerializeField] private AudioClip _dissolveOutAudioClip;

        [SerializeField] private List<Material> _materials = new List<Material>();

        [SerializeField, Range(0, 1)] private float _offset;
        [SerializeField] private int _axis = 1;
        [SerializeField] private bool _isGlobal = true;
        [SerializeField] private bool _isInverted = true;

        [SerializeField] private float _remapLowValue = -.5f;
        [SerializeField] private float _remapHighValue = 1f;

        private void Start()
        {
            ResetMaterial();
        }

        private void ResetMaterial()
        {
            SetGlobal(_isGlobal);
            SetAxis(_axis);
            SetOffset(0);
            SetNoise(0);
            SetInvert(_isInverted);
        }

        public void DissolveIn(float duration)
        {
            // Activation comes first, since StartCoroutine fails on an inactive object.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if(_audioSource != null & _dissolveInAudioClip != null)
            {
                _audioSource.clip = _dissolveInAudioClip;
                _audioSource.Play();
            }

            // An earlier sweep is stopped, so it neither fights this one nor deactivates the object.
            StopAllCoroutines();
            StartCoroutine(DissolveToValue(0, 1, duration));
        }

        public void DissolveOut(float duration)
        {
            if (_audioSource != null & _dissolveOutAudioClip != null)
            {
                _audioSource.clip = _dissolveOutAudioClip;
                _audioSource.Play();
            }

            // As in DissolveIn, a running sweep is stopped, so only the newest one moves the
            // offset.
            StopAllCoroutines();
            StartCoroutine(DissolveToValue(1, 0, duration));
        }

        private IEnumerator DissolveToValue(float valueFrom, float valueTo, float duration)
        {
            var timer = 0f;

            while (timer <= duration)
            {
                var newValue = Mathf.Lerp(valueFrom, valueTo, timer / duration);

                SetOffset(newValue);

                timer += Time.deltaTime;

                yield return null;
            }

            // The loop sets the offset before it advances the timer, so its last frame can fall
            // short of the target; this line sets the exact end value.
            SetOffset(valueTo);

            // Only a sweep down to 0 deactivates the object.
            if (valueTo == 0)
            {
                gameObject.SetActive(false);
            }
        }

        public void SetGlobal(bool value)
        {
            _isGlobal = value;

            foreach (var material in _materials)
            {
                // All five mask keywords are cleared first, so exactly one mode, global or local
                // axis, stays enabled.
                material.DisableKeyword("_DISSOLVEMASK_NONE");
                material.DisableKeyword("_DISSOLVEMASK_AXIS_LOCAL");
                material.DisableKeyword("_DISSOLVEMASK_AXIS_GLOBAL");
                material.DisableKeyword("_DISSOLVEMASK_PLANE");
                material.DisableKeyword("_DISSOLVEMASK_SPHERE");

                if (_isGlobal)
                {
                    material.EnableKeyword("_DISSOLVEMASK_AXIS_GLOBAL");
                }
                else
                {
                    material.EnableKeyword("_DISSOLVEMASK_AXIS_LOCAL");
                }
            }
        }

        public void SetAxis(int value)
        {
            // _axis is kept so that a later ResetMaterial reapplies it.
            _axis = value;

            foreach (var material in _materials)
            {
                material.SetFloat("_DissolveCutoffAxis", _axis);
            }
        }

        public void SetOffset(float value)
        {
            foreach (var material in _materials)
            {
                material.SetFloat("_DissolveMaskOffset", RemapOffsetValue(value));
            }
        }

        public void SetNoise(float value)
        {
            foreach (var material in _materials)
            {
                material.SetFloat("_DissolveNoiseStrength", value);
            }
        }

        public void SetInvert(bool value)
        {
            foreach (var material in _materials)
            {
                material.SetFloat("_DissolveAxisInvert", value ? -1 : 1);
            }
        }

        private float RemapOffsetValue(float value)
        {
            // Maps 0..1 onto the configured range. With the defaults -0.5 and 1, an input of 0
            // gives -0.5, 0.5 gives 0.25 and 1 gives 1.
            return Mathf.Lerp(_remapLowValue, _remapHighValue, value);
        }
    }
}
