/*
 * Starts a timed CPR assessment of the configured number of seconds on the platform's manager,
 * then completes and shows overall, depth and speed percentages once the manager reports back.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public class CprTimedAssessmentObjective : CprObjective
    {
        /// <summary>
        /// Length of the timed run in seconds, passed unchanged to the manager.
        /// </summary>
        [UnityEngine.SerializeField] private int _durationSeconds = 120;

        public override void Begin()
        {
            base.Begin();

            if (PlatformManager.IsVr)
            {
                Singleton<CprManager>.Instance.StartCprTimedAssessment(this, _durationSeconds);
            }
            else
            {
                Singleton<CprTouchscreenManager>.Instance.StartCprTimedAssessment(this, _durationSeconds);
            }
        }

        public override void OnFinishedCpr(CprScore score)
        {
            Complete();

            // Complete comes first, so a score that is not a CprTimedScore throws after
            // completion.
            CprTimedScore timedScore = (CprTimedScore) score;
            ScoreUi.ShowOverallScore(timedScore.OverallPercentage, timedScore.DepthPercentage,
                timedScore.SpeedPercentage);
        }

        public override void Complete()
        {
            base.Complete();
        }

        public override void ForceComplete()
        {
            Complete();
        }

        public override void ForceCompleteInstant()
        {
            Complete();
        }
    }
}
