/*
 * Records compression taps as a timeline. The compression button's click calls OnCompressed, which
 * acts only while streaming. It stores the time since StartStream in ticks, increments
 * TotalCompressions and raises OnCompressedEvent for the counter and the depth analyser.
 * StopStream ends recording, hides the button and returns the tick list for speed scoring.
 */
using System;
using System.Collections.Generic;
using WelmeLin.Logs;
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenCompressionInputStream : MonoBehaviour
    {
        private DateTime _streamStartTime;
        private long _ticksSinceStart = 0;

        [HideInInspector] 
        public List<long> CompressionTicks = new List<long>();

        private bool _isStreaming = false;

        public int TotalCompressions = 0;
        
        public event Action  OnCompressedEvent;
        
        private void Start()
        {
            CprTouchscreenManager.Instance.CprCompressionButton.GetComponent<Button>().onClick.AddListener(OnCompressed);
        }
        
        private void OnDestroy()
        {
            // In VR this returns before touching the manager or the button listener.
            if (PlatformManager.IsVr)
            {
                return;
            }
            
            if (CprTouchscreenManager.Instance.CprCompressionButton != null && CprTouchscreenManager.Instance.CprCompressionButton.GetComponent<Button>() != null)
            {
                CprTouchscreenManager.Instance.CprCompressionButton.GetComponent<Button>().onClick.RemoveListener(OnCompressed);
            }
        }
        
        void OnApplicationQuit()
        {
            if (_isStreaming)
            {
                StopStream();
            }
        }

        /// <summary>
        /// Triggers on every input (tap or key-down)
        /// </summary>
        public void OnCompressed()
        {
            if (_isStreaming)
            {
                // A tick is 100 ns, so a tap 0.5 s after StartStream is stored as 5,000,000.
                _ticksSinceStart = DateTime.UtcNow.Subtract(_streamStartTime).Ticks;
                CompressionTicks.Add(_ticksSinceStart);
                TotalCompressions++;
                
                OnCompressedEvent?.Invoke();
            }
        }

        /// <summary>
        /// Starts the input stream/clock
        /// </summary>
        public void StartStream()
        {
            LogManager.Log("Starting CPR input stream...");
            CompressionTicks.Clear();
            _streamStartTime = DateTime.UtcNow;
            _ticksSinceStart = 0;
            // Resetting this matters because the compression counter reads it directly as its
            // running count.
            TotalCompressions = 0;
            _isStreaming = true;
        }

        /// <summary>
        /// Stops the input stream/clock
        /// </summary>
        public List<long> StopStream()
        {
            LogManager.Log("Stopping CPR input stream...");
            _isStreaming = false;
            _streamStartTime = DateTime.MinValue;
            _ticksSinceStart = 0;
            
            CprTouchscreenManager.Instance.CprCompressionButton.SetActive(false);
            
            // Returns the stored list itself, which StartStream clears. Callers must finish with
            // the ticks before the next stream starts.
            return CompressionTicks;
        }
    }
}
