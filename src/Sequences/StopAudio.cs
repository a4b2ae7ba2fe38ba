/*
 * Sequence step that stops one assigned AudioSource and then finishes at once, whether it is
 * played or skipped.
 */
using TMPro;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Audio/Stop Audio")]
    public class StopAudio : SequenceAction
    {
        [SerializeField] private AudioSource _audio;
        
        public override void InternalPlay()
        {
            _audio.Stop();
            
            Finish();
        }

        public override void Skip()
        {
            // Skip also stops any coroutines this component runs before it stops the audio.
            StopAllCoroutines();
            _audio.Stop();
            
            Finish();
        }
    }
}
