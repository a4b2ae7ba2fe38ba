using System.Collections;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class ProgressManager : Singleton<ProgressManager>
    {
        [SerializeField] private RectTransform _rect;

        private float _current;
        private float _max;

        [SerializeField] private float _fillAnimDuration = 0.5f;

        /// <summary>
        /// Each increment adds 1, as IncrementMax does.
        /// </summary>
        public void IncrementProgress() { UpdateFill (_current + 1); }

        public void UpdateProgress (float newProgress) { UpdateFill (newProgress); }

        public void IncrementMax()
        {
            _max++;
            UpdateFillImmediate();
        }

        public void UpdateMaxImmediate (float max)
        {
            _max = max;
            UpdateFillImmediate();
        }

        private void UpdateFillImmediate()
        {
            // Fill is the anchorMax.x fraction; example: current 500 and max 2000 give 0.25. A
            // _max of 0 gives a division by zero.
            float newPercent = _current/_max;
            _rect.anchorMax = new Vector2 (newPercent, _rect.anchorMax.y);
        }

        private void UpdateFill (float newProgress)
        {
            // Stops the running tween so two fills don't fight over the bar.
            iTween.Stop (gameObject);
            StopAllCoroutines();

            iTween.ValueTo (gameObject, new System.Collections.Hashtable
            {
                {"from", _current},
                {"to", newProgress},
                {"time", _fillAnimDuration},
                {"onupdatetarget", gameObject},
                {"onupdate", "TweenFill"},
                {"easeType", iTween.EaseType.easeInOutSine},
            });

            // Committed at once, so an increment called mid-animation adds to this target.
            _current = newProgress;

            StartCoroutine (DelayedUpdateCurrent (newProgress));
        }

        /// <summary>
        /// Sets _current to the same target again once the animation is over.
        /// </summary>
        private IEnumerator DelayedUpdateCurrent (float newProgress)
        {
            yield return new WaitForSeconds (_fillAnimDuration);
            _current = newProgress;
        }

        private void TweenFill (float value)
        {
            float newPercent = value/_max;
            _rect.anchorMax = new Vector2 (newPercent, _rect.anchorMax.y);
        }
    }
}
