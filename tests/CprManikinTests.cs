/*
 * Builds a VR scene with a CPR manager, its depth, speed, breath and score parts, a gauge of arcs
 * and labels, blood-flow vessels, hands and a mouth, and checks CPR objectives against it. Each
 * test calls Scene before anything else it drives. Readings then go in through wrmhl.Send, by
 * Compress in real time or by Feed one per frame, while Host.Frame and Host.Run step the scene.
 * Wave and Peaks build data for direct calls to the analysers, which are reached through
 * CprManager.Instance. Assertions look objects up by the names given in Scene, so renaming one
 * there breaks them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.FirstAid;
using WelmeLin.Objectives;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;
using WelmeLin.Sequences;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    /// <summary>CPR on the manikin (VR): depth readings in millimetres through the serial reader.</summary>
    public class CprManikinTests
    {
        private static CprManager Manager => CprManager.Instance;
        private static Transform Mouth => Host.Find("Mouth").transform;
        private static string Shown(string name) => Host.Find(name).GetComponent<Text>().text;
        /// <summary>
        /// One shared instance, passed as the blood flow's _fullMaterial, so a test can check by
        /// reference which vessels received it.
        /// </summary>
        private static readonly Material Full = new Material((Shader)null);

        /// <summary>
        /// Starts a new VR scene and creates every object inside one Host.Load. It adds the
        /// objective of type T with the caller's field name and value pairs, then steps one frame
        /// before returning the objective.
        /// </summary>
        private static T Scene<T>(params object[] fields) where T : Objective
        {
            New(Platform.VR);
            T objective = null;
            Host.Load(() =>
            {
                Players();
                Obj("References").AddComponent<PlayerReferencesManager>();
                objective = Add<T>(typeof(T).Name, SceneHelper.Objectives(), fields);
                Text Label(string name, GameObject parent) => Add<Text>(name, parent);
                Image Arc(string name, GameObject parent) => Add<Image>(name, parent);

                var patient = Obj("Patient").AddComponent<SkinnedMeshRenderer>();
                var flow = Obj("Blood Flow");
                flow.AddComponent<Animation>();
                // Vessel 0 to Vessel 2 form _bloodFlowGroups. After one reading of 55, the depth
                // counter test expects only the first of them to hold Full.
                var vessels = Enumerable.Range(0, 3).Select(i => Add<MeshRenderer>("Vessel " + i, flow).transform).ToList();
                var hands = Obj("Interlocked Hands");
                // The hands start inactive at (0, 0.2, 0.5); the visualiser test moves the right
                // palm onto this point and expects them to show.
                hands.transform.position = new Vector3(0, 0.2f, 0.5f);
                hands.SetActive(false);
                var gauge = Obj("Gauge");
                var parts = Obj("CPR Parts");
                var depth = Obj("Depth", parts);
                var ui = depth.Add<CprCompressionDepthUI>("_arcBackgroundImage", Arc("Arc", gauge), "_arcFillImage", Arc("Arc Fill", gauge),
                    "_correctRangeCompressedImage", Arc("Compressed Range", gauge), "_correctRangeReleasedImage", Arc("Released Range", gauge));
                var mouth = Obj("Mouth");
                mouth.AddComponent<MeshRenderer>();
                // The mouth sits at (0, 0.3, 1), about 1.04 from the origin, so camera positions
                // on the mouth and at the origin fall on either side of the 0.3 given as
                // _mouthProximityThreshold.
                mouth.transform.position = new Vector3(0, 0.3f, 1);
                var breath = Obj("Breath", parts);
                breath.Add<CprHandSnapper>("_interlockedHands", Obj("Head Tilt Hands"));
                var score = Obj("CPR Score");
                var manager = Obj("CPR Manager");
                manager.AddComponent<CprCompressionInputStream>();
                manager.AddComponent<CprDatastreamAnalyser>();
                manager.Add<CprCompressionCounter>("_compressionCounterText", Label("Compression Count", gauge));
                manager.Add<CprHandSnapper>("_interlockedHands", hands);
                // Three compressions and one breath a set keep a full cycle short: after five
                // compressions the breath count is expected to read 0/1.
                manager.Add<CprManager>("_cprGaugeUI", gauge, "_compressionsPerSet", 3, "_breathsPerSet", 1,
                    "_cprDurationController", Add<CprDurationController>("Duration", parts, "_timerText", Label("Timer", gauge)),
                    "_cprDepthAnalyser", depth.Add<CprCompressionDepthAnalyser>("_cprDepthUI", ui, "_interlockedHandsAnimator", hands.AddComponent<Animator>(), "_chestCompressionMeshRenderer", patient,
                        "_cprBloodFlow", flow.Add<CprBloodFlow>("_fullMaterial", Full, "_emptyMaterial", new Material((Shader)null), "_bloodFlowGroups", vessels)),
                    "_cprSpeedAnalyser", Add<CprCompressionSpeedAnalyser>("Speed", parts, "_audioSource", parts.AddComponent<AudioSource>()),
                    "_cprBreathAnalyser", breath.Add<CprBreathAnalyser>("_patientMouth", mouth.transform, "_mouthProximityThreshold", 0.3f,
                        "_breathProgressBar", Obj("Breath Bar", gauge), "_breathProgressBarFill", Arc("Breath Fill", gauge), "_breathCountText", Label("Breath Count", gauge),
                        "_startBreathsText", Label("Start Breaths", gauge), "_audio", breath.AddComponent<AudioSource>(), "_chestBreathMeshRenderer", patient),
                    "_cprScoreUI", score.Add<CprScoreUI>("_successText", Label("Result", score), "_defaultSuccessString", "Well done!", "_defaultFailString", "Try again.",
                        "_overallLabelText", Label("Overall Label", score), "_depthLabelText", Label("Depth Label", score), "_speedLabelText", Label("Speed Label", score),
                        "_overallScoreText", Label("Overall Score", score), "_depthScoreText", Label("Depth Score", score), "_speedScoreText", Label("Speed Score", score)));
            });
            Host.Frame();
            return objective;
        }

        /// <summary>The manikin pressed in real time: one reading a frame, full compressions of the given depth and period.</summary>
        private static void Compress(int compressions, float depth = 55f, float period = 0.5f)
        {
            // Runs on the real clock: for five compressions the loop lasts 5 × 0.5 + 0.3 = 2.8
            // seconds, and each frame's step is the time since the previous reading.
            var clock = Stopwatch.StartNew();
            var last = 0.0;
            while (clock.Elapsed.TotalSeconds < compressions * period + 0.3)
            {
                var t = clock.Elapsed.TotalSeconds;
                // With the defaults the reading is 0 at t = 0 and 55 at t = 0.25; after the last
                // compression it stays 0, a full release. The int cast truncates, so 54.9 is sent
                // as 54.
                var reading = t > compressions * period ? 0 : depth * (0.5 - 0.5 * Math.Cos(2 * Math.PI * t / period));
                wrmhl.Send(((int)reading).ToString());
                Host.Frame((float)(t - last));
                last = t;
                Thread.Sleep(4);
            }
        }

        private static void Feed(params int[] readings)
        {
            foreach (var reading in readings)
            {
                wrmhl.Send(reading.ToString());
                Host.Frame();
            }
        }

        /// <summary>
        /// Builds compressions × samples + 20 readings, 100000 ticks apart. Wave(4) gives 220
        /// samples, with tops of 55 at 25, 75, 125 and 175; the extra 20 rise again but stop at 47,
        /// short of a top.
        /// </summary>
        private static List<CprData> Wave(int compressions, int samplesPerCompression = 50, float depth = 55f)
        {
            return Enumerable.Range(0, compressions * samplesPerCompression + 20)
                .Select(i => new CprData(((int)(depth * (0.5 - 0.5 * Math.Cos(2 * Math.PI * i / samplesPerCompression)))).ToString(), i * 100000L)).ToList();
        }

        [Fact]
        public void DepthObjectiveCountsCompressionsAndShowsTheDepthScore()
        {
            // Exactly the five required compressions are sent; the gauge must show from Begin and
            // hide once the objective is done.
            var objective = Scene<CprCompressionDepthObjective>("_compressionsRequired", 5);
            objective.Begin();
            Assert.True(Host.Find("Gauge").activeSelf);
            Compress(5);
            Assert.True(objective.IsComplete);
            Assert.Equal("5/5 compressions", Shown("Compression Count"));
            Assert.Equal("Well done!", Shown("Result"));
            Assert.Matches("^[0-9]+%$", Shown("Depth Score"));
            Assert.False(Host.Find("Gauge").activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SpeedObjectiveScoresTheAnalysedStreamWithTheGuideBeating()
        {
            var objective = Scene<CprCompressionSpeedObjective>("_compressionsRequired", 5);
            var guide = (AudioSource)Manager.CprSpeedAnalyser.Get("_audioSource");
            objective.Begin();
            // A fifth of a second lets the guide audio start first. Seven compressions at a 0.5
            // second period then cover the five required, and the score must reach at least 50.
            Host.Run(0.2f);
            Assert.True(guide.isPlaying);
            Compress(7);
            Assert.True(objective.IsComplete);
            Assert.Equal("Well done!", Shown("Result"));
            Assert.True(int.Parse(Shown("Speed Score").TrimEnd('%')) >= 50);
        }

        [Fact]
        public void FullCyclesAndTimedAssessmentShowTheOverallScores()
        {
            var cycles = Scene<CprFullCyclesObjective>();
            cycles.Begin();
            Compress(5);
            // With three compressions a set, the breath count reads 0/1 after five. Then 1.6
            // seconds with the camera at the mouth must finish the cycle and show all three
            // scores.
            Assert.Equal("0/1 breaths completed", Shown("Breath Count"));
            var camera = PlayerViewsManager.Instance.ActiveCamera.transform;
            camera.position = Mouth.position;
            Host.Run(1.6f);
            Assert.True(cycles.IsComplete);
            Assert.Matches("^[0-9]+%$", Shown("Overall Score"));
            Assert.Matches("^[0-9]+%$", Shown("Depth Score"));
            Assert.Matches("^[0-9]+%$", Shown("Speed Score"));

            camera.position = Vector3.zero;
            Host.Run(1f);
            CprTimedAssessmentObjective timed = null;
            Host.Load(() => timed = Add<CprTimedAssessmentObjective>("Timed", Host.Find("Objectives"), "_durationSeconds", 3));
            timed.Begin();
            // Compress(2) takes 2 × 0.5 + 0.3 = 1.3 seconds, under the 3 second duration, so the
            // assessment stays open. Two more seconds bring it to about 3.3, and it must finish.
            Compress(2);
            Assert.False(timed.IsComplete);
            Host.Run(2f);
            Assert.True(timed.IsComplete);
            Assert.Matches("^[0-9]+%$", Shown("Overall Score"));

            Host.Load(() => timed = Add<CprTimedAssessmentObjective>("Untouched", Host.Find("Objectives"), "_durationSeconds", 2));
            // With wrmhl cleared and no compressions at all, the 2 second assessment must still
            // finish within 2.3 seconds, and the guide must stay silent after Stop.
            wrmhl.Clear();
            timed.Begin();
            Host.Run(2.3f);
            Assert.True(timed.IsComplete);
            var guide = (AudioSource)Manager.CprSpeedAnalyser.Get("_audioSource");
            guide.Stop();
            Host.Run(1f);
            Assert.False(guide.isPlaying);
        }

        [Fact]
        public void RecordedDatastreamGivesTheSamePeaksForTheSameData()
        {
            Scene<CprBreathObjective>();
            var recorded = string.Join("\n", Wave(4).Select(d => d.Value)) + "\n";
            Manager.CprDatastreamAnalyser.Set("_overrideDatastream", new TextAsset(recorded) { name = "recorded" });
            // With _overrideDatastream set, the list passed in must not matter: an empty list and
            // Wave(9) have to give the same peaks by index, maxima flag and ticks.
            var first = Manager.CprDatastreamAnalyser.ProcessDatastream(new List<CprData>()).Select(p => (p.Index, p.IsMaxima, p.Ticks)).ToList();
            var second = Manager.CprDatastreamAnalyser.ProcessDatastream(Wave(9)).Select(p => (p.Index, p.IsMaxima, p.Ticks)).ToList();
            Assert.Equal(first, second);
            Assert.Equal(4, first.Count(p => p.IsMaxima));
            // Peaks 0 and 2 are one compression (50 samples) apart, so recorded lines are expected
            // 110292 ticks apart rather than Wave's 100000.
            Assert.Equal(50 * 110292L, first[2].Ticks - first[0].Ticks);
        }

        [Fact]
        public void PeakFindingCountsCompressionsAndNothingInAFlatOrShortStream()
        {
            Scene<CprBreathObjective>();
            var analyser = Manager.CprDatastreamAnalyser;
            var wave = Wave(6);
            var peaks = analyser.ProcessDatastream(wave);
            Assert.Equal(6, peaks.Count(p => p.IsMaxima));
            Assert.Equal(6, analyser.TotalCurrentCompressions);
            // A peak is the raw sample that its smoothed index stands for, within 6 mm of the top or the bottom.
            Assert.All(peaks, p => Assert.Equal(wave[p.Index + 10].Ticks, p.Ticks));
            Assert.All(peaks, p => Assert.InRange(p.IsMaxima ? 55 - p.OriginalValue : p.OriginalValue, 0, 6));
            // 200 equal readings never rise or fall. The first 30 samples of one compression
            // include its top at 25 but are still too short. Both must give no peaks.
            Assert.Empty(analyser.ProcessDatastream(Enumerable.Range(0, 200).Select(i => new CprData("20", i)).ToList()));
            Assert.Empty(analyser.ProcessDatastream(Wave(1).Take(30).ToList()));
        }

        [Fact]
        public void DepthAndSpeedScoresFollowTheirClampsAndTheIdealInterval()
        {
            Scene<CprBreathObjective>();
            // Maxima sit at even indices, two intervals apart: 5000000 ticks for an interval of
            // 2500000, the same spacing Wave gives a compression (50 × 100000).
            List<Peak> Peaks(float[] values, long interval) =>
                values.Select((v, i) => new Peak(v, v, i, i * interval, i % 2 == 0)).ToList();
            var depth = Manager.CprDepthAnalyser;
            // Maxima of 50 and 60 both score 100, 28 scores 50, and 2 scores 0; a lone maximum
            // with no release scores 0.
            Assert.Equal(100f, depth.StopCpr(Peaks(new[] { 50f, 0f, 50f }, 0)), 3);
            Assert.Equal(100f, depth.StopCpr(Peaks(new[] { 60f, 0f, 60f }, 0)), 3);
            Assert.Equal(50f, depth.StopCpr(Peaks(new[] { 28f, 0f, 28f }, 0)), 3);
            Assert.Equal(0f, depth.StopCpr(Peaks(new[] { 2f, 0f, 2f }, 0)), 3);
            Assert.Equal(0f, depth.StopCpr(Peaks(new[] { 44f }, 0)));

            var speed = Manager.CprSpeedAnalyser;
            // Maxima 5000000 ticks apart score 100 and 7500000 apart score 50; one maximum and one
            // minimum alone score 0.
            Assert.Equal(100f, speed.StopCpr(Peaks(new[] { 50f, 0f, 50f, 0f, 50f }, 2500000)), 3);
            Assert.Equal(50f, speed.StopCpr(Peaks(new[] { 50f, 0f, 50f, 0f, 50f }, 3750000)), 3);
            Assert.Equal(0f, speed.StopCpr(Peaks(new[] { 50f, 0f }, 2500000)));
        }

        [Fact]
        public void DepthCounterNeedsAReleaseBetweenCompressions()
        {
            var objective = Scene<CprCompressionDepthObjective>("_compressionsRequired", 3);
            objective.Begin();
            Feed(0, 55);
            Assert.Same(Full, Host.Find("Vessel 0").GetComponent<MeshRenderer>().material);
            Assert.NotSame(Full, Host.Find("Vessel 2").GetComponent<MeshRenderer>().material);
            // A non-numeric reading with no frame of its own must leave Host.Errors empty.
            wrmhl.Send("ERR");
            // A drop to only 30 is not a release, so the next 55 leaves the count at 1.
            Feed(30, 55, 35);
            Assert.Equal("1/3 compressions", Shown("Compression Count"));
            // Drops to 10 and 15 are releases, so 55 and then 52 count, reaching 3/3; the 40
            // between them changes nothing.
            Feed(10, 55, 40, 15, 52, 30);
            Assert.Equal("3/3 compressions", Shown("Compression Count"));
            Assert.True(objective.IsComplete);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BreathNeedsTheHeadAtTheMouthAndAwayBetweenBreaths()
        {
            var objective = Scene<CprBreathObjective>("_breathsRequired", 2);
            var camera = PlayerViewsManager.Instance.ActiveCamera.transform;
            objective.Begin();
            // A 0.75 second stay followed by leaving counts no breath. The 1.6 second stay after
            // it counts one and asks for the head to move away.
            camera.position = Mouth.position;
            Host.Run(0.75f);
            camera.position = Vector3.zero;
            Host.Frame();
            Assert.Equal("0/2 breaths completed", Shown("Breath Count"));
            camera.position = Mouth.position;
            Host.Run(1.6f);
            Assert.Equal("Move your head away", Shown("Breath Count"));
            // Two more seconds at the mouth bring no second breath; only after a frame away does
            // another 1.6 second stay complete the objective.
            Host.Run(2f);
            Assert.False(objective.IsComplete);
            camera.position = Vector3.zero;
            Host.Frame();
            camera.position = Mouth.position;
            Host.Run(1.6f);
            Assert.True(objective.IsComplete);
        }

        [Fact]
        public void OnlyOneAssessmentAtATime()
        {
            var depth = Scene<CprCompressionDepthObjective>();
            CprBreathObjective breaths = null;
            Host.Load(() => breaths = Add<CprBreathObjective>("Breaths", Host.Find("Objectives")));
            depth.Begin();
            // Assert.Throws needs exactly Exception here, not a subclass of it.
            Assert.Throws<Exception>(() => breaths.Begin());
        }

        [Fact]
        public void VisualiserMovesTheGaugeAndHandsSnapNearAPalm()
        {
            Sequence toggle = null;
            Scene<CprBreathObjective>();
            Host.Load(() =>
            {
                toggle = Add<Sequence>("Visualise", null);
                toggle.gameObject.Add<ToggleCprDepthVisualiser>("_state", true);
            });
            // After the toggle is played and given two frames, a reading of 30 must fill 0.375 of
            // Arc Fill.
            toggle.Play();
            Host.Frame();
            Host.Frame();
            Feed(30);
            Assert.Equal(0.5f * 0.75f, Host.Find("Arc Fill").GetComponent<Image>().fillAmount, 3);

            var hands = Host.Find("Interlocked Hands");
            var palm = PlayerReferencesManager.Instance.VrPlayerHandPalmRight;
            // A palm five units up is far from the hands, so they stay hidden. On the hands' own
            // position, the palm makes them show and hides the right hand mesh.
            palm.position = new Vector3(0, 5, 0);
            Manager.CprHandSnapper.StartCpr();
            Host.Frame();
            Assert.False(hands.activeSelf);
            palm.position = hands.transform.position;
            Host.Frame();
            Assert.True(hands.activeSelf);
            Assert.False(PlayerReferencesManager.Instance.VrPlayerHandMeshRight.enabled);
        }
    }
}
