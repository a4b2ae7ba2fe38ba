/*
 * Runs one round of rescue breaths through the shared breath analyser, and scores it as the
 * required breath count once the analyser reports the round done.
 */
using WelmeLin.Logs;

namespace WelmeLin.FirstAid
{
    public class CprBreathsAssessment : CprAssessment
    {
        private int _breathsRequired = 2;

        public CprBreathsAssessment(int breathsRequired)
        {
            _breathsRequired = breathsRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();

            // Start listening for breaths
            BreathAnalyser.StartBreaths(_breathsRequired);
            BreathAnalyser.OnBreathsFinished += FinishedAssessment;
        }

        public override void FinishedAssessment()
        {
            // Unsubscribed before StopBreaths, which raises OnBreathsFinished again, so this
            // method is not re-entered.
            BreathAnalyser.OnBreathsFinished -= FinishedAssessment;
            BreathAnalyser.StopBreaths();

            LogManager.Log("CPR breath assessment - completed " + _breathsRequired + " breaths");
            Score = new CprBreathsScore(_breathsRequired);

            base.FinishedAssessment();
        }
    }
}
