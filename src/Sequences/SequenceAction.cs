using System.Collections;
using UnityEngine;
using WelmeLin.Platforms;

namespace WelmeLin.Sequences
{
    /// <summary>
    /// One step of a sequence. The sequence starts Play as a coroutine: it waits Delay, then plays the
    /// step; the step reports back through Finish.
    /// </summary>
    public abstract class SequenceAction : MonoBehaviour
    {
        public enum TriggerType
        {
            OnStart,
            OnEnd
        }

        public TriggerType Trigger = TriggerType.OnEnd;
        public float Delay;
        public Platform Platform = Platform.All;

        public Sequence Sequence { get; set; }
        public bool IsFinished { get; private set; }

        public IEnumerator Play()
        {
            IsFinished = false;

            yield return new WaitForSeconds(Delay);

            // A step skipped while it waited has already done its part.
            if (!IsFinished)
            {
                InternalPlay();
            }
        }

        public abstract void InternalPlay();

        public abstract void Skip();

        public virtual void Stop()
        {
        }

        public virtual void Undo()
        {
        }

        /// <summary>
        /// Only the first call counts, and only while the sequence is playing, so a second or late
        /// Finish never completes a sequence again.
        /// </summary>
        public virtual void Finish()
        {
            if (IsFinished)
                return;

            IsFinished = true;

            if (Sequence != null && Sequence.IsActive)
            {
                Sequence.CheckCompletion();
            }
        }

        public virtual void OnSequenceFinished()
        {
        }
    }
}
