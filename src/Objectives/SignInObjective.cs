/*
 * Completes when the sign-in manager raises its signed-in event after Begin; a sign-in that
 * happened before Begin is not seen. Complete unsubscribes, so later sign-ins do nothing here.
 */
using WelmeLin.UserProfile;
using WelmeLin.Utils;

namespace WelmeLin.Objectives
{
    public class SignInObjective : Objective
    {
        public override void Begin()
        {
            base.Begin();
            SignInManager.Instance.OnSignedIn += Complete;
        }

        public override void Complete()
        {
            base.Complete();
            SignInManager.Instance.OnSignedIn -= Complete;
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
