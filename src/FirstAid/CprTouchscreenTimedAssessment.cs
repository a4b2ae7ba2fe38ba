/*
 * Runs CPR for a fixed time instead of a fixed number of cycles. StartAssessment starts
 * DurationController and alternates compression and breath sets, tracked by _doingCompressions and
 * _doingBreathing, with no limit on the number of sets. When OnCprFinish fires, FinishedAssessment
 * cuts off whichever set is in progress. A partial compression set is scored with its real tap
 * count, and a partial breath set adds nothing. The per-set scores are then averaged into a
 * CprTimedScore.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Logs;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenTimedAssessment : CprTouchscreenAssessment
    {
        private int _secondsDuration;
        private bool _doingCompressions;
        private bool _doingBreathing;
        private List<CprFullCycleScore> _fullCycleScores = new List<CprFullCycleScore>();
        
        public CprTouchscreenTimedAssessment(int secondsDuration)
        {
            _secondsDuration = secondsDuration;
        }
        
        public override void StartAssessment()
        {
            base.StartAssessment();
            _fullCycleScores.Clear();
            DurationController.StartCpr(_secondsDuration);
            // Subscribed once per run and removed first thing in FinishedAssessment.
            DurationController.OnCprFinish += FinishedAssessment;
            StartCompressions();
        }

        private void StartCompressions()
        {
            _doingCompressions = true;
            CprTouchscreenManager.Instance.MoveCameraToCompressionsView();
            CprCompressionInputStream.StartStream();
            DepthAnalyser.StartCpr();
            SpeedAnalyser.StartCpr();
            CprTouchscreenManager.Instance.CprHandSnapper.ToggleInterlockedHands(true);
            
            CompressionCounter.StartCounting(CprTouchscreenManager.Instance.CompressionsPerSet);
            CompressionCounter.OnRequiredCompressionsReached += FinishedCompressions;
        }

        private void FinishedCompressions()
        {
            CompressionCounter.OnRequiredCompressionsReached -= FinishedCompressions;
            CalculateCompressionScore();
            CprTouchscreenManager.Instance.CprHandSnapper.ToggleInterlockedHands(false);
            StartBreaths();
            // Cleared only after StartBreaths has set _doingBreathing, so between sets one of the
            // two flags is true.
            _doingCompressions = false;
        }

        private void CalculateCompressionScore(bool cancelledPartway = false)
        {
            List<long> currentCompressionTicks = CprCompressionInputStream.StopStream();
            DepthAnalyser.StopCpr();
            
            float totalScore = 0;
            float speedScore = 0;
            float depthScore = 0;

            if (!(currentCompressionTicks == null || currentCompressionTicks.Count == 0))
            {
                depthScore = 100;
                speedScore = SpeedAnalyser.StopCpr(currentCompressionTicks);
                totalScore = (depthScore + speedScore) / 2;
            }
            
            //if we hit the 30 compressions will still say 30 as compressions per set, otherwise if cancelled partway will be less
            int cprScoreCompressions = cancelledPartway ? CprCompressionInputStream.TotalCompressions : CprTouchscreenManager.Instance.CompressionsPerSet;

            //hit the end of the timer, we set the compressions per set to the whatever amount they did up until they hit cancel
            int fractionalTotalCompressionsPerSet = CprTouchscreenManager.Instance.CompressionsPerSet;
            
            // When cut off partway, the set size is capped at the full set. With 30 per set,
            // stopping at 12 taps records 12 and 12, while a finished set records 30 and 30.
            if (cancelledPartway)
            {
                if (CprCompressionInputStream.TotalCompressions > CprTouchscreenManager.Instance.CompressionsPerSet)
                {
                    fractionalTotalCompressionsPerSet = CprTouchscreenManager.Instance.CompressionsPerSet;
                }
                else
                {
                    //the case of the with no more breaths, but they haven't done 30 compressions
                    fractionalTotalCompressionsPerSet = CprCompressionInputStream.TotalCompressions;
                }
            }
   
            _fullCycleScores.Add(new CprFullCycleScore(totalScore, depthScore, speedScore, fractionalTotalCompressionsPerSet,cprScoreCompressions));
        }

       
        private void StartBreaths()
        {
            _doingBreathing = true;
            CprTouchscreenManager.Instance.MoveCameraToBreathingView();

            BreathAnalyser.StartBreaths(CprTouchscreenManager.Instance.BreathsPerSet);
            BreathAnalyser.OnBreathsFinished += FinishedBreaths;
        }

        private void FinishedBreaths()
        {
            BreathAnalyser.OnBreathsFinished -= FinishedBreaths;
            // The handler is removed first because StopBreaths raises OnBreathsFinished again,
            // which would otherwise start a second compression set.
            BreathAnalyser.StopBreaths();
            StartCompressions();
            // Cleared only after StartCompressions has set _doingCompressions.
            _doingBreathing = false;
        }
        
        public override void FinishedAssessment()
        {
            DurationController.OnCprFinish -= FinishedAssessment;

            if (_doingCompressions)
            {
                // Removed so the completion handler of the cut-off set can no longer start a
                // breath set.
                CompressionCounter.OnRequiredCompressionsReached -= FinishedCompressions;
                _doingCompressions = false;
                CalculateCompressionScore(true);
                // A set with no compression never reaches SpeedAnalyser.StopCpr, so the beat stops here.
                SpeedAnalyser.StopSpeedGuide();
                CprTouchscreenManager.Instance.CprHandSnapper.ToggleInterlockedHands(false);
            }
            else if (_doingBreathing)
            {
                // Removed before StopBreaths, which raises OnBreathsFinished, so the cut-off
                // breath set does not start new compressions.
                BreathAnalyser.OnBreathsFinished -= FinishedBreaths;
                _doingBreathing = false;
                BreathAnalyser.StopBreaths();
            }

            
            LogManager.Log("CPR timed assessment - completed " + _secondsDuration + " seconds of CPR");
            // A compression set in progress is scored above before this average runs, so a run cut
            // off during its first set still has one entry. A cut set with no taps adds zeros:
            // after one full set at depth 100 and speed 80, it gives depth 50, speed 40 and total
            // 45.
            float depthScore = _fullCycleScores.Sum(score => score.DepthPercentage) / _fullCycleScores.Count;
            float speedScore = _fullCycleScores.Sum(score => score.SpeedPercentage) / _fullCycleScores.Count;
            float totalScore = (depthScore + speedScore) / 2;

            Score = new CprTimedScore(totalScore, depthScore, speedScore, _fullCycleScores);
            base.FinishedAssessment();
        }
    }
}
