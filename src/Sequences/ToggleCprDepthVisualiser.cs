/*
 * Sequence step that starts or stops the CPR depth visualiser on the platform's manager according
 * to _state. Skip does the same as InternalPlay, so a skipped step leaves the visualiser in the
 * same state.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Toggle CPR Depth Visualiser")]
    public class ToggleCprDepthVisualiser : SequenceAction
    {
        /// <summary>
        /// True starts the visualiser, false stops it.
        /// </summary>
        [SerializeField] private bool _state;

        public override void InternalPlay()
        {
            // Only VR and mobile are handled; elsewhere the step finishes without touching a
            // visualiser.
            if (PlatformManager.IsVr)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprManager>.Instance.StartCprDepthVisualiser();
                }
                else
                {
                    Singleton<FirstAid.CprManager>.Instance.StopCprDepthVisualiser();
                }
            }
            else if (PlatformManager.IsMobile)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.StartCprDepthVisualiser();
                }
                else
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.StopCprDepthVisualiser();
                }
            }

            // Reached whatever the platform, so the step finishes after the toggle.
            Finish();
        }

        public override void Stop()
        {
            throw new System.NotImplementedException();
        }

        public override void Undo()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Repeats InternalPlay's choice so skipping gives the same visualiser state as playing.
        /// </summary>
        public override void Skip()
        {
            if (PlatformManager.IsVr)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprManager>.Instance.StartCprDepthVisualiser();
                }
                else
                {
                    Singleton<FirstAid.CprManager>.Instance.StopCprDepthVisualiser();
                }
            }
            else if (PlatformManager.IsMobile)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.StartCprDepthVisualiser();
                }
                else
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.StopCprDepthVisualiser();
                }
            }

            Finish();
        }
    }
}
