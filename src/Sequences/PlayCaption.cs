/*
 * Shows a list of localized captions through the captions manager for a fixed time, then finishes
 * the step and clears them. When the character uses custom captions, the manager's source is first
 * switched to the character's own panel and text. The manager's current avatar panel, image and
 * next button are kept. Skip stops the timer and finishes without clearing the captions.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeLin.Characters;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/UI/Play Caption")]
    public class PlayCaption : SequenceAction
    {
        [SerializeField] private Character _character;
        /// <summary>
        /// Seconds the captions stay up before the step finishes, set apart from any voiceover
        /// length.
        /// </summary>
        [SerializeField] private float _duration = 5.0f;
        [SerializeField] private List<Caption> _localizedCaptions = new List<Caption>();

        public override void InternalPlay()
        {
            UpdateCaptions();
            StartCoroutine(DelayedFinish());
        }

        private IEnumerator DelayedFinish()
        {
            yield return new WaitForSeconds(_duration);
            Finish();
            ClearCaptions();
        }

        private void UpdateCaptions()
        {
            if (_character != null && _character.UseCustomCaptions)
            {
                var captionsManager = Singleton<CaptionsManager>.Instance;
                captionsManager.SwitchCaptionsSource(_character.CaptionsPanel, _character.CaptionsText, captionsManager.CurrentAvatarPanel,
                    captionsManager.CurrentAvatarImage, captionsManager.CurrentNextButton);
                Singleton<CaptionsManager>.Instance.ChangeCaptions(_localizedCaptions, _character);
            }
            else
            {
                Singleton<CaptionsManager>.Instance.ChangeCaptions(_localizedCaptions, _character);
            }
        }

        private void ClearCaptions()
        {
            Singleton<CaptionsManager>.Instance.ClearCaptions();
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
