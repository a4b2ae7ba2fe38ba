/*
 * Plays a metronome sound at _idealBeatsPerMinute during CPR. When CPR stops, it scores how
 * closely the spacing between compression maxima matched that rhythm. StartCpr schedules the beat
 * with InvokeRepeating, and each beat plays the sound after a short delay. StopCpr cancels the
 * beat and returns the average per-interval score, clamped to 0..100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprCompressionSpeedAnalyser : MonoBehaviour
    {
        [SerializeField]
        private AudioSource _audioSource;

        [SerializeField]
        private float _idealBeatsPerMinute = 120;

        private DateTime _startTime;

        public void StartCpr()
        {
            StartSpeedGuide();
        }

        public float StopCpr(List<Peak> centerPeaks)
        {
            StopSpeedGuide();
            return CalculateSpeedScore(centerPeaks);
        }

        private float CalculateSpeedScore(List<Peak> centerPeaks)
        {
            if (centerPeaks.Count == 0)
                return 0;

            // Get list of maximas
            var maximaPeakList = centerPeaks.Where(peak => peak.IsMaxima).ToList();

            // At least two maxima are needed to form one interval.
            if (maximaPeakList.Count < 2)
                return 0;

            // Calculate the compressions & averages first
            long[] compressionTicks = new long[maximaPeakList.Count - 1];

            for (int i = 0; i < maximaPeakList.Count - 1; i++)
            {
                long firstTick = maximaPeakList[i].Ticks;
                long secondTick = maximaPeakList[i + 1].Ticks;
                compressionTicks[i] = secondTick - firstTick;
            }

            // Get ideal ticks per compression
            long idealTicksPerCompression = (long)(60f / _idealBeatsPerMinute * TimeSpan.TicksPerSecond);

            // Calculate what's the difference between the actual compression ticks          
            long[] tickDifferences = new long[compressionTicks.Length];
            for (int i = 0; i < maximaPeakList.Count - 1; i++)
            {
                // Compressing too fast and too slow are penalised the same.
                tickDifferences[i] = (long)Mathf.Abs(idealTicksPerCompression - compressionTicks[i]);
            }

            // Return a percentage-based value
            float[] compressionScore = new float[compressionTicks.Length];
            for (int i = 0; i < maximaPeakList.Count - 1; i++)
            {              
                // Calculate what our own percentage is with our difference
                compressionScore[i] = (idealTicksPerCompression - tickDifferences[i]) * 1f / idealTicksPerCompression * 100;
                compressionScore[i] = Mathf.Clamp(compressionScore[i], 0, 100);
            }

            // Calculate average score
            float averageScore = compressionScore.Sum() / compressionScore.Length;
            averageScore = Mathf.Clamp(averageScore, 0, 100);

            return averageScore;
        }

        public void StartSpeedGuide()
        {
            // Cancelling first keeps a restart from stacking two beat schedules.
            StopSpeedGuide();

            float timeBetweenBeats = 60 / _idealBeatsPerMinute;

            InvokeRepeating("OnCompressionExpected", 0f, timeBetweenBeats);
        }

        public void OnCompressionExpected()
        {
            StartCoroutine(ShowSpeedGuide());
        }

        private IEnumerator ShowSpeedGuide()
        {
            yield return new WaitForSeconds(0.14f); // This makes it sound better
            _audioSource.Play();
        }

        public void StopSpeedGuide()
        {
            // CancelInvoke with no arguments cancels every Invoke on this component. A
            // ShowSpeedGuide coroutine that has already started can still play its sound.
            CancelInvoke();
        }
    }
}
