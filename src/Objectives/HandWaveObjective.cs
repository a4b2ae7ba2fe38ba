/*
 * Objective finished through Complete, which runs the base completion and then clears the
 * monitoring flag; both forced-completion paths route to Complete.
 */
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class HandWaveObjective : Objective
    {
        private bool _isMonitoring;

        public override void Complete()
        {
            base.Complete();
            _isMonitoring = false;
        }

        public override void ForceComplete()
        {
            Complete();
        }

        public override void ForceCompleteInstant()
        {
            Complete();
        }
    }
}
