using UnityEngine;
using Newtonsoft.Json;
using System;

namespace WelmeLin.Sequences
{
    /// <summary>
    /// This sequence action is responsible for updating the users progression for a course
    /// upon reaching the end of a topic. WARNING: This sequence action must only be used 
    /// in the end of topic sequences.
    /// </summary>
    [AddComponentMenu("Sequence Actions/Progress/Update Progress")]
    public class UpdateProgress : SequenceAction
    {
        /// <summary>
        /// Must be assigned; a null reference throws before Finish.
        /// </summary>
        public UpdatingOfTopics updatingofTopics;
        private void Start()
        {
        }

        public override void InternalPlay()
        {
            updatingofTopics.UpdateProgression();
            Finish();
        }

        /// <summary>
        /// Skipping the end of the topic still records its progress.
        /// </summary>
        public override void Skip()
        {
            updatingofTopics.UpdateProgression();
            Finish();
        }
    }
}
