/*
 * Touchscreen breaths run: StartAssessment moves the camera to the breathing view and has the
 * breath analyser count the required breaths, and the analyser's finished event ends the
 * assessment.
 */
using WelmeLin.Logs;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenBreathsAssessment : CprTouchscreenAssessment
    {
        private int _breathsRequired = 2;

        public CprTouchscreenBreathsAssessment(int breathsRequired)
        {
            _breathsRequired = breathsRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();

            Singleton<CprTouchscreenManager>.Instance.MoveCameraToBreathingView();

            BreathAnalyser.StartBreaths(_breathsRequired);
            BreathAnalyser.OnBreathsFinished += FinishedAssessment;
        }

        public override void FinishedAssessment()
        {
            // Unsubscribed first, so a later event from the analyser does not run this again.
            BreathAnalyser.OnBreathsFinished -= FinishedAssessment;

            BreathAnalyser.StopBreaths();

            LogManager.Log("CPR breath assessment - completed " + _breathsRequired + " breaths");
            // Records the required count, not a measured one.
            Score = new CprBreathsScore(_breathsRequired);

            base.FinishedAssessment();
        }
    }
}
