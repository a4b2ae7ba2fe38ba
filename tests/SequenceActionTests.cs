/*
 * Plays sequences built from actions and checks the scene state each one leaves behind. Each test
 * calls New for a platform and builds its objects, either inside Host.Load or directly with a
 * manual sequence.Awake(). It then plays a sequence or stage and advances simulated time with
 * Host.Run or Host.Frame before asserting. The tests cover which event each action waits for, what
 * toggles apply on play and skip, how long timed presentation actions take, the first aid
 * managers, completion and skip order, stages, platforms, redo and auto-proceed. Captions and Seq
 * are the shared builders.
 */
using System.Collections.Generic;
using System.Linq;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using WelmeLin.Admin;
using WelmeLin.ApplicationUtils;
using WelmeLin.Characters;
using WelmeLin.Database;
using WelmeLin.Example;
using WelmeLin.FirstAid;
using WelmeLin.InteractiveObjects;
using WelmeLin.Localization;
using WelmeLin.Objectives;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;
using WelmeLin.Sequences;
using WelmeLin.Tweening;
using WelmeLin.UI;
using WelmeLin.Utils;
using WelmeLin.WelmeLin;
using WelmeLin.XR;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    public class SequenceActionTests
    {
        /// <summary>
        /// Puts a LocalizationManager set to English on a child of managers, and a CaptionsManager
        /// on managers itself with a panel, a caption text and an optional next button. Tests that
        /// don't use the button leave it null.
        /// </summary>
        private static CaptionsManager Captions(GameObject managers, Button next = null)
        {
            var panel = Obj("Captions Panel").AddComponent<CanvasGroup>();
            Add<LocalizationManager>("Localization", managers, "CurrentLanguage", Language.English);
            return managers.Add<CaptionsManager>("_defaultCaptionsPanel", panel, "_defaultCaptionsText", Add<Text>("Caption", panel.gameObject), "DefaultNextButton", next);
        }

        /// <summary>
        /// Creates a root object whose sequence _name matches its object name.
        /// </summary>
        private static Sequence Seq(string name = "Sequence") { return Add<Sequence>(name, null, "_name", name); }

        [Fact]
        public void FlowActionsWaitForTheirOwnEvents()
        {
            New(Platform.PC);
            Sequence flow = null, other = null;
            Button next = null, ui = null, press = null;
            GameObject panel = null;
            UiButtonPressObjective objective = null;
            Host.Load(() =>
            {
                next = Add<Button>("Next", null);
                next.gameObject.SetActive(false);
                Captions(Obj("Managers"), next);
                var objectives = Obj("Objectives");
                objectives.AddComponent<ObjectivesManager>();
                press = Add<Button>("Press", null);
                objective = Add<UiButtonPressObjective>("Press objective", objectives, "_button", press);
                other = Seq("Other");
                Add<Wait>("Hold", other.gameObject);
                panel = Obj("Panel");
                panel.SetActive(false);
                ui = Add<Button>("Ui", panel);
                flow = Seq("Flow");
                // Every action below uses the default trigger and starts when the sequence plays.
                // This one-second wait therefore holds the sequence open after the clicks below
                // have finished everything else.
                Add<WaitDuration>("Wait 1s", flow.gameObject, "_seconds", 1f);
                var own = Add<CanvasGroup>("Own captions", null);
                // The character has its own captions panel and text, so PlayCaption writes there,
                // not to the default captions panel.
                var character = Obj("Person").Add<Character>("UseCustomCaptions", true, "CaptionsPanel", own, "CaptionsText", Add<Text>("Own caption", own.gameObject));
                Add<PlayCaption>("Caption", flow.gameObject, "_character", character, "_duration", 0.5f,
                    "_localizedCaptions", new List<Caption> { new Caption { Language = Language.English, Text = "Over here" } });
                Add<WaitForNextButton>("Next", flow.gameObject);
                Add<WaitForUiButton>("Ui", flow.gameObject, "_button", ui, "_buttonPanel", panel);
                Add<StartObjectiveAndWait>("Objective", flow.gameObject, "_objective", objective);
                Add<StartSequence>("Start other", flow.gameObject, "_sequence", other);
            });
            flow.Play();
            Host.Run(0.2f);
            // At 0.2 s every action has already started: the next button and the UI panel are
            // shown, Other is running and the objective is active.
            Assert.True(next.gameObject.activeSelf && panel.activeSelf && other.IsActive && objective.IsActive);

            Host.Click(next.gameObject);
            Host.Click(ui.gameObject);
            Host.Click(press.gameObject);
            // Each click finishes its action, which then hides the button or panel it had shown.
            Assert.False(next.gameObject.activeSelf || panel.activeSelf);
            Assert.True(objective.IsComplete);
            // At 0.2 s only the one-second WaitDuration is still running.
            Assert.False(flow.IsComplete);
            Host.Run(1f);
            // 1.2 s have now passed, beyond both the 1 s wait and the 0.5 s caption. StartSequence
            // doesn't hold the flow until Other ends, and Other's Wait never finishes.
            Assert.True(flow.IsComplete);

            Sequence quit = null;
            Host.Load(() =>
            {
                Obj("Application").AddComponent<ApplicationManager>();
                quit = Seq("Quit");
                Add<QuitApplication>("Quit", quit.gameObject);
            });
            // The second load adds an ApplicationManager. QuitApplication's effect shows up as
            // Host.Quit after a single frame.
            quit.Play();
            Host.Frame();
            Assert.True(Host.Quit);
        }

        [Fact]
        public void TogglesApplyTheirStateWhenPlayedAndWhenSkipped()
        {
            New(Platform.VR);
            Sequence toggles = null;
            GameObject plain = null, guarded = null, highlight = null, arrow = null, item = null, parent = null;
            Collider collider = null;
            Camera camera = null;
            SkinnedMeshRenderer skin = null;
            SmoothFollow component = null;
            MovableJoint joint = null;
            Host.Load(() =>
            {
                Players();
                var managers = Obj("Managers");
                managers.AddComponent<PauseManager>();
                managers.AddComponent<PlayerReferencesManager>();
                arrow = Obj("Arrow");
                arrow.SetActive(false);
                managers.Add<VRFocusManager>("_focusArrow", arrow);
                plain = Obj("Plain");
                guarded = Obj("Guarded");
                // The guard keeps this object inactive even though ToggleGameObjects sets it to
                // true, as the assertion below expects.
                guarded.AddComponent<DontAllowSetActiveTrue>();
                plain.SetActive(false);
                guarded.SetActive(false);
                collider = Obj("Collider").AddComponent<SphereCollider>();
                camera = Obj("Camera").AddComponent<Camera>();
                skin = Obj("Skin").AddComponent<SkinnedMeshRenderer>();
                component = Obj("Follow").AddComponent<SmoothFollow>();
                // The joint and its sibling components sit under an inactive parent. Their enabled
                // flags still change with the toggles.
                var parked = Obj("Parked");
                parked.SetActive(false);
                joint = Add<MovableJoint>("Joint", parked);
                joint.gameObject.AddComponent<MovableBlendshape>();
                joint.gameObject.AddComponent<MovableJointSubstitute>();
                joint.gameObject.AddComponent<RollableBody>();
                joint.gameObject.AddComponent<InteractiveButtonProxy>();
                highlight = Obj("Highlight");
                highlight.SetActive(false);
                item = Obj("Item");
                item.transform.position = new Vector3(1, 0, 0);
                parent = Obj("Parent");
                parent.transform.position = new Vector3(0, 5, 0);

                toggles = Seq("Toggles");
                var go = toggles.gameObject;
                go.Add<ToggleGameObjects>("_state", true, "_gameObjects", new List<GameObject> { plain, guarded });
                go.Add<ToggleColliders>("_state", false, "_colliders", new List<Collider> { collider });
                go.Add<ToggleCameras>("_state", false, "_cameras", new List<Camera> { camera });
                go.Add<ToggleSkinnedMeshRenderers>("_state", false, "_skinnedMeshRenderers", new List<SkinnedMeshRenderer> { skin });
                go.Add<ToggleComponents>("_state", false, "_components", new List<MonoBehaviour> { component });
                go.Add<ToggleJoints>("_state", false, "_movableJoints", new List<MovableJoint> { joint });
                go.Add<ToggleBlendshape>("_state", false, "_movableBlendshapes", new List<MovableBlendshape> { joint.GetComponent<MovableBlendshape>() });
                go.Add<ToggleJointSubstitutes>("_state", false, "_movableJointSubstitutes", new List<MovableJointSubstitute> { joint.GetComponent<MovableJointSubstitute>() });
                go.Add<ToggleRollableBody>("_state", false, "_rollableBody", joint.GetComponent<RollableBody>());
                go.Add<ToggleInteractiveButtons>("_state", false, "_interactiveButtonProxies", new List<InteractiveButtonProxy> { joint.GetComponent<InteractiveButtonProxy>() });
                go.Add<ToggleCanPause>("_state", false);
                // Sets RenderSettings.ambientIntensity to this value, 0.25 here.
                go.Add<ToggleSceneLighting>("_intensity", 0.25f);
                go.Add<ToggleFocusObject>("_state", true, "_focusObject", item.Add<FocusObject>("_highlight", highlight));
                // The arrow appears above the item at (1, 0, 0), at (1, 0.2, 0) as checked below.
                go.Add<ToggleFocusArrowObject>("_state", true, "_target", item.transform);
                go.Add<TogglePlayerHands>("_rightHandState", false, "_leftHandState", true);
                go.Add<ToggleCameraControls>("_state", true);
                // SetParent keeps the item's world position, so it stays at (1, 0, 0) under a
                // parent at (0, 5, 0).
                go.Add<SetParent>("_newParent", parent.transform, "_transforms", new List<Transform> { item.transform });
            });
            Host.Frame();
            toggles.Play();
            Host.Frame();

            var hands = PlayerReferencesManager.Instance;
            // None of these actions waits for anything, so one frame completes the whole sequence.
            Assert.True(toggles.IsComplete);
            Assert.True(plain.activeSelf);
            Assert.False(guarded.activeSelf);
            // These components are expected to be disabled after play and enabled again after the
            // skip.
            var parkedParts = new MonoBehaviour[] { component, joint, joint.GetComponent<MovableBlendshape>(), joint.GetComponent<MovableJointSubstitute>(), joint.GetComponent<RollableBody>() };
            Assert.False(collider.enabled || camera.enabled || skin.enabled || parkedParts.Any(p => p.enabled));
            Assert.False(joint.GetComponent<InteractiveButtonProxy>().CanPress);
            Assert.False(PauseManager.Instance.CanChangePauseState);
            Assert.Equal(0.25f, RenderSettings.ambientIntensity);
            Assert.True(highlight.activeSelf && arrow.activeSelf);
            Assert.Equal(new Vector3(1, 0.2f, 0), arrow.transform.position);
            Assert.False(hands.VrPlayerHandMeshRight.enabled);
            Assert.True(hands.VrPlayerHandMeshLeft.enabled);
            Assert.Same(parent.transform, item.transform.parent);
            Assert.Equal(new Vector3(1, 0, 0), item.transform.position);

            // Takes each action that has a non-public _state field, inverts that field and skips
            // the action. The assertions below check that Skip applies the inverted state at once,
            // with no frames run.
            foreach (var action in toggles.GetComponentsInChildren<SequenceAction>().Where(a => a.GetType().GetField("_state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) != null))
                action.Set("_state", !(bool)action.Get("_state")).Skip();
            Assert.False(plain.activeSelf);
            Assert.True(collider.enabled && camera.enabled && skin.enabled && parkedParts.All(p => p.enabled));
            Assert.True(joint.GetComponent<InteractiveButtonProxy>().CanPress);
            Assert.True(PauseManager.Instance.CanChangePauseState);
            Assert.False(arrow.activeSelf);
            // The highlight stays active after its focus toggle is skipped as false, while the
            // arrow is hidden.
            Assert.True(highlight.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PresentationActionsPlayForTheirLengthAndCameraMovesSnapOnSkip()
        {
            New(Platform.Mobile);
            Sequence show = null, move = null;
            AudioSource speaker = null, other = null;
            Animation animation = null;
            Animator animator = null;
            PlayableDirector director = null;
            Character character = null;
            Canvas canvas = null;
            LookAtIK lookAt = null;
            Transform target = null, crate = null, view = null;
            // A 1 s voice clip, so the cinematic's audio and caption both end near the 1 s mark.
            var voice = new AudioClip { length = 1f };
            Host.Load(() =>
            {
                Players();
                var managers = Obj("Managers");
                managers.AddComponent<TweenManager>();
                Captions(managers);
                target = Obj("Target").transform;
                target.position = new Vector3(1, 2, 3);
                target.eulerAngles = new Vector3(0, 90, 0);
                view = Obj("View").transform;
                view.position = new Vector3(-2, 1, 0);
                crate = Obj("Crate").transform;
                speaker = Obj("Speaker").AddComponent<AudioSource>();
                other = Obj("Radio").AddComponent<AudioSource>();
                animation = Obj("Animation").AddComponent<Animation>();
                // Idle and Talk start as true. PlayAnimator with "Walk" is expected to clear every
                // other bool, as the assertion below checks.
                animator = Obj("Animator").Add<Animator>("Parameters", new List<AnimatorControllerParameter>
                    { new AnimatorControllerParameter { name = "Idle" }, new AnimatorControllerParameter { name = "Walk" }, new AnimatorControllerParameter { name = "Talk" } });
                animator.SetBool("Idle", true);
                animator.SetBool("Talk", true);
                director = Obj("Director").AddComponent<PlayableDirector>();
                var person = Obj("Person");
                character = person.Add<Character>("AudioSource", person.AddComponent<AudioSource>(), "Animator", person.Add<Animator>("Parameters",
                    new List<AnimatorControllerParameter> { new AnimatorControllerParameter { name = "Talk" }, new AnimatorControllerParameter { name = "Last" } }));
                // The character's Animator gets the same check: PlayCinematic sets "Talk" and
                // clears "Last".
                character.Animator.SetBool("Last", true);
                canvas = Obj("Canvas").AddComponent<Canvas>();
                lookAt = Obj("Head").AddComponent<LookAtIK>();

                show = Seq("Show");
                var go = show.gameObject;
                go.Add<PlayAudio>("_audio", speaker, "_clip", new AudioClip { length = 2f });
                go.Add<StopAudio>("_audio", other);
                var clip = new AnimationClip();
                // A 2 s clip that changes field of view from 60 to 30. Together with the 2 s audio
                // it makes the longest action in Show.
                clip.SetCurve("", typeof(Camera), "fieldOfView", AnimationCurve.Linear(0, 60, 2, 30));
                go.Add<PlayAnimation>("_animation", animation, "_clip", clip);
                go.Add<PlayAnimator>("_animationController", animator, "_animationParameterName", "Walk");
                go.Add<PlayAnimatorState>("_animationController", animator, "_animationStateName", "Wave");
                go.Add<PlayTimeline>("_director", director, "_timeline", new TimelineAsset { duration = 1.5 });
                // This caption has no character, so it goes to the default panel. Shortly after,
                // the cinematic's "Look here" replaces it.
                go.Add<PlayCaption>("_duration", 1f, "_localizedCaptions", new List<Caption> { new Caption { Language = Language.English, Text = "Hello" } });
                go.Add<PlayCinematic>("_duration", 1f, "_cameraDuration", 1f, "_target", target, "_character", character, "_animationParameterName", "Talk",
                    "_localizedCaptions", new List<Caption> { new Caption { Language = Language.English, Text = "Look here", Voiceover = voice } });
                go.Add<MoveToTransform>("_transform", crate, "_target", target, "_duration", 1f);
                go.Add<SetPlayerView>("_viewType", PlayerViewType.Gameplay);
                go.Add<SetCanvasRenderCamera>("_renderCamera", SetCanvasRenderCamera.RenderCamera.Mobile, "_canvas", canvas);
                go.Add<SetLookAtIkTarget>("_lookAtIk", lookAt);

                move = Seq("Move");
                // A 2 s camera move and a StopAudio delayed by 1 s. The skip comes at 0.3 s,
                // before either would finish.
                move.gameObject.Add<MoveCamera>("_target", view, "_cameraDuration", 2f);
                move.gameObject.Add<StopAudio>("_audio", other, "Delay", 1f);
            });
            other.Play();
            Host.Frame();
            show.Play();
            Host.Run(0.5f);
            // The platform is Mobile, so SetPlayerView, SetCanvasRenderCamera and the cinematic
            // act on the mobile player's camera.
            var camera = PlayerViewsManager.Instance.MobilePlayer.Camera;
            Assert.True(speaker.isPlaying && animation.isPlaying && director.IsPlaying && character.AudioSource.isPlaying);
            Assert.False(other.isPlaying);
            Assert.Same(voice, character.AudioSource.clip);
            Assert.False(animator.GetBool("Idle") || animator.GetBool("Talk") || character.Animator.GetBool("Last"));
            Assert.True(animator.GetBool("Walk"));
            Assert.Equal("Wave", animator.CurrentState);
            Assert.True(character.Animator.GetBool("Talk"));
            Assert.Equal("Look here", CaptionsManager.Instance.CurrentCaptionsText.text);
            Assert.Same(camera, canvas.worldCamera);
            // SetLookAtIkTarget has no target set, and the solver is expected to aim at the player
            // camera.
            Assert.Same(camera.transform, lookAt.solver.target);
            // At 0.5 s the 1 s MoveToTransform is still on its way.
            Assert.True(Vector3.Distance(crate.position, target.position) > 0.1f);

            Host.Run(0.8f);
            // At 1.3 s the crate's 1 s move and the cinematic's 1 s camera move have both arrived,
            // and the 1 s caption and the Talk flag have been cleared.
            Assert.Equal(target.position, crate.position);
            Assert.Equal(target.position, camera.transform.position);
            Assert.Equal("", CaptionsManager.Instance.CurrentCaptionsText.text);
            Assert.False(character.Animator.GetBool("Talk"));
            // The 2 s audio and 2 s animation are still running, so Show completes only by 2.3 s.
            Assert.False(show.IsComplete);
            Host.Run(1f);
            Assert.True(show.IsComplete);

            other.Play();
            move.Play();
            Host.Run(0.3f);
            // Skipping at 0.3 s snaps the camera to the view. It also runs the StopAudio whose 1 s
            // delay hasn't passed, because only 0.8 s have passed at the asserts.
            move.Skip();
            Host.Run(0.5f);
            Assert.True(move.IsComplete);
            Assert.Equal(view.position, camera.transform.position);
            Assert.False(other.isPlaying);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void FirstAidActionsReachTheManagers()
        {
            New(Platform.Mobile);
            SequenceManager.AutoStart = false;
            MobileScene.Build();
            var patient = Obj("New Patient").AddComponent<SkinnedMeshRenderer>();
            Sequence firstAid = null;
            Host.Load(() =>
            {
                Obj("Topics").AddComponent<UserTopicDataManager>();
                firstAid = Seq("First aid");
                var go = firstAid.gameObject;
                // The new renderer becomes the chest mesh of both the depth and the breath
                // analysers, and breathing isn't inverted.
                go.Add<ChangeCprPatient>("_newPatientRenderer", patient, "_invertBreathing", false);
                go.Add<ToggleCprSpeedGuide>("_state", true);
                go.Add<ProgressFirstAidStage>();
                // Two stage steps move the first aid flow on to the stage shown as "CPR" below.
                go.Add<ProgressFirstAidStage>();
                go.Add<SetTopicCompletion>("_topicId", "fa_cpr", "_status", true);
            });
            firstAid.Play();
            Host.Run(0.5f);
            var cpr = CprTouchscreenManager.Instance;
            Assert.True(firstAid.IsComplete);
            Assert.Same(patient, cpr.CprDepthAnalyser.ChestCompressionMeshRenderer);
            Assert.Same(patient, cpr.CprBreathAnalyser.ChestBreathMeshRenderer);
            Assert.False(cpr.CprBreathAnalyser.BreathingInvertDirection);
            // Turning the speed guide on starts the speed analyser's private audio source.
            Assert.True(((AudioSource)cpr.CprSpeedAnalyser.Get("_audioSource")).isPlaying);
            Assert.True(Host.Find("Stage Complete").activeSelf);
            Assert.Equal("CPR", Host.Find("Stage Name").GetComponent<Text>().text);
            Assert.True(UserTopicDataManager.Instance.GetTopicCompletionStatus("fa_cpr"));
            var bar = Host.Find("DRSABCD Bar").GetComponent<RectTransform>();
            // The bar's width starts at zero at 0.5 s and reaches 1 within three decimal places
            // after 3.5 s more.
            Assert.Equal(0f, bar.anchorMax.x);
            Host.Run(3.5f);
            Assert.Equal(1f, bar.anchorMax.x, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SequenceCompletesOnceOnItsOnEndActions()
        {
            New(Platform.PC);
            var sequence = Seq();
            var hold = Add<Wait>("Hold", sequence.gameObject);
            // An OnStart action doesn't hold up completion. This 2 s wait can still be running
            // after the sequence completes.
            var late = Add<WaitDuration>("Late", sequence.gameObject, "_seconds", 2f, "Trigger", SequenceAction.TriggerType.OnStart);
            var completions = 0;
            sequence.OnComplete += s => completions++;
            // The sequence is built outside Host.Load, so Awake is called by hand before Play.
            sequence.Awake();
            sequence.Play();
            Host.Run(0.5f);
            hold.Finish();
            // A second Finish on an already finished action must not complete the sequence again,
            // so OnComplete fires once.
            hold.Finish();
            Assert.True(sequence.IsComplete);
            Assert.False(late.IsFinished);
            // The late wait started at 0 s, and after 2.5 s in total it has finished on its own.
            Host.Run(2f);
            Assert.True(late.IsFinished);
            Assert.Equal(1, completions);
        }

        [Fact]
        public void SkipGoesThroughOnStartActionsByDelayThenOnEndActions()
        {
            New(Platform.PC);
            var x = Obj("X");
            var y = Obj("Y");
            var sequence = Seq();
            // Skip runs the OnStart actions in order of delay, Early start (2 s) and then Late
            // start (3 s), and only then the default-trigger End. So y ends up active, then
            // inactive, while x ends up inactive, then active.
            Add<ToggleGameObjects>("End", sequence.gameObject, "_state", true, "_gameObjects", new List<GameObject> { x }, "Delay", 9f);
            Add<ToggleGameObjects>("Late start", sequence.gameObject, "_state", false, "_gameObjects", new List<GameObject> { x, y }, "Delay", 3f, "Trigger", SequenceAction.TriggerType.OnStart);
            Add<ToggleGameObjects>("Early start", sequence.gameObject, "_state", true, "_gameObjects", new List<GameObject> { y }, "Delay", 2f, "Trigger", SequenceAction.TriggerType.OnStart);
            sequence.Awake();
            sequence.Play();
            sequence.Skip();
            Assert.True(sequence.IsComplete);
            Assert.True(x.activeSelf);
            Assert.False(y.activeSelf);
            // Running past every delay changes nothing, so no skipped action fires again later.
            Host.Run(10f);
            Assert.True(x.activeSelf);
            Assert.False(y.activeSelf);
        }

        [Fact]
        public void StageStopsAtASequenceThatIsNotAutoProgressed()
        {
            New(Platform.PC);
            Stage stage = null;
            Sequence first = null, manual = null;
            Host.Load(() =>
            {
                stage = Add<Stage>("Stage", null, "Platform", Platform.All);
                first = Add<Sequence>("First", stage.gameObject);
                Add<Wait>("Hold", first.gameObject);
                // When the next sequence isn't auto-progressed, the stage counts as complete after
                // First and never starts Manual.
                manual = Add<Sequence>("Manual", stage.gameObject, "AutoProgressToThis", false);
                Add<Wait>("Hold", manual.gameObject);
            });
            stage.Play();
            first.Skip();
            Assert.True(stage.IsComplete);
            Assert.False(manual.IsActive);
        }

        [Fact]
        public void ActionsAndStagesOfAnotherPlatformTakeNoPart()
        {
            New(Platform.PC);
            Stage vrStage = null, allStage = null;
            Sequence sequence = null;
            Host.Load(() =>
            {
                var root = Obj("Stages");
                vrStage = Add<Stage>("VR", root, "Platform", Platform.VR);
                Add<Wait>("Hold", Add<Sequence>("VR only", vrStage.gameObject).gameObject);
                allStage = Add<Stage>("All", root, "Platform", Platform.All);
                sequence = Add<Sequence>("Mixed", allStage.gameObject);
                // On PC the VR wait, which never finishes, takes no part, and only the 0.5 s PC
                // wait is run.
                Add<Wait>("VR wait", sequence.gameObject, "Platform", Platform.VR);
                Add<WaitDuration>("PC wait", sequence.gameObject, "_seconds", 0.5f, "Platform", Platform.PC);
                // New left SequenceManager.AutoStart on, so the manager starts its stages as time
                // runs, with no Play call.
                root.Add<SequenceManager>("Stages", new List<Stage> { vrStage, allStage });
            });
            Host.Run(1f);
            Assert.False(vrStage.IsActive);
            Assert.True(allStage.IsComplete);
        }

        [Fact]
        public void RedoableSequencePlaysAgain()
        {
            New(Platform.PC);
            var sequence = Add<Sequence>("Again", null, "IsRedoable", true);
            Add<WaitDuration>("Wait", sequence.gameObject, "_seconds", 0.5f);
            // The second wait starts after a 0.5 s delay and lasts 0.5 s, so one run takes 1 s.
            Add<WaitDuration>("Longer", sequence.gameObject, "_seconds", 0.5f, "Delay", 0.5f);
            var completions = 0;
            sequence.OnComplete += s => completions++;
            sequence.Awake();
            sequence.Play();
            Host.Run(1.5f);
            sequence.Play();
            Host.Run(0.7f);
            // At 0.7 s into the second play the 1 s run is still going. After 1.7 s it has
            // completed for a second time.
            Assert.True(sequence.IsActive);
            Host.Run(1f);
            Assert.False(sequence.IsActive);
            Assert.Equal(2, completions);
        }

        [Fact]
        public void AutoProceedFinishesWaitForNextButtonWithoutShowingIt()
        {
            New(Platform.PC);
            var next = Add<Button>("Next", null);
            next.gameObject.SetActive(false);
            Captions(Obj("Managers"), next);
            var sequence = Seq();
            Add<WaitForNextButton>("Next", sequence.gameObject);
            sequence.Awake();
            // AutoProceed is static, and the finally block turns it off again so later tests in
            // the serial run aren't affected.
            AdminManager.AutoProceed = true;
            try
            {
                sequence.Play();
                Host.Frame();
            }
            finally
            {
                AdminManager.AutoProceed = false;
            }
            Assert.True(sequence.IsComplete);
            // The wait finishes without the next button ever being shown.
            Assert.False(next.gameObject.activeSelf);
        }
    }
}
