/*
 * Writes a completion status for one topic ID through the user topic data manager and finishes the
 * step immediately. Skip makes the same write, so the status is recorded whether the step plays or
 * is skipped.
 */
using WelmeLin.Database;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Database/Set Topic Completion")]
    public class SetTopicCompletion : SequenceAction
    {
        [SerializeField] private string _topicId;
        [SerializeField] private bool _status;

        public override void InternalPlay()
        {
            Singleton<UserTopicDataManager>.Instance.SetTopicCompletionStatus(_topicId, _status);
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
            Singleton<UserTopicDataManager>.Instance.SetTopicCompletionStatus(_topicId, _status);
            Finish();
        }
    }
}
