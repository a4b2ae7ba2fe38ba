/*
 * Runs a depth assessment of the configured compression count on VR and shows the resulting depth
 * percentage with its own pass and fail messages.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprCompressionDepthObjective : CprObjective
    {
        [SerializeField] private int _compressionsRequired = 10;

        public override void Begin()
        {
            base.Begin();

            // Off VR no depth is measured, so the objective completes at once.
            if (!PlatformManager.IsVr)
            {
                Complete();
                return;
            }

            Singleton<CprManager>.Instance.StartCprDepthAssessment(this, _compressionsRequired);
        }

        public override void OnFinishedCpr(CprScore score)
        {
            Complete();

            // The cast runs after Complete, so a score of another type throws only once the
            // objective is already complete.
            CprCompressionDepthScore depthScore = (CprCompressionDepthScore) score;
            ScoreUi.ShowDepthScore(depthScore.CompressionDepthPercentage, "Well done!",
                "Good try! Press harder and fully release");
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
