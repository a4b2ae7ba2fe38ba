/*
 * Draws a compression depth gauge from radial fill images: a background arc, a fill arc for the
 * current depth, and two highlighted bands for the acceptable released and compressed ranges.
 * Start sizes and rotates the arcs from the analyser's clamp and maximum depth values, so
 * DepthController must be assigned before then. OnCompress then passes each new depth fraction to
 * the fill arc, scaled to the arc's share of a full circle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    /// <summary>
    /// This script uses the DepthController which analyses the depth of the compression, and displays it on the UI.
    /// </summary>
    public class CprCompressionDepthUI : MonoBehaviour
    {
        [SerializeField]
        private Image _arcBackgroundImage;

        [SerializeField]
        private Image _arcFillImage;

        [SerializeField]
        private Image _correctRangeCompressedImage;

        [SerializeField]
        private Image _correctRangeReleasedImage;

        [SerializeField]
        private GameObject _feedbackText;

        public CprCompressionDepthAnalyser DepthController { get; set; }

        [SerializeField]
        private float _arcRadialPercentage = 0.75f;

        private float _minAcceptableReleasedRangePercentage;
        private float _maxAcceptabledReleasedRangePercentage;

        private float _minAcceptableCompressedRangePercentage;
        private float _maxAcceptableCompressedRangePercentage;

        // This threshold is used to reset arc fill to 0 when player is adjusting CPR gadget 
        private float _jumpAdjustmentThreshold = .1f; 

        private void Start()
        {
            SetUpArc();
        }

        private void SetUpArc()
        {
            _minAcceptableReleasedRangePercentage = 0;
            // Bands are fractions of the maximum depth: released runs from 0 to
            // ReleaseClamp/MaxDepth, and compressed runs from CompressClamp/MaxDepth to 1.
            _maxAcceptabledReleasedRangePercentage = (float)DepthController.ReleaseClamp / DepthController.MaxDepth;

            _minAcceptableCompressedRangePercentage = (float)DepthController.CompressClamp / DepthController.MaxDepth;
            _maxAcceptableCompressedRangePercentage = 1;

            // Arc Background
            var arcAngle = _arcBackgroundImage.GetComponent<RectTransform>().localEulerAngles;

            // Offset 90 degrees to flip it upwards
            arcAngle.z = (360 - (360 - 360 * _arcRadialPercentage) / 2) + 90;
            // With the default 0.75, the arc spans 270 degrees and leaves a 90-degree gap, and the
            // angle works out to 360 - 45 + 90 = 405.
            _arcBackgroundImage.GetComponent<RectTransform>().localEulerAngles = arcAngle;
            _arcBackgroundImage.fillAmount = _arcRadialPercentage;

            // Arc Fill
            _arcFillImage.GetComponent<RectTransform>().localEulerAngles = arcAngle;
            _arcFillImage.fillAmount = 0;

            // Correct Range Start Angle (0 - 270 percentage)
            float absStartAngle = arcAngle.z;
            float absEndAngle = arcAngle.z - 360 * _arcRadialPercentage;

            // Correct Range - Compressed
            var correctRangeAngle = _correctRangeCompressedImage.GetComponent<RectTransform>().localEulerAngles;

            // Starts the compressed band partway along the 270-degree sweep. With
            // CompressClamp/MaxDepth at 0.8, it sits at 405 - 270 × 0.8 = 189 degrees and fills (1
            // - 0.8) × 0.75 = 0.15.
            correctRangeAngle.z = absStartAngle - (Mathf.Abs(Mathf.Abs(absEndAngle) - Mathf.Abs(absStartAngle)) * _minAcceptableCompressedRangePercentage);
            _correctRangeCompressedImage.GetComponent<RectTransform>().localEulerAngles = correctRangeAngle;
            _correctRangeCompressedImage.fillAmount = (_maxAcceptableCompressedRangePercentage - _minAcceptableCompressedRangePercentage) * _arcRadialPercentage;

            // Correct Range - Released
            var correctRangeReleasedAngle = _correctRangeReleasedImage.GetComponent<RectTransform>().localEulerAngles;
            // The released band starts where the arc starts, because its range begins at 0.
            correctRangeReleasedAngle.z = absStartAngle;

            _correctRangeReleasedImage.GetComponent<RectTransform>().localEulerAngles = correctRangeReleasedAngle;
            _correctRangeReleasedImage.fillAmount = (_maxAcceptabledReleasedRangePercentage - _minAcceptableReleasedRangePercentage) * _arcRadialPercentage;
        }

        public void OnCompress(float depthPercentage)
        {
            var depthPercentageAdjusted = depthPercentage;

            // Depths at or below 0.1 show as empty; for example, 0.08 draws nothing while 0.5
            // draws a fill of 0.375.
            if (depthPercentageAdjusted <= _jumpAdjustmentThreshold)
            {
                depthPercentageAdjusted = 0;
            }

            SetArcFillPercentage(depthPercentageAdjusted);
        }

        public void SetArcFillPercentage(float percentage)
        {
            // A full depth of 1 fills only the arc's 0.75 share, which matches the background arc.
            var adjustedPercentage = percentage * _arcRadialPercentage;

            // Set Fill Amount
            _arcFillImage.fillAmount = adjustedPercentage;
        }
    }
}
