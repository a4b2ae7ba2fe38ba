/*
 * Sequence step that finishes after a serialized number of seconds, counted by a coroutine, or at
 * once when skipped.
 */
using System.Collections;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Wait/Wait Duration")]
    public class WaitDuration : SequenceAction
    {
        [SerializeField] private float _seconds;
        
        public override void InternalPlay()
        {
            StartCoroutine(Wait());
        }

        private IEnumerator Wait()
        {
            // WaitForSeconds counts scaled time, so a time scale of zero holds the step
            // indefinitely.
            yield return new WaitForSeconds(_seconds);
            
            Finish();
        }

        public override void Skip()
        {
            Finish();
        }
    }
}
