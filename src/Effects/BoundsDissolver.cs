/*
 * Sweeps a dissolve effect vertically across a group of renderers by swapping their shaders for a
 * dissolve shader and moving the mask offset between the lowest and highest world Y of their
 * combined bounds over a set duration. DissolveIn activates the object and sweeps bottom to top;
 * DissolveOut sweeps top to bottom and can deactivate the object at the end. Each start stops any
 * running sweep, recomputes the bounds and installs the dissolve shader. The sweep ends by
 * restoring the shaders recorded in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Effects
{
    public class BoundsDissolver : MonoBehaviour
    {
        private Bounds _bounds;
        private Coroutine _dissolveCoroutine;
        private float _dissolveStartGlobalY;
        private float _dissolveEndGlobalY;

        [SerializeField] private List<Renderer> _renderers = new List<Renderer>();
        private List<string> _originalShaders = new List<string>();

        [SerializeField] private float _dissolveDuration = 2f;

        [SerializeField] private bool _toggleGameObject = true;

        private void Awake()
        {
            // Shader names are stored by index to match _renderers, so that list must keep its
            // order and size afterwards. Awake runs when DissolveIn first activates the object,
            // before the dissolve shader goes on.
            SaveOriginalShaders();
        }

        /// <summary>
        /// Puts the recorded shaders back when the application quits, which also covers a sweep
        /// still in progress.
        /// </summary>
        private void OnApplicationQuit()
        {
            RestoreOriginalShaders();
        }

        [ContextMenu("Dissolve in")]
        public void DissolveIn()
        {
            GetBounds();

            // Turn on
            gameObject.SetActive(true);

            if (_dissolveCoroutine != null)
            {
                StopCoroutine(_dissolveCoroutine);
            }

            ChangeToDissolveShader();

            _dissolveStartGlobalY = _bounds.min.y;
            _dissolveEndGlobalY = _bounds.max.y;

            _dissolveCoroutine = StartCoroutine(InternalDissolve(true));
        }

        [ContextMenu("Dissolve out")]
        public void DissolveOut()
        {
            GetBounds();

            if (_dissolveCoroutine != null)
            {
                StopCoroutine(_dissolveCoroutine);
            }

            ChangeToDissolveShader();

            _dissolveCoroutine = StartCoroutine(InternalDissolve(false));
        }

        private IEnumerator InternalDissolve(bool dissolvingIn)
        {
            // Start and end heights are chosen here by direction, replacing any values set by the
            // caller: in goes from min to max, out goes from max to min.
            _dissolveStartGlobalY = dissolvingIn ? _bounds.min.y : _bounds.max.y;
            _dissolveEndGlobalY = dissolvingIn ? _bounds.max.y : _bounds.min.y;
            
            Debug.Log("bounds min is " + _bounds.min.y);
            Debug.Log("bounds max y is " + _bounds.max.y);

            float timer = 0;

            while (timer <= _dissolveDuration)
            {
                timer += Time.deltaTime;

                // Remap range to 0-1
                float percentage = timer / _dissolveDuration;

                // Example: duration 2 and bounds Y from 0 to 3 put the mask at 1.5 when timer is
                // 1. Mathf.Lerp clamps, so a last step past the duration stays at the end height.
                float globalY = Mathf.Lerp(_dissolveStartGlobalY, _dissolveEndGlobalY, percentage);

                foreach (Renderer renderer in _renderers)
                {
                    renderer.material.SetFloat("_DissolveMaskOffset", globalY);
                }

                yield return null;
            }

            // Turn off
            if (!dissolvingIn && _toggleGameObject)
            {
                gameObject.SetActive(false);
            }

            RestoreOriginalShaders();
        }

        private void GetBounds()
        {
            // Requires at least one renderer; the union starts from the first renderer's bounds
            // and grows to enclose the rest.
            _bounds = _renderers[0].bounds;

            for (int i = 1; i < _renderers.Count; i++)
            {
                _bounds.Encapsulate(_renderers[i].bounds);
            }
        }

        private void SaveOriginalShaders()
        {
            _originalShaders.Clear();

            foreach (Renderer renderer in _renderers)
            {
                _originalShaders.Add(renderer.material.shader.name);
            }
        }

        private void ChangeToDissolveShader()
        {
            foreach (Renderer renderer in _renderers)
            {
                renderer.material.shader = Shader.Find("VacuumShaders/Advanced Dissolve/Unlit");
                renderer.material.SetFloat("_DissolveMask", 2);
            }
        }

        private void RestoreOriginalShaders()
        {
            for (int i = 0; i < _renderers.Count; i++)
            {
                // Shaders are looked up again by the names saved in the same index order as the
                // renderers.
                _renderers[i].material.shader = Shader.Find(_originalShaders[i]);
            }
        }
    }
}
