/*
 * Base for CPR objectives: supplies the score panel of the manager matching the platform and
 * requires the callback that managers use to hand back an assessment's score.
 */
using WelmeLin.Objectives;
using WelmeLin.Platforms;
using WelmeLin.Utils;

namespace WelmeLin.FirstAid
{
    public abstract class CprObjective : Objective
    {
        protected CprScoreUI ScoreUi
        {
            get
            {
                if (PlatformManager.IsVr)
                {
                    return Singleton<CprManager>.Instance.CprScoreUI;
                }

                return Singleton<CprTouchscreenManager>.Instance.CprScoreUI;
            }
        }

        public abstract void OnFinishedCpr(CprScore score);
    }
}
