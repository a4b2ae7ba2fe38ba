/*
 * Touchscreen depth run: each compression from the input stream is counted and shown on the
 * counter. Reaching the required count ends the run, stops the stream, hides the interlocked hands
 * and records a depth score of 100.
 */
using WelmeLin.Logs;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenCompressionDepthAssessment : CprTouchscreenAssessment
    {
        private int _compressionsCompleted;
        private int _compressionsRequired = 10;

        public CprTouchscreenCompressionDepthAssessment(int compressionsRequired)
        {
            _compressionsRequired = compressionsRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();

            CprCompressionInputStream.StartStream();
            // Removed again in FinishedAssessment, so a later run of the stream does not reach it.
            CprCompressionInputStream.OnCompressedEvent += OnCompressionDetected;

            Singleton<CprTouchscreenManager>.Instance.CprHandSnapper.ToggleInterlockedHands(true);
        }

        private void OnCompressionDetected()
        {
            OnCompressed();

            // With 10 required, the tenth event brings the count to 10 and finishes; a target of
            // zero or less finishes on the first event.
            if (_compressionsCompleted >= _compressionsRequired)
            {
                FinishedAssessment();
            }
        }

        /// <summary>
        /// Counting through this public method alone never finishes the run; only
        /// OnCompressionDetected checks the target.
        /// </summary>
        public void OnCompressed()
        {
            _compressionsCompleted++;

            CompressionCounter.UpdateCompressionText(_compressionsCompleted, _compressionsRequired);
        }

        public override void FinishedAssessment()
        {
            CprCompressionInputStream.OnCompressedEvent -= OnCompressionDetected;
            CprCompressionInputStream.StopStream();

            Singleton<CprTouchscreenManager>.Instance.CprHandSnapper.ToggleInterlockedHands(false);
            LogManager.Log("CPR depth assessment - depth score is " + 100);
            Score = new CprCompressionDepthScore(100);

            base.FinishedAssessment();
        }
    }
}
