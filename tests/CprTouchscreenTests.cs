/*
 * Runs the CPR touchscreen objectives end to end in a newly built mobile scene. Each test adds one
 * objective through the shared builder and calls Begin. It then taps or holds the manager's
 * buttons while moving scene time or real time forward. The assertions read back the on-screen
 * texts, the guided camera position, the chest blend shape and the analysers' scores. Sequence
 * auto-start is switched off before the scene is built, so nothing runs until a test calls Begin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.Example;
using WelmeLin.FirstAid;
using WelmeLin.Objectives;
using WelmeLin.Platforms;
using WelmeLin.Sequences;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    /// <summary>CPR on the touchscreen, in the example's touchscreen scene with its stages held back.</summary>
    public class CprTouchscreenTests
    {
        private static CprTouchscreenManager Manager => CprTouchscreenManager.Instance;
        /// <summary>
        /// Returns the text of the named scene object's Text component, as the player would see it.
        /// </summary>
        private static string Shown(string name) => Host.Find(name).GetComponent<Text>().text;

        /// <summary>
        /// Each call builds a new scene, so state from earlier tests is dropped. Fields come as
        /// alternating name and value pairs, for example ("_compressionsRequired", 4).
        /// </summary>
        private static T Objective<T>(params object[] fields) where T : Objective
        {
            New(Platform.Mobile);
            // This has to be set before MobileScene.Build so the scene's sequences do not start on
            // their own.
            SequenceManager.AutoStart = false;
            MobileScene.Build();
            T objective = null;
            Host.Load(() => objective = Add<T>(typeof(T).Name, Host.Find("Objectives"), fields));
            Host.Frame();
            return objective;
        }

        /// <summary>
        /// A wait in real time follows each click, so taps 0.5 s apart give the speed analyser
        /// evenly spaced compressions. With the default of zero, the taps follow one another with
        /// no wait.
        /// </summary>
        private static void Tap(int times, float seconds = 0f)
        {
            for (var i = 0; i < times; i++)
            {
                Host.Click(Manager.CprCompressionButton);
                Host.RunRealTime(seconds);
            }
        }

        /// <summary>
        /// One more frame runs after the release, before the caller checks the result.
        /// </summary>
        private static void Breathe(float seconds)
        {
            Host.PointerDown(Manager.CprBreathingButton);
            Host.Run(seconds);
            Host.PointerUp(Manager.CprBreathingButton);
            Host.Frame();
        }

        [Fact]
        public void SpeedObjectiveScoresTapsAndShowsTheScore()
        {
            var objective = Objective<CprCompressionSpeedObjective>("_compressionsRequired", 4);
            var chest = (SkinnedMeshRenderer)Manager.CprDepthAnalyser.ChestCompressionMeshRenderer;
            objective.Begin();
            Assert.False(Manager.CprCompressionButton.activeSelf);
            // The compression button is hidden at Begin and visible 2.1 s later, when the camera
            // has also reached the compressions view.
            Host.Run(2.1f);
            Assert.True(Manager.CprCompressionButton.activeSelf);
            Assert.Equal(Host.Find("Compressions View").transform.position, PlayerCamera.PlayerViewsManager.Instance.GuidedCamera.transform.position);

            Host.Click(Manager.CprCompressionButton);
            Host.Run(0.1f);
            // A single tap pushes the chest's first blend shape past half weight within 0.1 s.
            Assert.True(chest.GetBlendShapeWeight(0) > 50f);
            Host.RunRealTime(0.4f);
            // This makes four taps in all, the last three 0.5 s apart. That meets the count of
            // four and scores at least 75 %.
            Tap(3, 0.5f);
            Assert.True(objective.IsComplete);
            Assert.Equal("4/4 compressions", Shown("Compression Count"));
            Assert.Equal("Well done!", Shown("Result"));
            Assert.True(int.Parse(Shown("Speed Score").TrimEnd('%')) >= 75);
            Assert.False(Manager.CprCompressionButton.activeSelf);

            // The depth assessment finishes on its count and lets go of the stream for the next run.
            var depth = new CprTouchscreenCompressionDepthAssessment(2);
            var finished = 0;
            depth.OnFinishedAssessment += score => finished++;
            depth.StartAssessment();
            Manager.CprCompressionInputStream.OnCompressed();
            Manager.CprCompressionInputStream.OnCompressed();
            // Two compressions reach the assessment's count of 2, so it reports exactly once.
            Assert.Equal(1, finished);
            Manager.CprCompressionInputStream.StartStream();
            Manager.CprCompressionInputStream.OnCompressed();
            // After the stream restarts, a third compression no longer reaches the finished
            // assessment.
            Assert.Equal(1, finished);
        }

        [Fact]
        public void SpeedScoreFallsAwayFromTheIdealInterval()
        {
            Objective<CprCompressionSpeedObjective>();
            // This is the interval the analyser scores at 100; the other cases are fractions and
            // multiples of it.
            var half = 5000000L;
            // Four evenly spaced ticks give three equal intervals. For half/2 the ticks are 0,
            // 2500000, 5000000 and 7500000.
            float Score(long interval) => Manager.CprSpeedAnalyser.StopCpr(new List<long> { 0, interval, 2 * interval, 3 * interval });
            Assert.Equal(100f, Score(half), 3);
            // An interval off by half the ideal, in either direction, halves the score. Double the
            // ideal drops the score to zero.
            Assert.Equal(50f, Score(half / 2), 3);
            Assert.Equal(50f, Score(half * 3 / 2), 3);
            Assert.Equal(0f, Score(half * 2), 3);
            // A single tick has no interval, and its score is zero.
            Assert.Equal(0f, Manager.CprSpeedAnalyser.StopCpr(new List<long> { 0 }));
        }

        [Fact]
        public void FullCycleMovesTheCameraBetweenViewsAndScoresTheCycle()
        {
            var objective = Objective<CprFullCyclesObjective>();
            // Set writes the named fields, so one cycle is three compressions and one breath.
            Manager.Set("_compressionsPerSet", 3).Set("_breathsPerSet", 1);
            objective.Begin();
            Host.Run(2.1f);
            Tap(3);
            Assert.Equal("3/3 compressions", Shown("Compression Count"));
            // Breathing is not yet offered right after the last compression. After 2.1 s more it
            // is offered, and the camera is at the breathing view.
            Assert.False(Manager.CprBreathingButton.activeSelf);
            Host.Run(2.1f);
            Assert.Equal(Host.Find("Breathing View").transform.position, PlayerCamera.PlayerViewsManager.Instance.GuidedCamera.transform.position);
            Assert.True(Manager.CprBreathingButton.activeSelf);
            // A 1.6 s hold counts as a full breath, while the 0.75 s hold in
            // BreathReleasedEarlyStartsAgain does not.
            Breathe(1.6f);
            Assert.True(objective.IsComplete);
            Assert.Matches("^[0-9]+%$", Shown("Overall Score"));
        }

        [Fact]
        public void TimedAssessmentScoresThePartialSetByItsTaps()
        {
            var objective = Objective<CprTimedAssessmentObjective>("_durationSeconds", 4);
            objective.Begin();
            Host.Run(2.1f);
            Tap(3);
            // With a 4 s duration, the objective is still running after 2.1 s and three taps. It
            // ends within two more seconds.
            Assert.False(objective.IsComplete);
            Host.Run(2f);
            Assert.True(objective.IsComplete);
            var stream = Manager.CprCompressionInputStream;
            Assert.Equal(3, stream.TotalCompressions);
            // The shown score must equal the analyser's score over the three recorded ticks,
            // rounded, so a partial set is scored by the taps actually made.
            var expected = Manager.CprSpeedAnalyser.StopCpr(stream.CompressionTicks.ToList());
            Assert.Equal(Mathf.RoundToInt(expected) + "%", Shown("Overall Score"));
            Assert.False(Host.Find("CPR Canvas").activeSelf);

            Host.Load(() => objective = Add<CprTimedAssessmentObjective>("Untouched", Host.Find("Objectives"), "_durationSeconds", 3));
            objective.Begin();
            // With no taps at all, the 3 s objective still completes once its time runs out.
            Host.Run(5.3f);
            Assert.True(objective.IsComplete);
            var guide = (AudioSource)Manager.CprSpeedAnalyser.Get("_audioSource");
            // After the objective has ended, a guide audio source that was stopped must not start
            // playing again a second later.
            guide.Stop();
            Host.Run(1f);
            Assert.False(guide.isPlaying);

            // A session stopped early does not end the next one.
            var duration = Manager.CprDurationController;
            duration.StartCpr(1f);
            Host.Run(0.5f);
            // At the check, 1.5 s after the first start, that session's 1 s would have elapsed,
            // yet the 2 s session begun here must still be active.
            duration.StopCpr();
            duration.StartCpr(2f);
            Host.Run(1f);
            Assert.True(duration.CprIsActive);
        }

        [Fact]
        public void BreathReleasedEarlyStartsAgain()
        {
            var objective = Objective<CprBreathObjective>("_breathsRequired", 2);
            objective.Begin();
            Host.Run(2.1f);
            // The 0.75 s hold is too short, so the count stays at zero and the fill image goes
            // back to empty.
            Breathe(0.75f);
            Assert.Equal("0/2 breaths completed", Shown("Breath Count"));
            Assert.Equal(0f, Host.Find("Breath Fill").GetComponent<Image>().fillAmount);
            Breathe(1.6f);
            Assert.Equal("1/2 breaths completed", Shown("Breath Count"));
            Breathe(1.6f);
            Assert.True(objective.IsComplete);
        }

        [Fact]
        public void OnlyOneAssessmentRunsAtATime()
        {
            var speed = Objective<CprCompressionSpeedObjective>();
            CprBreathObjective breaths = null;
            Host.Load(() => breaths = Add<CprBreathObjective>("Breaths too", Host.Find("Objectives")));
            speed.Begin();
            // xUnit's Assert.Throws matches the exact type. So while the speed objective runs,
            // Begin must throw System.Exception itself and not a subclass.
            Assert.Throws<System.Exception>(() => breaths.Begin());
        }
    }
}
