/*
 * Fades the attached Image's alpha after a delay, either on Start or when Fade is called. A
 * coroutine steps a linear interpolation once per frame and then snaps to the end value. With
 * _fadeOut set, the alpha runs from 0 up to 1; otherwise it runs from 1 down to 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    [RequireComponent (typeof (Image))]
    public class FadeImageAlpha : MonoBehaviour
    {
        [SerializeField] private float _delay;
        [SerializeField] private float _duration;
        [SerializeField] private bool  _fadeOut = true;
        [SerializeField] private bool  _loadOnStart;

        private Image _image;

        private void Start()
        {
            _image = GetComponent<Image>();

            if (_loadOnStart) { Fade(); }
        }

        /// <summary>
        /// Depends on _image being fetched in Start. Overlapping calls start separate coroutines,
        /// and each one writes the alpha every frame.
        /// </summary>
        public void Fade() { StartCoroutine (FadeAfterDelay()); }

        private IEnumerator FadeAfterDelay()
        {
            yield return new WaitForSeconds (_delay);

            float valueFrom = _fadeOut ? 0 : 1;
            float valueTo   = _fadeOut ? 1 : 0;
            float timer     = 0;

            // The loop stops on the last frame before timer passes _duration, so valueTo is set
            // after it; a zero duration goes straight to valueTo.
            while (timer <= _duration)
            {
                // With a duration of 2 and a timer of 0.5, the fraction is 0.25, so a fade-out
                // alpha is 0.25.
                float newValue = Mathf.Lerp (valueFrom, valueTo, _duration > 0 ? timer/_duration : 1);
                Color newColor = _image.color;
                newColor.a     = newValue;
                _image.color   = newColor;

                timer += Time.deltaTime;

                yield return null;
            }

            Color finalColor = _image.color;
            finalColor.a     = valueTo;
            _image.color     = finalColor;
        }
    }
}
