/*
 * Objective whose only completion paths in this class are the two forced ones, both of which call
 * Complete.
 */
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class SpeechCommandObjective : Objective
    {
        [SerializeField] private string[] _expectedKeywords;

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
