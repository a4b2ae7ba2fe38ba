/*
 * Base class for the CPR assessments. Each analyser property is read from CprManager.Instance on
 * every access, so all assessments share the manager's components. Subclasses override
 * StartAssessment and FinishedAssessment and set Score. They then call the base methods, which
 * update the state flags and raise OnFinishedAssessment.
 */
using System;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprAssessment : ICprAssessment
    {
        public CprCompressionInputStream CprCompressionInputStream =>
            CprManager.Instance.CprCompressionInputStream;

        public CprDatastreamAnalyser DatastreamAnalyser => CprManager.Instance.CprDatastreamAnalyser;

        public CprCompressionDepthAnalyser DepthAnalyser => CprManager.Instance.CprDepthAnalyser;

        public CprCompressionSpeedAnalyser SpeedAnalyser => CprManager.Instance.CprSpeedAnalyser;

        public CprCompressionCounter CompressionCounter => CprManager.Instance.CprCompressionCounter;

        public CprBreathAnalyser BreathAnalyser => CprManager.Instance.CprBreathAnalyser;

        public CprDurationController DurationController => CprManager.Instance.CprDurationController;

        public event Action<CprScore> OnFinishedAssessment;

        public bool IsActive { get; set; }
        public bool IsComplete { get; set; }

        public CprScore Score { get; protected set; }

        public virtual void StartAssessment()
        {
            IsActive = true;
        }

        public virtual void FinishedAssessment()
        {
            IsActive = false;
            IsComplete = true;

            // Passes whatever Score holds at this moment, so overrides must assign it before
            // calling this base method.
            OnFinishedAssessment?.Invoke(Score);
        }

        /// <summary>
        /// Clears both flags but leaves Score as it was.
        /// </summary>
        public virtual void Reset()
        {
            IsActive = false;
            IsComplete = false;
        }
    }
}
