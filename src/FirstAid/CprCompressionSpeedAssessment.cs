/*
 * Scores compression speed over a fixed number of compressions. StartAssessment starts the input
 * stream, both analysers, the hand snapper and the counter, and the counter's
 * OnRequiredCompressionsReached ends the assessment. FinishedAssessment turns the recorded stream
 * into peaks and lets the speed analyser score them.
 */
using System.Collections.Generic;
using WelmeLin.Logs;

namespace WelmeLin.FirstAid
{
    public class CprCompressionSpeedAssessment : CprAssessment
    {
        private int _compressionsRequired = 10;

        public CprCompressionSpeedAssessment(int compressionsRequired)
        {
            _compressionsRequired = compressionsRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();

            // Start listening for compressions
            CprCompressionInputStream.StartStream();
            SpeedAnalyser.StartCpr();
            DepthAnalyser.StartCpr();
            CprManager.Instance.CprHandSnapper.StartCpr();

            CompressionCounter.StartCounting(_compressionsRequired);
            CompressionCounter.OnRequiredCompressionsReached += FinishedAssessment;
        }

        public override void FinishedAssessment()
        {
            CompressionCounter.OnRequiredCompressionsReached -= FinishedAssessment;

            List<CprData> datastream = CprCompressionInputStream.StopStream();
            List<Peak> peaks = DatastreamAnalyser.ProcessDatastream(datastream);

            float score = 0;

            // With no detected peaks the score stays 0 and the speed analyser's scoring is
            // skipped.
            if (peaks != null && peaks.Count > 0)
            {
                score = SpeedAnalyser.StopCpr(peaks);
            }

            // The depth analyser runs alongside but is stopped without peaks, since only speed is
            // scored here.
            DepthAnalyser.StopCpr();
            CprManager.Instance.CprHandSnapper.StopCpr();

            LogManager.Log("CPR speed assessment - speed score is " + score);
            Score = new CprCompressionSpeedScore(score);

            base.FinishedAssessment();
        }
    }
}
