/*
 * Asks the platform's CPR manager for the configured number of full cycles and, when it reports
 * back, completes and shows the overall, depth and speed percentages.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public class CprFullCyclesObjective : CprObjective
    {
        [UnityEngine.SerializeField] private int _cyclesRequired = 1;

        public override void Begin()
        {
            base.Begin();

            if (PlatformManager.IsVr)
            {
                Singleton<CprManager>.Instance.StartCprFullCyclesAssessment(this, _cyclesRequired);
            }
            else
            {
                Singleton<CprTouchscreenManager>.Instance.StartCprFullCyclesAssessment(this, _cyclesRequired);
            }
        }

        public override void OnFinishedCpr(CprScore score)
        {
            Complete();

            // Complete runs before this cast, so a score of another type throws after completion.
            CprFullCyclesScore fullCyclesScore = (CprFullCyclesScore) score;
            // The three-value layout with default messages; on mobile only the speed figure
            // decides pass or fail.
            ScoreUi.ShowOverallScore(fullCyclesScore.OverallPercentage, fullCyclesScore.DepthPercentage,
                fullCyclesScore.SpeedPercentage);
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
