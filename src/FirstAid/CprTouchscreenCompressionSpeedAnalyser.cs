using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    /// <summary>
    /// Plays a metronome at the ideal rate and scores how close each tap interval came to it.
    /// </summary>
    public class CprTouchscreenCompressionSpeedAnalyser : MonoBehaviour
    {
        public class CompressionBeat
        {
            public bool WasCompletedSuccessfully;
            public System.DateTime ExpectedTime;
        }

        [SerializeField] private AudioSource _audioSource;
        
        [SerializeField] private float _idealBeatsPerMinute = 120.0f;

        private System.DateTime _startTime;

        public void StartCpr()
        {
            StartSpeedGuide();
        }

        public float StopCpr(List<long> compressionTicks)
        {
            StopSpeedGuide();
            return CalculateSpeedScore(compressionTicks);
        }

        private float CalculateSpeedScore(List<long> compressionTicks)
        {
            // At least two taps are needed to form an interval; a single tap scores 0.
            if (compressionTicks.Count < 2)
            {
                return 0;
            }
            
            // Create the list of time differences between compressions
            long[] timeClosenessDifferences = new long[compressionTicks.Count - 1];

            // Compute the time between inputs for all but the last item
            for (int i = 0; i < compressionTicks.Count - 1; i++)
            {
                long currTimeSinceStart = compressionTicks[i];
                long nextTimeSinceStart = compressionTicks[i + 1];

                timeClosenessDifferences[i] = (nextTimeSinceStart - currTimeSinceStart);
            }

            // Convert the ideal BPM to a time span
            long timeBetweenIdealBeats = (long) (60.0f / _idealBeatsPerMinute * System.TimeSpan.TicksPerSecond);
            
            // Compute the closeness of the time difference between input compression ticks and the ideal set of times
            // Note that if the time difference is bigger than the required time, that also takes too long therefore get a bad score
            long[] timeClosenessAccuracy = new long[timeClosenessDifferences.Length];
            for (int i = 0; i < compressionTicks.Count - 1; i++)
            {
                // The error is symmetric, so intervals that are too fast and too slow lose marks
                // alike.
                timeClosenessAccuracy[i] = (long) Mathf.Abs(timeBetweenIdealBeats - timeClosenessDifferences[i]);
            }

            // Create the percentage accuracy in relation to the ideal time of percentages
            float[] timePercentageAccuracy = new float[timeClosenessAccuracy.Length];
            for (int i = 0; i < compressionTicks.Count - 1; i++)
            {
                // Example at 120 BPM: a 0.6s interval is off by 0.1s, giving (0.5-0.1)/0.5 = 80%;
                // an interval off by 0.5s or more clamps to 0.
                timePercentageAccuracy[i] = (timeBetweenIdealBeats - timeClosenessAccuracy[i]) * 1.0f / timeBetweenIdealBeats * 100.0f;
                timePercentageAccuracy[i] = Mathf.Clamp(timePercentageAccuracy[i], 0, 100);
            }

            // Take the average of all percentages to get a percentage!
            float averagePercentage = timePercentageAccuracy.Sum() / timePercentageAccuracy.Length;
            averagePercentage = Mathf.Clamp(averagePercentage, 0, 100);
            
            return averagePercentage;
        }

        public void StartSpeedGuide()
        {
            // Cancels any earlier repeat first so restarting never stacks two metronomes.
            StopSpeedGuide();
            float timeBetweenIdealBpm = 60.0f / _idealBeatsPerMinute;
            InvokeRepeating(nameof(OnCompressionExpected), 0.0f, timeBetweenIdealBpm);
        }

        public void OnCompressionExpected()
        {
            StartCoroutine(ShowSpeedGuide());
        }

        private IEnumerator ShowSpeedGuide()
        {
            // Each sound is delayed 0.14s after the beat is scheduled. CancelInvoke stops new
            // beats but not a delay already running.
            yield return new WaitForSeconds(0.14f);
            _audioSource.Play();
        }

        public void StopSpeedGuide()
        {
            CancelInvoke();
        }
    }
}
