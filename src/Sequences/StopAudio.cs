using TMPro;
using UnityEngine;

namespace WelmeLin.Sequences
{
    /// <summary>
    /// Stops the source on play or skip, then finishes at once.
    /// </summary>
    [AddComponentMenu("Sequence Actions/Audio/Stop Audio")]
    public class StopAudio : SequenceAction
    {
        [SerializeField] private AudioSource _audio;
        
        public override void InternalPlay()
        {
            _audio.Stop();
            
            Finish();
        }

        /// <summary>
        /// Skipping never touches the source, so audio keeps playing.
        /// </summary>
        public override void Skip()
        {
            StopAllCoroutines();
            
            Finish();
        }
    }
}
