/*
 * Plays a clip on an assigned audio source and finishes the step once the clip's length has
 * passed. The clip is assigned and played only when the source exists and is enabled, but the wait
 * still uses the clip's length. Skip cancels the wait and finishes.
 */
using System.Collections;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Audio/Play Audio")]
    public class PlayAudio : SequenceAction
    {
        [SerializeField] private AudioSource _audio;
        [SerializeField] private AudioClip _clip;

        public override void InternalPlay()
        {
            if (_audio != null && _audio.enabled)
            {
                _audio.clip = _clip;
                _audio.Play();
            }

            StartCoroutine(DelayedFinish());
        }

        private IEnumerator DelayedFinish()
        {
            yield return new WaitForSeconds(_clip.length);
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
            StopAllCoroutines();
            Finish();
        }
    }
}
