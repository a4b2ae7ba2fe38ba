/*
 * Calls Quit on the application manager singleton and then finishes the step. Skip behaves the
 * same way, so a skipped step quits too.
 */
using WelmeLin.ApplicationUtils;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Application/Quit Application")]
    public class QuitApplication : SequenceAction
    {
        public override void InternalPlay()
        {
            Singleton<ApplicationManager>.Instance.Quit();
            Finish();
        }

        public override void Stop()
        {
        }

        public override void Undo()
        {
        }

        public override void Skip()
        {
            Singleton<ApplicationManager>.Instance.Quit();
            Finish();
        }
    }
}
