/*
 * Runs a fixed number of CPR cycles, each a compression set followed by a breath set. A
 * compression set starts the input stream, the depth and speed analysers and the hands, then waits
 * for the counter's target. Its ticks are then scored and breaths begin. When the breath analyser
 * reports the set done, the cycle count rises. Compressions then restart, or the per-cycle scores
 * are averaged into the final score.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Logs;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenFullCyclesAssessment : CprTouchscreenAssessment
    {
        /// <summary>
        /// A value of 0 or less still runs one cycle, because the count is checked only after the
        /// first breath set.
        /// </summary>
        private int _fullCyclesRequired = 1;
        private int _cyclesCompleted;

        private List<CprFullCycleScore> _fullCycleScores = new List<CprFullCycleScore>();

  
        public CprTouchscreenFullCyclesAssessment(int fullCyclesRequired)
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
            CprTouchscreenManager.Instance.MoveCameraToCompressionsView();
            CprCompressionInputStream.StartStream();
            DepthAnalyser.StartCpr();
            SpeedAnalyser.StartCpr();
            CprTouchscreenManager.Instance.CprHandSnapper.ToggleInterlockedHands(true);
            
            CompressionCounter.StartCounting(CprTouchscreenManager.Instance.CompressionsPerSet);
            // Subscribed after StartCounting and removed the first time it fires, so each set adds
            // one handler.
            CompressionCounter.OnRequiredCompressionsReached += FinishedCompressions;
        }

        private void FinishedCompressions()
        {
            CompressionCounter.OnRequiredCompressionsReached -= FinishedCompressions;
            List<long> currentCompressionTicks = CprCompressionInputStream.StopStream();
            DepthAnalyser.StopCpr();

            float totalScore = 0;
            float speedScore = 0;
            float depthScore = 0;

            if (!(currentCompressionTicks == null || currentCompressionTicks.Count == 0))
            {
                // Depth is fixed at 100 whenever any tap was recorded, so the total is 50 plus
                // half the speed score: a speed of 80 gives 90.
                depthScore = 100;
                speedScore = SpeedAnalyser.StopCpr(currentCompressionTicks);
                totalScore = (depthScore + speedScore) / 2;
            }
            
            // Both compression counts are recorded as the full set size, because this path runs
            // only once the target is reached.
            _fullCycleScores.Add(new CprFullCycleScore(totalScore, depthScore, speedScore,CprTouchscreenManager.Instance.CompressionsPerSet,CprTouchscreenManager.Instance.CompressionsPerSet));


            CprTouchscreenManager.Instance.CprHandSnapper.ToggleInterlockedHands(false);
            
            StartBreaths();
        }

        private void StartBreaths()
        {
            CprTouchscreenManager.Instance.MoveCameraToBreathingView();

            BreathAnalyser.StartBreaths(CprTouchscreenManager.Instance.BreathsPerSet);
            BreathAnalyser.OnBreathsFinished += FinishedBreaths;
        }

        private void FinishedBreaths()
        {
            // The handler is removed before StopBreaths because StopBreaths raises
            // OnBreathsFinished again; otherwise this method would re-enter.
            BreathAnalyser.OnBreathsFinished -= FinishedBreaths;
            BreathAnalyser.StopBreaths();
            _cyclesCompleted++;
            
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
            
            // Example: cycles with speeds 80 and 60 give a speed of 70, a depth of 100 and a total
            // of 85.
            float depthScore = _fullCycleScores.Sum(score => score.DepthPercentage) / _fullCycleScores.Count;
            float speedScore = _fullCycleScores.Sum(score => score.SpeedPercentage) / _fullCycleScores.Count;
            float totalScore = (depthScore + speedScore) / 2;

            Score = new CprFullCyclesScore(totalScore, depthScore, speedScore, _fullCycleScores);
            base.FinishedAssessment();
        }
    }
}
