/*
 * Runs a number of CPR cycles, each one a set of CompressionsPerSet compressions followed by
 * BreathsPerSet breaths. Control passes from StartCompressions to FinishedCompressions when the
 * counter hits the set size, then to StartBreaths. FinishedBreaths then either loops back or ends
 * the assessment. Each compression set adds one entry to _fullCycleScores, and FinishedAssessment
 * averages those entries into the final score.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Logs;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprFullCyclesAssessment : CprAssessment
    {
        private int _cyclesCompleted;
        private int _fullCyclesRequired = 1;

        /// <summary>
        /// One entry per finished compression set; cleared on each start so that a reused instance
        /// does not mix runs.
        /// </summary>
        private List<CprFullCycleScore> _fullCycleScores = new List<CprFullCycleScore>();

        public CprFullCyclesAssessment(int fullCyclesRequired)
        {
            _fullCyclesRequired = fullCyclesRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();
            _fullCycleScores.Clear();
            _cyclesCompleted = 0;

            StartCompressions();
        }

        private void StartCompressions()
        {
            // Start listening for compressions
            CprCompressionInputStream.StartStream();
            DepthAnalyser.StartCpr();
            SpeedAnalyser.StartCpr();
            CprManager.Instance.CprHandSnapper.StartCpr();

            CompressionCounter.StartCounting(CprManager.Instance.CompressionsPerSet);
            CompressionCounter.OnRequiredCompressionsReached += FinishedCompressions;
        }

        private void FinishedCompressions()
        {
            CompressionCounter.OnRequiredCompressionsReached -= FinishedCompressions;

            List<CprData> datastream = CprCompressionInputStream.StopStream();
            List<Peak> peaks = DatastreamAnalyser.ProcessDatastream(datastream);
            float score = 0;
            float speedPercentage = 0;
            float depthPercentage = 0;

            if (peaks != null && peaks.Count > 0)
            {
                depthPercentage = DepthAnalyser.StopCpr(peaks);
                speedPercentage = SpeedAnalyser.StopCpr(peaks);
                // A set's score is the plain mean; for example, depth 80 and speed 60 give 70.
                score = (depthPercentage + speedPercentage) / 2;
            }

            // The required and taken counts are both the set size, because this path is reached
            // only when the counter reports the full set.
            _fullCycleScores.Add(new CprFullCycleScore(score, depthPercentage, speedPercentage,
                CprManager.Instance.CompressionsPerSet, CprManager.Instance.CompressionsPerSet));

            CprManager.Instance.CprHandSnapper.StopCpr();

            StartBreaths();
        }

        private void StartBreaths()
        {
            // Start listening for breaths
            BreathAnalyser.StartBreaths(CprManager.Instance.BreathsPerSet);
            BreathAnalyser.OnBreathsFinished += FinishedBreaths;

            // Temporarily hide CPR gauge while breathing
            CprManager.Instance.CprGaugeUI.SetActive(false);
        }

        private void FinishedBreaths()
        {
            BreathAnalyser.OnBreathsFinished -= FinishedBreaths;
            BreathAnalyser.StopBreaths();

            CprManager.Instance.CprGaugeUI.SetActive(true);

            _cyclesCompleted += 1;

            // With 2 cycles required, the first pass gives 1 < 2 and compressions restart; the
            // second gives 2 and the assessment ends. A value of 0 or 1 ends after one cycle.
            if (_cyclesCompleted < _fullCyclesRequired)
            {
                StartCompressions();
            }
            else
            {
                FinishedAssessment();
            }
        }

        public override void FinishedAssessment()
        {
            LogManager.Log("CPR full cycles assessment - completed " + _fullCyclesRequired + " cycles");

            // Each total is the mean across sets; for example, depth 80 and 60 give 70. When
            // reached through FinishedBreaths, the list holds one entry per cycle.
            float totalDepthScore = _fullCycleScores.Sum(score => score.DepthPercentage) / _fullCycleScores.Count;
            float totalSpeedScore = _fullCycleScores.Sum(score => score.SpeedPercentage) / _fullCycleScores.Count;
            float totalScore = (totalDepthScore + totalSpeedScore) / 2;

            Score = new CprFullCyclesScore(totalScore, totalDepthScore, totalSpeedScore, _fullCycleScores);

            base.FinishedAssessment();
        }
    }
}
