/*
 * Sequence step that shows the captions Next button and finishes when it is clicked, or finishes
 * at once when AdminManager.AutoProceed is set. Finish is overridden to hide the button again and
 * remove the click listener that InternalPlay added.
 */
using WelmeLin.Admin;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Wait/Wait For Next Button")]
    public class WaitForNextButton : SequenceAction
    {
        public override void InternalPlay()
        {
            // With auto proceed on, the button is never shown, and Finish also skips hiding it.
            if (AdminManager.AutoProceed)
            {
                Finish();
                return;
            }
            
            Singleton<CaptionsManager>.Instance.ToggleNextButton(true);

            if (Singleton<CaptionsManager>.Instance.CurrentNextButton != null)
            {
                // Finish is registered directly, so a click runs the same cleanup as a skip.
                Singleton<CaptionsManager>.Instance.CurrentNextButton.onClick.AddListener(Finish);
            }
        }

        public override void Finish()
        {
            // The base Finish runs before the button is hidden and the listener is removed.
            base.Finish();

            if (!AdminManager.AutoProceed)
            {
                Singleton<CaptionsManager>.Instance.ToggleNextButton(false);
            
                if (Singleton<CaptionsManager>.Instance.CurrentNextButton != null)
                {
                    Singleton<CaptionsManager>.Instance.CurrentNextButton.onClick.RemoveListener(Finish);
                }
            }
        }

        public override void Skip()
        {
            Finish();
        }
    }
}
