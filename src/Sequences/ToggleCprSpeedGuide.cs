/*
 * Sequence step that starts or stops the speed guide of the speed analyser owned by the platform's
 * CPR manager, as chosen by _state. Skip makes the same call as InternalPlay, so skipping and
 * playing leave the guide alike.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Toggle CPR Speed Guide")]
    public class ToggleCprSpeedGuide : SequenceAction
    {
        /// <summary>
        /// True starts the speed guide, false stops it.
        /// </summary>
        [SerializeField] private bool _state;

        public override void InternalPlay()
        {
            // VR goes through CprManager and mobile through CprTouchscreenManager; other platforms
            // change nothing.
            if (PlatformManager.IsVr)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprManager>.Instance.CprSpeedAnalyser.StartSpeedGuide();
                }
                else
                {
                    Singleton<FirstAid.CprManager>.Instance.CprSpeedAnalyser.StopSpeedGuide();
                }
            }
            else if (PlatformManager.IsMobile)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.CprSpeedAnalyser.StartSpeedGuide();
                }
                else
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.CprSpeedAnalyser.StopSpeedGuide();
                }
            }

            // Runs whatever the platform, so the step finishes even when no branch applied.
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
        /// Same branches as InternalPlay, so a skipped step still sets the guide.
        /// </summary>
        public override void Skip()
        {
            if (PlatformManager.IsVr)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprManager>.Instance.CprSpeedAnalyser.StartSpeedGuide();
                }
                else
                {
                    Singleton<FirstAid.CprManager>.Instance.CprSpeedAnalyser.StopSpeedGuide();
                }
            }
            else if (PlatformManager.IsMobile)
            {
                if (_state)
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.CprSpeedAnalyser.StartSpeedGuide();
                }
                else
                {
                    Singleton<FirstAid.CprTouchscreenManager>.Instance.CprSpeedAnalyser.StopSpeedGuide();
                }
            }

            Finish();
        }
    }
}
