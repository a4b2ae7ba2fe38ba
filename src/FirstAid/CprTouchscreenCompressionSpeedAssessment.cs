/*
 * Touchscreen speed run: StartAssessment shows the compressions view, starts the input stream and
 * both analysers, shows the interlocked hands and starts the counter, whose event for reaching the
 * required count ends the run. FinishedAssessment reverses these steps and turns the stream's
 * result into the speed score.
 */
using System.Collections.Generic;
using WelmeLin.Logs;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenCompressionSpeedAssessment : CprTouchscreenAssessment
    {
        private int _compressionsRequired = 10;

        public CprTouchscreenCompressionSpeedAssessment(int compressionsRequired)
        {
            _compressionsRequired = compressionsRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();

            Singleton<CprTouchscreenManager>.Instance.MoveCameraToCompressionsView();

            CprCompressionInputStream.StartStream();
            SpeedAnalyser.StartCpr();
            DepthAnalyser.StartCpr();

            Singleton<CprTouchscreenManager>.Instance.CprHandSnapper.ToggleInterlockedHands(true);

            CompressionCounter.StartCounting(_compressionsRequired);
            CompressionCounter.OnRequiredCompressionsReached += FinishedAssessment;
        }

        public override void FinishedAssessment()
        {
            // Removed first so a repeated counter event does not finish the run twice.
            CompressionCounter.OnRequiredCompressionsReached -= FinishedAssessment;

            List<long> time = CprCompressionInputStream.StopStream();

            // With no data, a null or empty list, the speed score stays 0 and shows as 0%.
            float averageCompressionSpeed = 0;
            if (time != null && time.Count > 0)
            {
                averageCompressionSpeed = SpeedAnalyser.StopCpr(time);
            }

            // The depth analyser is stopped too, though only the speed result is scored.
            DepthAnalyser.StopCpr();

            Singleton<CprTouchscreenManager>.Instance.CprHandSnapper.ToggleInterlockedHands(false);

            LogManager.Log("CPR speed assessment - speed score is " + averageCompressionSpeed);
            Score = new CprCompressionSpeedScore(averageCompressionSpeed);

            base.FinishedAssessment();
        }
    }
}
