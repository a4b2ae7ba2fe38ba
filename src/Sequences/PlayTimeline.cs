/*
 * Assigns a Timeline asset to a PlayableDirector, plays it, and finishes the step once the asset's
 * duration has passed. The duration is a double, cast to float for WaitForSeconds. Skip cancels
 * the wait and finishes without touching the director.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Presentation/Play Timeline")]
    public class PlayTimeline : SequenceAction
    {
        [SerializeField] private PlayableDirector _director;
        [SerializeField] private TimelineAsset _timeline;

        public override void InternalPlay()
        {
            _director.playableAsset = _timeline;
            _director.Play();
            StartCoroutine(DelayedFinish());
        }

        private IEnumerator DelayedFinish()
        {
            yield return new WaitForSeconds((float) _timeline.duration);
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
