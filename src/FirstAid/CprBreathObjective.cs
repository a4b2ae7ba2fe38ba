/*
 * Starts a breaths assessment with the configured count on the VR CprManager or, on other
 * platforms, the CprTouchscreenManager, and completes when that manager calls OnFinishedCpr.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public class CprBreathObjective : CprObjective
    {
        [UnityEngine.SerializeField] private int _breathsRequired = 2;

        public override void Begin()
        {
            base.Begin();

            if (PlatformManager.IsVr)
            {
                Singleton<CprManager>.Instance.StartCprBreathsAssessment(this, _breathsRequired);
            }
            else
            {
                Singleton<CprTouchscreenManager>.Instance.StartCprBreathsAssessment(this, _breathsRequired);
            }
        }

        /// <summary>
        /// The score is ignored and no score panel is shown for breaths.
        /// </summary>
        public override void OnFinishedCpr(CprScore score)
        {
            Complete();
        }

        public override void Complete()
        {
            base.Complete();
        }

        public override void ForceComplete()
        {
            Complete();
        }

        /// <summary>
        /// Both forced paths finish the same way as a normal completion.
        /// </summary>
        public override void ForceCompleteInstant()
        {
            Complete();
        }
    }
}
