/*
 * Resizes the RectTransform once at Start so its size follows the screen aspect ratio while its
 * own width-to-height ratio stays fixed. Awake records the original size and ratio, which Start
 * then reads.
 */
using UnityEngine;

namespace WelmeLin.UI
{
    public class WorldSpaceCanvasScaler : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Vector2       _originalRectSizeDelta;
        private float         _originalRectAspectRatio;
        private float         _newScreenAspectRatio;
        float                 width, height;

        private void Awake()
        {
            _rectTransform           = GetComponent<RectTransform>();
            _originalRectSizeDelta   = _rectTransform.sizeDelta;
            _originalRectAspectRatio = _rectTransform.sizeDelta.x/_rectTransform.sizeDelta.y;
        }

        private void Start() { AdjustSize(); }

        private void AdjustSize()
        {
            _newScreenAspectRatio = (float)Screen.width/Screen.height;

            // Both branches give the same result: each side is multiplied by
            // screenRatio/originalRatio. For example, a 1600x900 rect (ratio 1.78) on a 2.0 screen
            // gives height = (2/1.78)*900 ≈ 1012 and width ≈ 1800.
            if (_newScreenAspectRatio > _originalRectAspectRatio)
            {
                height = (_newScreenAspectRatio/_originalRectAspectRatio)*_originalRectSizeDelta.y;
                width = height*_originalRectAspectRatio;
            }
            else
            {
                width = (_newScreenAspectRatio/_originalRectAspectRatio)*_originalRectSizeDelta.x;
                height = width/(_originalRectAspectRatio);
            }

            _rectTransform.sizeDelta = new Vector2 (width, height);
        }
    }
}
