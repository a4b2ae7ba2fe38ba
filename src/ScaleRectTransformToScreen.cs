/*
 * Sets this RectTransform's x and y scale once in Awake from the screen width or height, mapping a
 * pixel range linearly onto a scale range and clamping at both ends.
 */
using UnityEngine;

[RequireComponent (typeof (RectTransform))]
public class ScaleRectTransformToScreen : MonoBehaviour
{
    public enum ScreenScaleType
    {
        ScaleToWidth,
        ScaleToHeight,
    }

    [SerializeField] private ScreenScaleType _screenScaleType;

    [SerializeField] private float _minScale = 1f;
    [SerializeField] private float _maxScale = 3f;

    [SerializeField] private float _minResolution = 1136f;
    [SerializeField] private float _maxResolution = 1920f;

    private void Awake()
    {
        float screenWidthOrHeight = 0;

        if (_screenScaleType == ScreenScaleType.ScaleToWidth) { screenWidthOrHeight = Screen.width; }
        else if (_screenScaleType == ScreenScaleType.ScaleToHeight) { screenWidthOrHeight = Screen.height; }
        // The chosen side is mapped onto 0..1 across the resolution range. With the defaults, a
        // 1528-pixel side gives (1528-1136)/(1920-1136) = 0.5, so the scale is 0.5*(3-1)+1 = 2.
        // Sides of 1136 or less give 1, and sides of 1920 or more give 3.
        float percentageValue     = (screenWidthOrHeight - _minResolution)/(_maxResolution - _minResolution);
        percentageValue = Mathf.Clamp01 (percentageValue);
        float scale = percentageValue*(_maxScale - _minScale) + _minScale;
        var   rect  = GetComponent<RectTransform>();
        rect.localScale = new Vector3 (scale, scale, 1f);
    }
}
