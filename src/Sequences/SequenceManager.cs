/*
 * Runs the list of Stages in order. Start keeps the stages meant for the current platform,
 * subscribes to each one's OnComplete, and, if AutoStart is set, plays AssessStage or the first
 * kept stage. When a stage completes, CompleteStage plays the next kept stage only if that stage
 * has AutoProgressToThis set; otherwise progress halts until StartStage is called directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelmeLin.ApplicationUtils;
using WelmeLin.Logs;
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine.Serialization;

namespace WelmeLin.Sequences
{
    public class SequenceManager : Singleton<SequenceManager>
    {
        public static bool AutoStart = true;
        
        /// <summary>
        /// Static, so it must be set before Start runs; when true, Start begins at AssessStage
        /// instead of the first usable stage.
        /// </summary>
        public static bool StartFromAssessStage { get; set; }

        private Stage CurrentStage;
        public Stage AssessStage;
        
        public List<Stage> Stages = new List<Stage>();

        private List<Stage> _usableStages = new List<Stage>();

        private void Start()
        {
            var currentPlatform = PlatformManager.IsVr ? Platform.VR : Platform.PC;
            
            // Stages not meant for this platform are dropped; they are never started or followed,
            // even if listed in Stages, unless the run starts from that stage as AssessStage.
            _usableStages = Stages
                .Where(s => s.Platform == currentPlatform || s.Platform == Platform.All || (StartFromAssessStage && s == AssessStage))
                .ToList();

            foreach (var stage in _usableStages)
            {
                stage.OnComplete += CompleteStage;
            }

            if (AutoStart)
            {
                // Needs at least one usable stage, or indexing throws.
                StartStage(StartFromAssessStage ? AssessStage : _usableStages[0]);
            }
        }

        public void StartStage(Stage stage)
        {
            LogManager.Log($"Starting stage {stage.Name}...");
            
            CurrentStage = stage;
            CurrentStage.Play();
        }

        public void CompleteStage(Stage stage)
        {
            LogManager.Log($"Completed stage {stage.Name}");
            
            // Progress follows _usableStages, not Stages; for the last stage isLast is true and
            // nothing follows.
            var i = _usableStages.IndexOf(stage);
            var newIndex = i + 1;
            var isLast = i >= _usableStages.Count - 1;
            
            // A next stage with AutoProgressToThis false is not started, so with stages A, B
            // (manual), C, finishing A leaves B and C unplayed until StartStage is called.
            if (!isLast && _usableStages[newIndex].AutoProgressToThis)
            {
                StartStage(_usableStages[newIndex]);
            }
        }
    }
}
