/*
 * A singleton that fades an overlay Image by tweening its alpha with iTween, which calls
 * TweenFadeValue with each eased value. FadeIn sets the given color at full opacity and tweens the
 * alpha to 0. FadeOut sets the color transparent and tweens the alpha to 1. The instant variants
 * only set the alpha of the current color and never read their color argument.
 */
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class FadeManager : Singleton<FadeManager>
    {
        [SerializeField] private Image _image;

        public void FadeIn (Color color, float duration)
        {
            color.a      = 1f;
            _image.color = color;

            // iTween looks up the onupdate method by name on onupdatetarget at every step, so
            // TweenFadeValue must keep that exact name.
            iTween.ValueTo (gameObject, new System.Collections.Hashtable
            {
                {"from", 1f},
                {"to", 0f},
                {"time", duration},
                {"onupdatetarget", gameObject},
                {"onupdate", "TweenFadeValue"},
                {"easeType", iTween.EaseType.easeInOutSine},
            });
        }

        public void FadeOut (Color color, float duration)
        {
            color.a      = 0f;
            _image.color = color;

            iTween.ValueTo (gameObject, new System.Collections.Hashtable
            {
                {"from", 0f},
                {"to", 1f},
                {"time", duration},
                {"onupdatetarget", gameObject},
                {"onupdate", "TweenFadeValue"},
                {"easeType", iTween.EaseType.easeInOutSine},
            });
        }

        public void FadeInInstant (Color color)
        {
            Color col   = _image.color;
            col.a       = 0f;
            _image.color = col;
        }

        public void FadeOutInstant (Color color)
        {
            Color col   = _image.color;
            col.a       = 1f;
            _image.color = col;
        }

        /// <summary>
        /// Writes only the alpha, keeping the RGB set by FadeIn or FadeOut.
        /// </summary>
        private void TweenFadeValue (float value)
        {
            Color newColor = _image.color;
            newColor.a     = value;
            _image.color   = newColor;
        }
    }
}
