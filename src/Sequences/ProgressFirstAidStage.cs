/*
 * Asks the DrsabcdManager singleton to progress the first-aid stage and finishes the step at once.
 * Skip does the same, so skipping advances the stage just as playing does.
 */
using WelmeLin.WelmeLin;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/WelmeLin/Progress First Aid Stage")]
    public class ProgressFirstAidStage : SequenceAction
    {
        public override void InternalPlay()
        {
            Singleton<DrsabcdManager>.Instance.ProgressFirstAidStage();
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
            Singleton<DrsabcdManager>.Instance.ProgressFirstAidStage();
            Finish();
        }
    }
}
