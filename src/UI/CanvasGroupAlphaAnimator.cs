/*
 * Fades a CanvasGroup in or out over _duration with iTween, which calls UpdateAlpha by name with
 * each tweened value.
 */
using System.Collections;
using UnityEngine;


namespace WelmeLin.UI
{
    public class CanvasGroupAlphaAnimator : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private float _duration = 0.5f;

        public void Show(float delay)
        {
            // Show always starts from 0 and Hide from 1, so alpha jumps if the group is mid-fade.
            iTween.ValueTo(gameObject, new Hashtable
            {
                {"from", 0},
                {"to", 1},
                {"time", _duration},
                {"delay", delay},
                {"easeType", iTween.EaseType.easeInOutSine},
                {"onupdate", "UpdateAlpha"}
            });
        }

        public void Hide(float delay)
        {
            iTween.ValueTo(gameObject, new Hashtable
            {
                {"from", 1},
                {"to", 0},
                {"time", _duration},
                {"delay", delay},
                {"easeType", iTween.EaseType.easeInOutSine},
                {"onupdate", "UpdateAlpha"}
            });
        }

        private void UpdateAlpha(float newValue)
        {
            _canvasGroup.alpha = newValue;

            // Raycasts pass through only at exactly 0, so the group blocks input during a whole
            // fade and stops only once Hide ends.
            _canvasGroup.blocksRaycasts = _canvasGroup.alpha == 0f ? false : true;
        }
    }
}
