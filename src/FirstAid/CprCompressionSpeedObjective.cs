/*
 * Starts a compression speed assessment of the configured count on the manager matching the
 * platform, then completes and shows the speed percentage once that manager reports back.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public class CprCompressionSpeedObjective : CprObjective
    {
        [UnityEngine.SerializeField] private int _compressionsRequired = 10;

        public override void Begin()
        {
            base.Begin();

            if (PlatformManager.IsVr)
            {
                Singleton<CprManager>.Instance.StartCprSpeedAssessment(this, _compressionsRequired);
            }
            else
            {
                Singleton<CprTouchscreenManager>.Instance.StartCprSpeedAssessment(this, _compressionsRequired);
            }
        }

        public override void OnFinishedCpr(CprScore score)
        {
            Complete();

            // Complete comes first, so a score that is not a CprCompressionSpeedScore throws after
            // the objective is already complete.
            CprCompressionSpeedScore speedScore = (CprCompressionSpeedScore) score;
            // Uses the score panel's default pass and fail messages.
            ScoreUi.ShowSpeedScore(speedScore.CompressionSpeedPercentage);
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
