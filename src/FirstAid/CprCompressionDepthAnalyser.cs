/*
 * Converts each streamed depth sample into a 0..1 fraction of _maxDepth and, while monitoring is
 * on, drives the depth UI, blood flow, chest blend shape and hand animator with it. The input
 * stream calls GetStreamedData for each parsed sample, and StartCpr and StopCpr gate that path.
 * Awake gives the depth UI a reference to this component. The StopCpr overload that takes peaks
 * also scores depth as an average on 0..100 from differences between neighbouring peaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprCompressionDepthAnalyser : MonoBehaviour
    {
        [SerializeField]
        private CprCompressionDepthUI _cprDepthUI;

        [SerializeField]
        private CprBloodFlow _cprBloodFlow;

        [SerializeField]
        private Animator _interlockedHandsAnimator;

        [SerializeField]
        private SkinnedMeshRenderer _chestCompressionMeshRenderer;

        private bool _isMonitoring;

        // Clamps and params
        private int _maxDepth = 60;
        private int _compressClamp = 50;
        private int _releaseClamp = 6;
        private int _depthAssessmentMinimumRelease = 20;

        // Externally controlled properties
        public int MaxDepth => _maxDepth;
        public int CompressClamp => _compressClamp;
        public int ReleaseClamp => _releaseClamp;
        public int DepthAssessmentMinimumRelease => _depthAssessmentMinimumRelease;
        public SkinnedMeshRenderer ChestCompressionMeshRenderer { get => _chestCompressionMeshRenderer; set => _chestCompressionMeshRenderer = value; }

        public event Action<float> OnStreamedDataReceived;

        private void Awake()
        {
            _cprDepthUI.DepthController = this;
        }

        public void GetStreamedData(float compressionDepth)
        {
            // Samples that arrive before StartCpr or after StopCpr are dropped, and
            // OnStreamedDataReceived is not raised for them.
            if (!_isMonitoring) return;

            float compressionPercentage = CalculateCompressionPercentage(compressionDepth);

            ShowDepthVisuals(compressionPercentage);

            // Listeners receive the raw depth, not the 0..1 fraction.
            OnStreamedDataReceived?.Invoke(compressionDepth);
        }

        public float CalculateCompressionPercentage(float compressionDepth)
        {
            // With _maxDepth 60, a depth of 30 gives 0.5, a depth of 75 clamps to 60 and gives 1,
            // and any negative depth gives 0.
            float clampedValue = Mathf.Clamp(compressionDepth, 0, _maxDepth);
            return clampedValue / _maxDepth;
        }

        public void ShowDepthVisuals(float compressionPercentage)
        {
            UpdateUI(compressionPercentage);
            PumpBloodVisuals(compressionPercentage);
            AnimatePatient(compressionPercentage);
            AnimateInterlockedHands(compressionPercentage);
        }

        public void UpdateUI(float compressionPercentage)
        {
            _cprDepthUI.OnCompress(compressionPercentage);
        }

        private void PumpBloodVisuals(float compressionPercentage)
        {
            // Blood flow is optional here. The UI, mesh renderer and animator are used without a
            // null check.
            if (_cprBloodFlow != null)
                _cprBloodFlow.OnCompress(compressionPercentage);
        }

        private void AnimatePatient(float compressionPercentage)
        {
            // Blend shape 0 takes weights on a 0..100 scale, hence the multiplication by 100.
            _chestCompressionMeshRenderer.SetBlendShapeWeight(0, compressionPercentage * 100);
        }

        private void AnimateInterlockedHands(float compressionPercentage)
        {
            // The animator is not updated while the hands object is inactive in the hierarchy.
            if (_interlockedHandsAnimator.gameObject.activeInHierarchy)
                _interlockedHandsAnimator.SetFloat("CompressedPercentage", compressionPercentage);
        }

        public void StartCpr()
        {
            _isMonitoring = true;
        }

        public void StopCpr()
        {
            _isMonitoring = false;
        }

        /// <summary>
        /// Does the same as StopCpr() and also returns the depth score for the given peaks.
        /// </summary>
        public float StopCpr(List<Peak> centerPeaks)
        {
            _isMonitoring = false;
            return CalculateDepthScore(centerPeaks);
        }

        private float CalculateDepthScore(List<Peak> centerPeaks)
        {
            // Calculate the compressions & averages first
            if (centerPeaks.Count < 2)
                return 0;

            // Each pair of neighbouring peaks gives one difference of raw values, so n peaks give
            // n-1 entries. Both maximum-to-minimum and minimum-to-maximum pairs count.
            float[] compressions = new float[centerPeaks.Count - 1];
            for (int i = 0; i < centerPeaks.Count - 1; i++)
            {
                float firstValue = centerPeaks[i].OriginalValue;
                float secondValue = centerPeaks[i + 1].OriginalValue;
                compressions[i] = Mathf.Abs(secondValue - firstValue);
            }

            // Adjust actual compressions to reflect the % style for scoring
            float[] compressionScores = new float[compressions.Length];
            for (int i = 0; i < compressionScores.Length; i++)
            {
                // A difference below _releaseClamp scores 0, and one above _compressClamp scores
                // 100.
                var boundedCompression = Mathf.Clamp(compressions[i], _releaseClamp, _compressClamp);
                // The value is offset from the release clamp and divided by the clamp span.
                // Example with clamps 6..50: a difference of 6 gives 0, 28 gives 50 and 50 gives 100.
                compressionScores[i] = (((boundedCompression - _releaseClamp) / (_compressClamp - _releaseClamp)) * 100);
            }

            // Calculate average score
            float averageScore = compressionScores.Sum() / compressionScores.Length;
            // Caps the mean at 0..100.
            averageScore = Mathf.Clamp(averageScore, 0, 100);

            return averageScore;
        }

    }
}
