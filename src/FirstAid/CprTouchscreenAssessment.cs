/*
 * Holds the shared state and lifecycle of a CPR touchscreen assessment: the IsActive and
 * IsComplete flags, the Score and a finish event. Each analyser property is read from
 * CprTouchscreenManager.Instance on every access, so nothing is cached and the manager must exist
 * before any of them is used. Subclasses drive the compression and breath components and assign
 * Score, then call FinishedAssessment. That call clears IsActive, sets IsComplete and raises
 * OnFinishedAssessment with that Score.
 */
using System;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenAssessment : ICprTouchscreenAssessment
    {
        public bool IsActive { get; set; }
        public bool IsComplete { get; set; }
        public CprScore Score { get; protected set; }
        
        public event Action<CprScore> OnFinishedAssessment;

        public CprTouchscreenCompressionInputStream CprCompressionInputStream
        {
            get { return CprTouchscreenManager.Instance.CprCompressionInputStream; }
        }

        public CprTouchscreenCompressionDepthAnalyser DepthAnalyser
        {
            get { return CprTouchscreenManager.Instance.CprDepthAnalyser; }
        }

        public CprTouchscreenCompressionSpeedAnalyser SpeedAnalyser
        {
            get { return CprTouchscreenManager.Instance.CprSpeedAnalyser; }
        }

        public CprTouchscreenCompressionCounter CompressionCounter
        {
            get { return CprTouchscreenManager.Instance.CprCompressionCounter; }
        }
        
        public CprTouchscreenBreathAnalyser BreathAnalyser
        {
            get { return CprTouchscreenManager.Instance.CprBreathAnalyser; }
        }
        
        public CprDurationController DurationController
        {
            get { return CprTouchscreenManager.Instance.CprDurationController; }
        }
        

        
        public CprTouchscreenAssessment()
        {

        }

        public virtual void StartAssessment()
        {
            IsActive = true;
        }

        /// <summary>
        /// Subclasses must assign Score before calling this, because the event carries whatever
        /// Score holds at that moment.
        /// </summary>
        public virtual void FinishedAssessment()
        {
            IsActive = false;
            IsComplete = true;

            OnFinishedAssessment?.Invoke(Score);
        }

        public virtual void Reset()
        {
            IsActive = false;
            IsComplete = false;
        }
    }
}
