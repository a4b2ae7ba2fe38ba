/*
 * Keeps the player alternating compression sets and breath rounds until the duration controller
 * raises OnCprFinish, which may arrive in either phase. The fields _doingCompressions and
 * _doingBreathing record the current phase so that FinishedAssessment can cut it short. Every
 * compression set, full or cut off, adds an entry to _fullCycleScores, and the final score
 * averages them.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Logs;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprTimedAssessment : CprAssessment
    {
        private int _secondsDuration;

        private bool _doingCompressions;

        private bool _doingBreathing;

        private List<CprFullCycleScore> _fullCycleScores = new List<CprFullCycleScore>();
        
        public CprTimedAssessment(int secondsDuration)
        {
            _secondsDuration = secondsDuration;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();
            _fullCycleScores.Clear();

            // Start the CPR for the set amount of time
            DurationController.StartCpr(_secondsDuration);
            // Within this class only this timer event leads to FinishedAssessment; the compression
            // and breath phases otherwise loop on their own.
            DurationController.OnCprFinish += FinishedAssessment;

            StartCompressions();
        }

        private void StartCompressions()
        {
            _doingCompressions = true;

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

            CalculateCompressionScore();

            CprManager.Instance.CprHandSnapper.StopCpr();

            StartBreaths();

            // Cleared only after StartBreaths has set _doingBreathing, so one of the phase flags
            // is set at every point.
            _doingCompressions = false;
        }

        private void CalculateCompressionScore(bool cancelledPartway = false)
        {
            List<CprData> datastream = CprCompressionInputStream.StopStream();
            List<Peak> peaks = DatastreamAnalyser.ProcessDatastream(datastream);
            float score = 0;
            float speedPercentage = 0;
            float depthPercentage = 0;

            // Calculate speed/depth percentages if we have compressions
            if (peaks != null && peaks.Count > 0)
            {
                depthPercentage = DepthAnalyser.StopCpr(peaks);
                speedPercentage = SpeedAnalyser.StopCpr(peaks);
                score = (depthPercentage + speedPercentage) / 2;
            }

            // Total compressions in a full cycle
            int compressionsTaken = cancelledPartway
                ? DatastreamAnalyser.TotalCurrentCompressions
                : CprManager.Instance.CompressionsPerSet;
            int compressionsRequired = CprManager.Instance.CompressionsPerSet;

            // When a set is cut off, the required count is the smaller of compressions made and
            // the set size. For a 30 set, 12 compressions give required 12 and taken 12, while 35
            // give required 30 and taken 35. A full set records 30 and 30.
            if (cancelledPartway)
            {
                if (DatastreamAnalyser.TotalCurrentCompressions >
                    CprManager.Instance.CompressionsPerSet)
                {
                    compressionsRequired = CprManager.Instance.CompressionsPerSet;
                }
                else
                {
                    compressionsRequired = DatastreamAnalyser.TotalCurrentCompressions;
                }
            }

            _fullCycleScores.Add(new CprFullCycleScore(score, depthPercentage, speedPercentage,
                compressionsRequired, compressionsTaken));
        }

        private void StartBreaths()
        {
            _doingBreathing = true;

            CprManager.Instance.CprGaugeUI.SetActive(false);

            // Start listening for breaths
            BreathAnalyser.StartBreaths(CprManager.Instance.BreathsPerSet);
            BreathAnalyser.OnBreathsFinished += FinishedBreaths;
        }

        private void FinishedBreaths()
        {
            BreathAnalyser.OnBreathsFinished -= FinishedBreaths;
            BreathAnalyser.StopBreaths();

            CprManager.Instance.CprGaugeUI.SetActive(true);

            StartCompressions();

            // Cleared after StartCompressions has set _doingCompressions, which keeps one phase
            // flag set at all times.
            _doingBreathing = false;
        }

        public override void FinishedAssessment()
        {
            DurationController.OnCprFinish -= FinishedAssessment;

            // A cut-off compression set is still scored, so the list gains an entry even if the
            // timer fires during the first set.
            if (_doingCompressions)
            {
                CompressionCounter.OnRequiredCompressionsReached -= FinishedCompressions;
                _doingCompressions = false;

                CalculateCompressionScore(true);
                // A set with no compression never reaches SpeedAnalyser.StopCpr, so the beat stops here.
                SpeedAnalyser.StopSpeedGuide();
                
                CprManager.Instance.CprHandSnapper.StopCpr();
            }
            else if (_doingBreathing)
            {
                // A breath round cut off by the timer adds no score entry; the handler is
                // unsubscribed first because StopBreaths raises OnBreathsFinished.
                BreathAnalyser.OnBreathsFinished -= FinishedBreaths;
                _doingBreathing = false;
                BreathAnalyser.StopBreaths();
            }

            LogManager.Log("CPR timed assessment - completed " + _secondsDuration + " seconds of CPR");

            // Averages over every recorded set: for example, depth scores of 80 and 60 give 70.
            float totalDepthScore = _fullCycleScores.Sum(score => score.DepthPercentage) / _fullCycleScores.Count;
            float totalSpeedScore = _fullCycleScores.Sum(score => score.SpeedPercentage) / _fullCycleScores.Count;
            float totalScore = (totalDepthScore + totalSpeedScore) / 2;

            Score = new CprTimedScore(totalScore, totalDepthScore, totalSpeedScore, _fullCycleScores);

            base.FinishedAssessment();
        }
    }
}
