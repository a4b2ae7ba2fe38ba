using System.Collections.Generic;
using System.Linq;
using WelmeLin.Logs;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    /// <summary>
    /// Counts compressions from streamed depth values and scores the recorded stream once the count
    /// is reached.
    /// </summary>
    public class CprCompressionDepthAssessment : CprAssessment
    {
        private int _compressionsCompleted;
        private int _compressionsRequired = 10;
        private bool _isCompressed;
        
        // Have to separate the lift from the compression to avoid counting an increasing number of "compressions"
        private bool _hasReleasedSinceLastCompression = true;

        public CprCompressionDepthAssessment(int compressionsRequired)
        {
            _compressionsRequired = compressionsRequired;
        }

        public override void StartAssessment()
        {
            base.StartAssessment();

            // Start listening for compressions
            CprCompressionInputStream.StartStream();
            DepthAnalyser.StartCpr();

            DepthAnalyser.OnStreamedDataReceived += OnStreamedDataReceived;
            
            // Start the snapping of hands while holding the device
            CprManager.Instance.CprHandSnapper.StartCpr();
        }

        private void OnStreamedDataReceived(float compressionDepth)
        {
            // If we are above the release line, let us know that we released since the last compression
            if (compressionDepth <= DepthAnalyser.DepthAssessmentMinimumRelease)
            {
                if (!_hasReleasedSinceLastCompression)
                {
                    _hasReleasedSinceLastCompression = true;
                }
            }
            // If the user has just compressed, and the depth is right, add to the count
            else if (compressionDepth >= DepthAnalyser.CompressClamp)
            {
                // Both flags are needed: one blocks repeats while held down, the other demands a
                // full lift between presses.
                if (!_isCompressed && _hasReleasedSinceLastCompression)
                {
                    OnCompressed();
                    
                    // Finishes on the sample that reaches the required count; with a required
                    // count of 0 the first compression still ends it.
                    if (_compressionsCompleted >= _compressionsRequired)
                    {
                        FinishedAssessment();
                    }
                }
            }
            
            // Mark the user as no longer compressed once they are over the release line
            else if (_isCompressed)
            {
                _isCompressed = false;
            }
        }

        public void OnCompressed()
        {
            _isCompressed = true;
            _hasReleasedSinceLastCompression = false;
            _compressionsCompleted += 1;

            CompressionCounter.UpdateCompressionText(_compressionsCompleted, _compressionsRequired);
        }

        public override void FinishedAssessment()
        {
            DepthAnalyser.OnStreamedDataReceived -= OnStreamedDataReceived;

            List<CprData> datastream = CprCompressionInputStream.StopStream();
            List<Peak> peaks = DatastreamAnalyser.ProcessDatastream(datastream);
            float score = 0;

            // No detected peaks leaves the score at 0 instead of asking the analyser to score an
            // empty set.
            if (peaks != null && peaks.Count > 0)
            {
                score = DepthAnalyser.StopCpr(peaks);
            }

            CprManager.Instance.CprHandSnapper.StopCpr();

            LogManager.Log("CPR depth assessment - depth score is " + score);
            Score = new CprCompressionDepthScore(score);

            base.FinishedAssessment();
        }

        
    }
}
