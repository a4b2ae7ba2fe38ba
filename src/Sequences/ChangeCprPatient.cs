/*
 * Sequence step that points the chest depth and breath analysers of the platform's CPR manager at
 * a new patient mesh and sets whether breathing movement is inverted. Skip makes the same changes
 * as InternalPlay, so a skipped step leaves the same state, and both end by calling Finish.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/First Aid/Change CPR Patient")]
    public class ChangeCprPatient : SequenceAction
    {
        /// <summary>
        /// Given to both the depth and the breath analyser.
        /// </summary>
        [SerializeField] private SkinnedMeshRenderer _newPatientRenderer;
        [SerializeField] private bool _invertBreathing;

        public override void InternalPlay()
        {
            // VR uses CprManager and mobile uses CprTouchscreenManager; on any other platform no
            // analyser changes and the step just finishes.
            if (PlatformManager.IsVr)
            {
                Singleton<FirstAid.CprManager>.Instance.CprDepthAnalyser.ChestCompressionMeshRenderer =
                    _newPatientRenderer;

                Singleton<FirstAid.CprManager>.Instance.CprBreathAnalyser.BreathingInvertDirection = _invertBreathing;
                Singleton<FirstAid.CprManager>.Instance.CprBreathAnalyser.ChestBreathMeshRenderer =
                    _newPatientRenderer;
            }
            else if (PlatformManager.IsMobile)
            {
                Singleton<FirstAid.CprTouchscreenManager>.Instance.CprDepthAnalyser.ChestCompressionMeshRenderer =
                    _newPatientRenderer;


                Singleton<FirstAid.CprTouchscreenManager>.Instance.CprBreathAnalyser.BreathingInvertDirection =
                    _invertBreathing;
                Singleton<FirstAid.CprTouchscreenManager>.Instance.CprBreathAnalyser.ChestBreathMeshRenderer =
                    _newPatientRenderer;
            }

            // Called outside the platform branches, so the step finishes whatever the platform.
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
        /// Mirrors InternalPlay so skipping still swaps the patient.
        /// </summary>
        public override void Skip()
        {
            if (PlatformManager.IsVr)
            {
                Singleton<FirstAid.CprManager>.Instance.CprDepthAnalyser.ChestCompressionMeshRenderer =
                    _newPatientRenderer;

                Singleton<FirstAid.CprManager>.Instance.CprBreathAnalyser.BreathingInvertDirection = _invertBreathing;
                Singleton<FirstAid.CprManager>.Instance.CprBreathAnalyser.ChestBreathMeshRenderer =
                    _newPatientRenderer;
            }
            else if (PlatformManager.IsMobile)
            {
                Singleton<FirstAid.CprTouchscreenManager>.Instance.CprDepthAnalyser.ChestCompressionMeshRenderer =
                    _newPatientRenderer;


                Singleton<FirstAid.CprTouchscreenManager>.Instance.CprBreathAnalyser.BreathingInvertDirection =
                    _invertBreathing;
                Singleton<FirstAid.CprTouchscreenManager>.Instance.CprBreathAnalyser.ChestBreathMeshRenderer =
                    _newPatientRenderer;
            }

            Finish();
        }
    }
}
