/*
 * Builds a scene entirely in code from small helpers: Obj creates and parents objects, Add
 * attaches a component and assigns named fields from name/value pairs, and Label, View and Says
 * wrap common shapes. Build registers a player asset and a tooltip asset. Then, inside one
 * Host.Load callback, it creates the managers, the canvas, the objectives, the CPR parts through
 * BuildCpr and two stages of sequences, wiring each object by passing references built earlier.
 * The CPR stage is captured from that callback and returned, and Program runs frames until it
 * reports IsComplete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.FirstAid;
using WelmeLin.Localization;
using WelmeLin.Objectives;
using WelmeLin.PlayerCamera;
using WelmeLin.Platforms;
using WelmeLin.Sequences;
using WelmeLin.Tweening;
using WelmeLin.UI;
using WelmeLin.ApplicationUtils;
using WelmeLin.Utils;
using WelmeLin.WelmeLin;

namespace WelmeLin.Example
{
    /// <summary>
    /// One scene of the touchscreen build, made in code as Unity would load it: the managers, the player, the
    /// CPR touchscreen parts and a SequenceManager with the stages "Danger" and "CPR".
    /// </summary>
    public static class MobileScene
    {
        /// <summary>
        /// Creates a named object, optionally under a parent. Passing false to SetParent keeps the
        /// local transform at its defaults instead of preserving world position. The active flag is
        /// applied last, so objects such as the Safe panel or the Next button start hidden.
        /// </summary>
        private static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Reads fields as alternating name and value entries and assigns each pair through Set, so
        /// the list must have an even length; an odd count makes fields[i + 1] run past the end.
        /// For example, Add&lt;Sequence&gt;(check, "_name", "Check for danger") adds one Sequence
        /// and sets one field.
        /// </summary>
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            for (var i = 0; i < fields.Length; i += 2)
                component.Set((string)fields[i], fields[i + 1]);
            return component;
        }

        /// <summary>
        /// A camera view marker: the object is placed at the given position and turned toward the
        /// point (0, 0.3, 0), which both CPR views share.
        /// </summary>
        private static GameObject View(string name, Vector3 position)
        {
            var view = Obj(name);
            view.transform.position = position;
            view.transform.LookAt(new Vector3(0f, 0.3f, 0f));
            return view;
        }

        /// <summary>
        /// A Text on a new child object; Program prints each value such a Text shows, prefixed by
        /// this object's name.
        /// </summary>
        private static Text Label(string name, GameObject parent, bool active = true) { return Add<Text>(Obj(name, parent, active)); }

        /// <summary>
        /// One English caption, matching the CurrentLanguage given to the LocalizationManager in
        /// Build.
        /// </summary>
        private static List<Caption> Says(string text) { return new List<Caption> { new Caption { Language = Language.English, Text = text } }; }

        /// <summary>Builds the scene and returns its last stage.</summary>
        public static Stage Build()
        {
            // The player is registered under this resource path along with the function that
            // builds it: a Mobile Player root with a Camera child carrying an Animator, and a
            // PlayerView pointing at that camera.
            Resources.Register("Player/Prefabs/Mobile Player", Host.Asset(() =>
            {
                var player = Obj("Mobile Player");
                var camera = Obj("Camera", player);
                camera.AddComponent<Animator>();
                Add<PlayerView>(player, "_name", "Mobile", "_camera", camera.AddComponent<Camera>());
                return player;
            }));

            // The tooltip is wrapped as an asset rather than placed in the scene, and is handed to
            // the ObjectivesManager below as its tooltip prefab. Its icon, text and fill are
            // children; its canvas group, follower and audio source sit on the root.
            var tooltip = Host.Asset(() =>
            {
                var go = Obj("Objective Tooltip");
                return Add<ObjectivesTooltipTouchscreen>(go, "_iconImage", Add<Image>(Obj("Icon", go)), "_objectiveText", Label("Objective", go),
                    "_radialFillImage", Add<Image>(Obj("Fill", go)), "_canvasGroup", go.AddComponent<CanvasGroup>(),
                    "_smoothFollow", go.AddComponent<SmoothFollowTouchscreen>(), "_audioSource", go.AddComponent<AudioSource>());
            });

            // Assigned inside the Load callback and returned after Load, so the caller gets the
            // CPR stage built there.
            Stage cpr = null;
            Host.Load(() =>
            {
                // One Managers object carries the platform, tween, pause, localization, captions
                // and DRSABCD managers, plus the audio source the DRSABCD manager uses.
                var managers = Obj("Managers");
                managers.AddComponent<PlatformManager>();
                managers.AddComponent<TweenManager>();
                managers.AddComponent<PauseManager>();
                Add<LocalizationManager>(managers, "CurrentLanguage", Language.English);
                Obj("_Persistent Player").AddComponent<PlayerViewsManager>();

                var ui = Obj("Canvas");
                var captionsPanel = Obj("Captions Panel", ui).AddComponent<CanvasGroup>();
                // The avatar panel and the Next button start inactive, while the captions panel
                // and its Caption text start active.
                var avatarPanel = Obj("Avatar Panel", ui, false).AddComponent<RectTransform>();
                Add<CaptionsManager>(managers, "_defaultCaptionsPanel", captionsPanel, "_defaultCaptionsText", Label("Caption", captionsPanel.gameObject),
                    "_defaultAvatarPanel", avatarPanel, "_defaultAvatarImage", Add<Image>(avatarPanel.gameObject),
                    "DefaultNextButton", Add<Button>(Obj("Next", ui, false)));

                var completion = Obj("Stage Complete", ui, false);
                // The two first-aid stage names match the names of the Stage objects built below,
                // and each of those stages ends with a ProgressFirstAidStage step. The completion
                // panel starts inactive and holds the stage name and description labels.
                Add<DrsabcdManager>(managers, "_stages", new List<DrsabcdManager.FirstAidStage>
                    {
                        new DrsabcdManager.FirstAidStage { Name = "Danger", CompletedDescription = "The area is safe." },
                        new DrsabcdManager.FirstAidStage { Name = "CPR", CompletedDescription = "Compressions and breaths given." },
                    },
                    "_drsabcdCompletionPanel", completion, "_drsabcdStageText", Label("Stage Name", completion),
                    "_drsabcdDescriptionText", Label("Stage Description", completion), "_audioSource", managers.AddComponent<AudioSource>(),
                    "_rect", Obj("DRSABCD Bar", ui).AddComponent<RectTransform>());

                var objectives = Obj("Objectives");
                Add<ObjectivesManager>(objectives, "_objectivesTooltipTouchscreenPrefab", tooltip);
                // The required counts match the CPR captions below: 10 compressions and 2 breaths.
                var compressions = Add<CprCompressionSpeedObjective>(Obj("Compressions", objectives), "Name", "Give 10 compressions", "_compressionsRequired", 10);
                var breaths = Add<CprBreathObjective>(Obj("Breaths", objectives), "Name", "Give 2 breaths", "_breathsRequired", 2);

                // The CPR touchscreen parts are built before the stages and hang off the same
                // Canvas.
                BuildCpr(ui);

                // The Safe button sits in a panel that starts inactive; WaitForUiButton is given
                // both the button and the panel.
                var safePanel = Obj("Safe Panel", ui, false);
                var safe = Add<Button>(Obj("Safe", safePanel));
                var flow = Obj("Stages");
                var danger = Add<Stage>(Obj("Danger", flow), "_name", "Danger", "Platform", Platform.All);
                var check = Obj("Check for danger", danger.gameObject);
                Add<Sequence>(check, "_name", "Check for danger");
                // Trigger is set to OnStart here, whereas SequenceAction defaults to OnEnd, which
                // the waiting steps keep. This caption alone also gets a 3-second duration.
                Add<PlayCaption>(check, "Trigger", SequenceAction.TriggerType.OnStart, "_duration", 3f,
                    "_localizedCaptions", Says("Check for danger. Is it safe to approach? Press Safe when it is."));
                Add<WaitForUiButton>(check, "_button", safe, "_buttonPanel", safePanel);
                // A second sequence in the Danger stage holds only the step that advances the
                // first-aid stage.
                Add<ProgressFirstAidStage>(Add<Sequence>(Obj("Danger done", danger.gameObject), "_name", "Danger done").gameObject);

                // This assigns the outer cpr variable, so this stage is what Build returns.
                cpr = Add<Stage>(Obj("CPR", flow), "_name", "CPR", "Platform", Platform.All);
                var push = Obj("Compressions", cpr.gameObject);
                Add<Sequence>(push, "_name", "Compressions");
                Add<PlayCaption>(push, "Trigger", SequenceAction.TriggerType.OnStart, "_localizedCaptions", Says("Tap Compress 10 times, twice a second."));
                // The sequence waits on the compressions objective created above; the Breaths
                // sequence does the same with the breaths objective.
                Add<StartObjectiveAndWait>(push, "_objective", compressions);
                var breathe = Obj("Breaths", cpr.gameObject);
                Add<Sequence>(breathe, "_name", "Breaths");
                Add<PlayCaption>(breathe, "Trigger", SequenceAction.TriggerType.OnStart, "_localizedCaptions", Says("Hold Breathe until the breath is full, twice."));
                Add<StartObjectiveAndWait>(breathe, "_objective", breaths);
                Add<ProgressFirstAidStage>(Add<Sequence>(Obj("CPR done", cpr.gameObject), "_name", "CPR done").gameObject);
                // The stage order in this list is Danger, then CPR.
                Add<SequenceManager>(flow, "Stages", new List<Stage> { danger, cpr });
            });
            return cpr;
        }

        /// <summary>
        /// Builds the CPR touchscreen rig: a patient renderer shared by the depth and breath
        /// analysers, hidden hands, a CPR canvas with buttons, counters and breath progress, a
        /// score panel, and one manager object that receives all these parts as fields.
        /// </summary>
        private static void BuildCpr(GameObject ui)
        {
            // One SkinnedMeshRenderer serves as both the chest compression mesh and the chest
            // breath mesh.
            var patient = Add<SkinnedMeshRenderer>(Obj("Patient"));
            var hands = Obj("Interlocked Hands", null, false);
            var handsAnimator = hands.AddComponent<Animator>();
            var canvas = Obj("CPR Canvas", ui, false);
            // The timer counter, like the canvas and the score panel, starts inactive; it holds
            // both the timer text and the compression count text.
            var timerCounter = Obj("Timer Counter", canvas, false);
            var score = Obj("CPR Score", ui, false);
            // The score panel takes fixed success and fail strings, plus labels and values for
            // overall, depth and speed.
            var scoreUi = Add<CprScoreUI>(score, "_successText", Label("Result", score), "_defaultSuccessString", "Well done!",
                "_defaultFailString", "Try again.", "_overallLabelText", Label("Overall Label", score), "_depthLabelText", Label("Depth Label", score),
                "_speedLabelText", Label("Speed Label", score), "_overallScoreText", Label("Overall Score", score),
                "_depthScoreText", Label("Depth Score", score), "_speedScoreText", Label("Speed Score", score));

            var parts = Obj("CPR Parts");
            var depth = Obj("Depth Analyser", parts);
            // The clip animates CompressionPercentage on the depth analyser's own object (empty
            // path) from 0 up to 1 at 0.1 s and back to 0 at 0.2 s, giving one full press per 0.2
            // s of playback.
            var compress = new AnimationClip();
            compress.SetCurve("", typeof(CprTouchscreenCompressionDepthAnalyser), "CompressionPercentage",
                new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.2f, 0f)));
            depth.AddComponent<Animation>().clip = compress;
            var speed = Obj("Speed Analyser", parts);
            var breath = Obj("Breath Analyser", parts);
            // The breath analyser object has its own hand snapper, with separate, inactive
            // head-tilt hands.
            Add<CprHandSnapper>(breath, "_interlockedHands", Obj("Head Tilt Hands", null, false));
            var progress = Obj("Breath Progress", canvas, false);

            var manager = Obj("CPR Touchscreen Manager");
            // The manager object holds the compression input stream, the counter, the snapper for
            // the interlocked hands and the CprTouchscreenManager itself.
            manager.AddComponent<CprTouchscreenCompressionInputStream>();
            Add<CprTouchscreenCompressionCounter>(manager, "_compressionCounterText", Label("Compression Count", timerCounter));
            Add<CprHandSnapper>(manager, "_interlockedHands", hands);
            // The analysers, duration controller, views and buttons are built inline as arguments,
            // so the manager is handed each part as it is created. Both buttons start inactive:
            // the compress one is a Button and the breathe one a TouchscreenButton, and both are
            // passed by their objects.
            Add<CprTouchscreenManager>(manager, "_cprTouchscreenCanvas", canvas,
                "_cprDurationController", Add<CprDurationController>(Obj("Duration", parts), "_timerText", Label("Timer", timerCounter)),
                "_cprDepthAnalyser", Add<CprTouchscreenCompressionDepthAnalyser>(depth, "_interlockedHandsAnimator", handsAnimator, "_chestCompressionMeshRenderer", patient),
                "_cprSpeedAnalyser", Add<CprTouchscreenCompressionSpeedAnalyser>(speed, "_audioSource", speed.AddComponent<AudioSource>()),
                "_cprBreathAnalyser", Add<CprTouchscreenBreathAnalyser>(breath, "_breathProgressBar", progress,
                    "_breathProgressBarFill", Add<Image>(Obj("Breath Fill", progress)), "_breathCountText", Label("Breath Count", canvas),
                    "_startBreathsText", Label("Start Breaths", canvas), "_audio", breath.AddComponent<AudioSource>(), "_chestBreathMeshRenderer", patient),
                "_cprScoreUI", scoreUi, "_cprTimerCounterUI", timerCounter,
                "_cameraViewCompressions", View("Compressions View", new Vector3(0f, 1.2f, -0.4f)),
                "_cameraViewBreathing", View("Breathing View", new Vector3(0.3f, 1.0f, 0.6f)),
                "_cprCompressionButton", Add<Button>(Obj("Compress", canvas, false)).gameObject,
                "_cprBreathingButton", Add<TouchscreenButton>(Obj("Breathe", canvas, false)).gameObject);
        }
    }
}
