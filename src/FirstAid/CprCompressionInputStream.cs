/*
 * Polls a wrmhl queue once per frame while streaming. Each reading that parses as a float is kept
 * with the ticks elapsed since StartStream, then passed to OnStreamUpdated listeners and to the
 * manager's depth analyser. StartStream clears the previous recording. StopStream returns that
 * same list instance, which the next StartStream clears.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using WelmeLin.Logs;

namespace WelmeLin.FirstAid
{
    [Serializable]
    public class CprData
    {
        public CprData(string value, long ticks)
        {
            Value = value;
            Ticks = ticks;
        }

        public string Value { get; set; }
        public long Ticks { get; set; }
    }

    public class CprCompressionInputStream : MonoBehaviour
    {
        private wrmhl _braydenStream = new wrmhl();

        private DateTime _streamStartTime;
        private long _ticksSinceStart;

        // Data
        [HideInInspector]
        public List<CprData> CprDatastream = new List<CprData>();

        private bool _isStreaming;

        public event Action<float> OnStreamUpdated;

        private void OnApplicationQuit()
        {
            if (_isStreaming)
                StopStream();
        }

        private void Update()
        {                        
            // While time is paused, no read from the queue is attempted.
            if (Time.timeScale == 0)
                return;

            if (!_isStreaming)
                return;

            // Ticks are measured from _streamStartTime, which StartStream sets.
            _ticksSinceStart = (DateTime.UtcNow.Subtract(_streamStartTime)).Ticks;

            // At most one queue entry is consumed per frame.
            string rawStreamedData = _braydenStream.ReadQueue();

            if (String.IsNullOrEmpty(rawStreamedData))
                return;

            // Invariant culture makes "12.5" parse the same on every device locale. Entries that
            // fail to parse are neither stored nor forwarded.
            if (!float.TryParse(rawStreamedData, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedDatastreamFloat))
                return;

            // The raw string is stored, and CprDatastreamAnalyser parses it again with the same
            // culture. The ticks are the frame's time, computed above.
            CprDatastream.Add(new CprData(rawStreamedData, _ticksSinceStart));
            
            OnStreamUpdated?.Invoke(parsedDatastreamFloat);

            CprManager.Instance.CprDepthAnalyser.GetStreamedData(parsedDatastreamFloat);
        }

        public void StartStream()
        {
            LogManager.Log("Starting CPR input stream...");
            CprDatastream.Clear();
            _streamStartTime = DateTime.UtcNow;
            _isStreaming = true;
        }

        public List<CprData> StopStream()
        {
            LogManager.Log("Stopping CPR input stream...");
            _isStreaming = false;
            // The live list is returned, not a copy.
            return CprDatastream;
        }
    }
}
