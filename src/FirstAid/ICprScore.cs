/*
 * Defines the CPR score data types and a depth visualiser. Every score class derives from the
 * empty CprScore, which implements the empty ICprScore, so any score can be handled through either
 * type, and each one only stores the values its constructor receives.
 * CprCompressionDepthVisualiser connects CprManager's compression input stream to its depth
 * analyser while it is running.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public interface ICprScore
    {
    }

    public class CprBreathsScore : CprScore
    {
        public int BreathsCompleted { get; set; }

        public CprBreathsScore(int breaths)
        {
            BreathsCompleted = breaths;
        }
    }

    public class CprCompressionDepthScore : CprScore
    {
        public float CompressionDepthPercentage { get; set; }

        public CprCompressionDepthScore(float percentage)
        {
            CompressionDepthPercentage = percentage;
        }
    }

    public class CprCompressionDepthVisualiser : MonoBehaviour
    {
        /// <summary>
        /// Both properties read CprManager.Instance on every access, so they follow whatever stream
        /// and analyser the manager holds at that moment.
        /// </summary>
        public CprCompressionInputStream BraydenInputStream => CprManager.Instance.CprCompressionInputStream;
        public CprCompressionDepthAnalyser DepthAnalyser => CprManager.Instance.CprDepthAnalyser;

        public void StartVisualiser()
        {
            BraydenInputStream.StartStream();

            // Each start adds another subscription, so every StartVisualiser needs a matching
            // StopVisualiser, or each update is handled more than once.
            BraydenInputStream.OnStreamUpdated += OnStreamUpdated;
        }

        private void OnStreamUpdated(float compressionDepth)
        {
            // Each raw depth reading is turned into a fill fraction by the analyser and passed
            // straight back to the analyser's UpdateUI.
            var percentageFilled = DepthAnalyser.CalculateCompressionPercentage(compressionDepth);

            DepthAnalyser.UpdateUI(percentageFilled);
        }

        public void StopVisualiser()
        {
            BraydenInputStream.OnStreamUpdated -= OnStreamUpdated;
            BraydenInputStream.StopStream();
        }
    }

    public class CprCompressionSpeedScore : CprScore
    {
        public float CompressionSpeedPercentage { get; set; }

        public CprCompressionSpeedScore(float percentage)
        {
            CompressionSpeedPercentage = percentage;
        }
    }

    /// <summary>
    /// Score for a single full cycle request
    /// </summary>
    public class CprFullCycleScore : CprScore
    {
        public float OverallPercentage { get; set; }
        public float DepthPercentage { get; set; }
        public float SpeedPercentage { get; set; }
        /// <summary>
        /// The required and completed compression counts for one cycle are stored as given; nothing
        /// here relates them to the percentages.
        /// </summary>
        public int CompressionsRequiredCount { get; set; }
        public int CompressionsCompletedCount { get; set; }

        public CprFullCycleScore(float overallPercentage, float depthPercentage, float speedPercentage, int compressionsRequiredCount, int compressionsCompletedCount)
        {
            OverallPercentage = overallPercentage;
            DepthPercentage = depthPercentage;
            SpeedPercentage = speedPercentage;
            CompressionsRequiredCount = compressionsRequiredCount;
            CompressionsCompletedCount = compressionsCompletedCount;
        }
    }

    /// <summary>
    /// Score for multiple full cycle requests
    /// </summary>
    public class CprFullCyclesScore : CprScore
    {
        public float OverallPercentage { get; set; }
        public float DepthPercentage { get; set; }
        public float SpeedPercentage { get; set; }

        public List<CprFullCycleScore> CprFullCycleScores = new List<CprFullCycleScore>();

        public CprFullCyclesScore(float overallPercentage, float depthPercentage, float speedPercentage, List<CprFullCycleScore> fullCyclesScores)
        {
            OverallPercentage = overallPercentage;
            DepthPercentage = depthPercentage;
            SpeedPercentage = speedPercentage;
            // Keeps the caller's list itself in place of the empty initial list, so later changes
            // to that list show here.
            CprFullCycleScores = fullCyclesScores;
        }
    }

    /// <summary>
    /// Score for a TimedCpr request
    /// </summary>
    public class CprTimedScore : CprScore
    {
        public float OverallPercentage { get; set; }
        public float DepthPercentage { get; set; }
        public float SpeedPercentage { get; set; }

        public List<CprFullCycleScore> CprFullCycleScores = new List<CprFullCycleScore>();

        public CprTimedScore(float overallPercentage, float depthPercentage, float speedPercentage, List<CprFullCycleScore> fullCyclesScores)
        {
            OverallPercentage = overallPercentage;
            DepthPercentage = depthPercentage;
            SpeedPercentage = speedPercentage;
            // As in the multi-cycle score, the passed list is stored by reference.
            CprFullCycleScores = fullCyclesScores;
        }
    }

    /// <summary>
    /// Empty base type, so any score can be passed or stored as a CprScore.
    /// </summary>
    public class CprScore : ICprScore
    {

    }
}
