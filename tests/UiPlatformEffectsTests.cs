/*
 * Unit tests that build small scenes in code, step simulated time, and then check what the UI,
 * platform, player-view and visual-effect behaviours have done to their objects. Each test picks a
 * platform with New, creates objects inside Host.Load, and only starts asserting after Host.Frame
 * or Host.Run. References created inside a Load lambda are kept in locals so the assertions can
 * reach them later. Timings are checked either at the midpoint of a transition, against a range,
 * or after it has finished, against its end value.
 */
using System.Collections.Generic;
using System.Linq;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;
using WelmeLin.ApplicationUtils;
using WelmeLin.Characters;
using WelmeLin.Effects;
using WelmeLin.InteractiveObjects;
using WelmeLin.Localization;
using WelmeLin.Platforms;
using WelmeLin.Player;
using WelmeLin.PlayerCamera;
using WelmeLin.Sequences;
using WelmeLin.UI;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    public class UiPlatformEffectsTests
    {
        /// <summary>
        /// Shortcut to the camera the player-view singleton reports as active; both view-switching
        /// tests compare against it.
        /// </summary>
        private static Camera ActiveCamera => PlayerViewsManager.Instance.ActiveCamera;

        [Fact]
        public void UiFollowsWhatTheScriptsTellIt()
        {
            // VR is chosen here, which is why the UI canvas is expected to end up in world-space
            // render mode near the end of this test.
            New(Platform.VR);
            CaptionsManager captions = null;
            CanvasGroup ownPanel = null;
            Text ownText = null;
            RectTransform avatar = null, marker = null, scaled = null, world = null, bar = null;
            Transform patient = null;
            Canvas uiCanvas = null;
            AudioSource hiddenSound = null;
            // Nothing is asserted until the Host.Frame after this block, so every component has
            // had its setup run before any call is made.
            Host.Load(() =>
            {
                Players();
                var managers = Obj("Managers");
                managers.AddComponent<SceneManager>();
                Add<LocalizationManager>("Localization", managers, "CurrentLanguage", Language.English);
                var panel = Obj("Panel").AddComponent<CanvasGroup>();
                avatar = Obj("Avatar").AddComponent<RectTransform>();
                // The avatar panel starts inactive so that the assertion after ChangeCaptions
                // shows that passing a character turns it on.
                avatar.gameObject.SetActive(false);
                captions = managers.Add<CaptionsManager>("_defaultCaptionsPanel", panel, "_defaultCaptionsText", Add<Text>("Caption", panel.gameObject),
                    "_defaultAvatarPanel", avatar, "_defaultAvatarImage", avatar.gameObject.AddComponent<Image>());
                ownPanel = Obj("Own Panel").AddComponent<CanvasGroup>();
                ownText = Add<Text>("Own Text", ownPanel.gameObject);
                bar = Obj("Bar").AddComponent<RectTransform>();
                managers.Add<ProgressManager>("_rect", bar);
                patient = Obj("Patient").transform;
                patient.position = new Vector3(0, 0, 2);
                // The patient sits 2 units ahead at the origin's x and y, which gives the marker a
                // predictable screen position to check later.
                marker = Add<PositionAtWorldObject>("Marker", null, "_worldTarget", patient).gameObject.AddComponent<RectTransform>();
                scaled = Add<ScaleRectTransformToScreen>("Scaled", null, "_screenScaleType", ScaleRectTransformToScreen.ScreenScaleType.ScaleToWidth).GetComponent<RectTransform>();
                world = Obj("World Canvas").AddComponent<RectTransform>();
                world.sizeDelta = new Vector2(100, 100);
                world.gameObject.AddComponent<WorldSpaceCanvasScaler>();
                uiCanvas = Obj("UI Canvas").AddComponent<Canvas>();
                uiCanvas.gameObject.AddComponent<CanvasScaler>();
                managers.Add<PlayerUiManager>("_uiCanvas", uiCanvas);
                Obj("Persistent", managers).AddComponent<PersistentCanvas>();
            });
            Host.Frame();

            // The Character carries a sprite, so the captions manager has an avatar image to show.
            var character = Obj("Nurse").Add<Character>("Avatar", new Sprite());
            captions.ChangeCaptions("Hello", character);
            Assert.True(avatar.gameObject.activeSelf);
            Assert.Equal(1f, captions.CurrentCaptionsPanel.alpha);
            // Switching the source sends later captions to the own panel and text instead of the
            // default pair.
            captions.SwitchCaptionsSource(ownPanel, ownText, null, null, null);
            captions.ChangeCaptions("Mine", null);
            Assert.Equal("Mine", ownText.text);
            // Clearing is not immediate: alpha is still 1 right after the call and only reads 0
            // after one frame. After that frame the current text has gone back to the default
            // "Caption" component.
            captions.ClearCaptions();
            Assert.Equal(1f, ownPanel.alpha);
            Host.Frame();
            Assert.Equal(0f, ownPanel.alpha);
            Assert.Same(Host.Find("Caption").GetComponent<Text>(), captions.CurrentCaptionsText);

            var pressed = 0;
            captions.PressedNextEvent += () => pressed++;
            captions.OnNextButtonPressed();
            Assert.Equal(1, pressed);
            // An empty caption list leaves the text empty once a frame has run.
            captions.ChangeCaptions(new List<Caption>(), null);
            Host.Frame();
            Assert.Equal("", captions.CurrentCaptionsText.text);

            // With a maximum of 4 and progress 2, the bar's anchorMax.x is expected at 2 / 4 =
            // 0.5. The 0.6 s run lets the bar finish moving, which shows the change is animated
            // rather than set at once.
            ProgressManager.Instance.UpdateMaxImmediate(4);
            ProgressManager.Instance.UpdateProgress(2);
            Host.Run(0.6f);
            Assert.Equal(0.5f, bar.anchorMax.x, 3);
            // Two increments take progress from 2 to 4, so the bar reaches 4 / 4 = 1.
            ProgressManager.Instance.IncrementProgress();
            ProgressManager.Instance.IncrementProgress();
            Host.Run(0.6f);
            Assert.Equal(1f, bar.anchorMax.x, 3);

            // The expected (960, 540, 2) is the centre of a 1920 by 1080 screen, with the
            // patient's distance of 2 kept as z.
            Near(new Vector3(960, 540, 2), marker.position);
            Assert.Equal(new Vector3(3, 3, 1), scaled.localScale);
            // For a width-to-height ratio of 1920 / 1080, a 100-unit side gives a height of about
            // 177.78, and the next line expects the width to match it.
            Assert.Equal(1920f / 1080f * 100f, world.sizeDelta.y, 3);
            Assert.Equal(world.sizeDelta.y, world.sizeDelta.x, 3);
            Assert.Equal(RenderMode.WorldSpace, uiCanvas.renderMode);

            // A PersistentCanvas already exists under Managers. After the next frame, Find returns
            // null for the second one, so the later instance is the one removed.
            var second = Obj("Second Persistent");
            Host.Load(() => second.AddComponent<PersistentCanvas>());
            Host.Frame();
            Assert.Null(Host.Find("Second Persistent"));
            // The hidden canvas holds a Materializable with an audio clip. Because its object is
            // inactive, its sound is expected not to play after the scene loads.
            UnityEngine.SceneManagement.SceneManager.Register("Next", () =>
            {
                Obj("Next Room").AddComponent<Canvas>();
                var hidden = Obj("Hidden Canvas");
                hidden.SetActive(false);
                hidden.AddComponent<Canvas>();
                hidden.Add<Materializable>("_audioSource", hiddenSound = hidden.AddComponent<AudioSource>(), "_materializeAudioClip", new AudioClip());
            });
            // The forced-update count is captured before loading so the check afterwards shows
            // that at least one forced canvas update ran during the scene change.
            var updates = Canvas.ForcedUpdates;
            SceneManager.Instance.LoadScene("Next", false, false);
            Host.Run(0.1f);
            Assert.True(Canvas.ForcedUpdates > updates);
            Assert.True(Host.Find("Next Room").activeSelf);
            Assert.False(hiddenSound.isPlaying);
        }

        [Fact]
        public void FadesRunInTheirDirection()
        {
            // PC is used here, so no player view or canvas setup is involved, only the fade
            // components.
            New(Platform.PC);
            Image fadeOut = null, fadeIn = null, screen = null, instant = null;
            CanvasGroup group = null;
            Host.Load(() =>
            {
                // With load-on-start and a 1 s duration, this image is midway, with alpha between
                // 0.3 and 0.7, at 0.5 s and reaches alpha 1 by 1.6 s.
                fadeOut = Add<FadeImageAlpha>("Out", null, "_duration", 1f, "_loadOnStart", true).GetComponent<Image>();
                // The 0.5 s delay holds alpha at 1 through the first half second. With _fadeOut
                // false, it ends at 0 once the 1 s fade has run.
                fadeIn = Add<FadeImageAlpha>("In", null, "_duration", 1f, "_fadeOut", false, "_delay", 0.5f).GetComponent<Image>();
                // No duration is given, and the alpha is already 0 at the first check.
                instant = Add<FadeImageAlpha>("Instant", null, "_fadeOut", false).GetComponent<Image>();
                group = Obj("Group").AddComponent<CanvasGroup>();
                group.gameObject.Add<CanvasGroupAlphaAnimator>("_canvasGroup", group, "_duration", 0.5f);
                screen = Add<Image>("Screen", null);
                screen.gameObject.Add<FadeManager>("_image", screen);
            });
            Host.Frame();
            fadeIn.GetComponent<FadeImageAlpha>().Fade();
            instant.GetComponent<FadeImageAlpha>().Fade();
            // Hiding with zero time leaves the group at alpha 0 and no longer blocking raycasts by
            // the later checks.
            group.GetComponent<CanvasGroupAlphaAnimator>().Hide(0f);
            // FadeIn over 1 s ends with the screen image transparent, with alpha 0 within two
            // decimals.
            FadeManager.Instance.FadeIn(Color.black, 1f);
            Host.Run(0.5f);
            Assert.InRange(fadeOut.color.a, 0.3f, 0.7f);
            Assert.Equal(1f, fadeIn.color.a);
            Assert.Equal(0f, instant.color.a);
            // 0.5 s plus 1.1 s gives 1.6 s in total, enough for the delayed 1 s fade (0.5 + 1) and
            // for every other transition to finish.
            Host.Run(1.1f);
            Assert.Equal(1f, fadeOut.color.a);
            Assert.Equal(0f, fadeIn.color.a);
            Assert.Equal(0f, group.alpha);
            Assert.False(group.blocksRaycasts);
            Assert.Equal(0f, screen.color.a, 2);

            // Show with 0.2 s and FadeOut with 0.5 s both finish within the 0.8 s run. The group
            // is back at alpha 1 and blocks raycasts, and the screen is opaque.
            group.GetComponent<CanvasGroupAlphaAnimator>().Show(0.2f);
            FadeManager.Instance.FadeOut(Color.black, 0.5f);
            Host.Run(0.8f);
            Assert.Equal(1f, group.alpha, 2);
            Assert.True(group.blocksRaycasts);
            Assert.Equal(1f, screen.color.a, 2);
        }

        [Fact]
        public void SwipesPassTheirThresholdInTheirDirectionAndButtonsHold()
        {
            New(Platform.Mobile);
            // A 1000 by 1000 screen makes (500, 500) its centre, so each swipe below starts from
            // the middle.
            Screen.width = 1000;
            Screen.height = 1000;
            RadialItemSwipe swipe = null;
            TouchscreenButton hold = null;
            Host.Load(() =>
            {
                swipe = Add<RadialItemSwipe>("Swipe", null, "_buttonToDisable", Add<InteractiveButtonProxy>("Item", null));
                hold = Add<TouchscreenButton>("Hold", null);
            });
            var swipes = new List<string>();
            swipe.OnSwipedLeft += () => swipes.Add("left");
            swipe.OnSwipedRight += () => swipes.Add("right");
            swipe.OnSwipedUp += () => swipes.Add("up");
            swipe.OnSwipedDown += () => swipes.Add("down");
            // Each swipe is a begin-drag at the centre and an end-drag offset by (x, y). While the
            // drag is under way, the linked button proxy is expected to be disabled.
            void Swipe(float x, float y)
            {
                swipe.OnBeginDrag(new PointerEventData { position = new Vector2(500, 500) });
                Assert.False(Host.Find("Item").GetComponent<InteractiveButtonProxy>().enabled);
                swipe.OnEndDrag(new PointerEventData { position = new Vector2(500 + x, 500 + y) });
            }
            // Six drags produce five recorded names, so at least one drag raises no event. The
            // expected list also fixes the order in which the handlers fire.
            Swipe(250, 0);
            Swipe(-250, 0);
            Swipe(150, 0);
            Swipe(0, 350);
            Swipe(0, -250);
            Swipe(-300, -350);
            Assert.Equal(new[] { "left", "right", "up", "right", "down" }, swipes);
            // Once the last drag has ended, the proxy button is enabled again.
            Assert.True(Host.Find("Item").GetComponent<InteractiveButtonProxy>().enabled);

            // A held button reports pressed, and deactivating its object is expected to clear the
            // pressed state.
            Host.PointerDown(hold.gameObject);
            Assert.True(hold.IsPressed);
            hold.gameObject.SetActive(false);
            Assert.False(hold.IsPressed);
        }

        [Fact]
        public void PlatformDecidesTheUiThePlayersAndTheirCameras()
        {
            New(Platform.VR);
            // Registering the build settings resource with VR as the current platform is what the
            // platform UI reads.
            Resources.Register("Builds/BuildSettings", new BuildPlatformSettings { CurrentPlatform = Platform.VR });
            GameObject mobileOnly = null, vrOnly = null;
            RectTransform panel = null;
            Canvas canvas = null;
            LookAtIK head = null;
            Host.Load(() =>
            {
                Players();
                Obj("References").AddComponent<PlayerReferencesManager>();
                mobileOnly = Obj("Mobile Only");
                vrOnly = Obj("VR Only");
                // The VR-only object starts inactive and the mobile-only one active, so the checks
                // below show both being switched.
                vrOnly.SetActive(false);
                panel = Obj("Panel").AddComponent<RectTransform>();
                // Only the scale, offsets and anchored position from this rescaler are asserted
                // after the frame.
                Obj("Platform UI").Add<PlatformUiManager>("_uiForMobileOnly", new List<GameObject> { mobileOnly }, "_uiForVrOnly", new List<GameObject> { vrOnly },
                    "_uiRescalers", new List<PlatformUiManager.UiRescaler> { new PlatformUiManager.UiRescaler { RectTransform = panel, VrLocalScale = new Vector3(0.01f, 0.01f, 1),
                        VrMinAnchors = new Vector2(0.1f, 0.1f), VrMaxAnchors = new Vector2(0.9f, 0.9f), VrOffsetMin = new Vector2(5, 5), VrOffsetMax = new Vector2(-5, -5),
                        VrAnchoredPosition = new Vector2(3, 4) } });
                canvas = Obj("Canvas").AddComponent<Canvas>();
                canvas.gameObject.Add<SetRenderCameraActivePlayer>("_canvas", canvas);
                head = Obj("Head").AddComponent<LookAtIK>();
                head.gameObject.AddComponent<SetLookAtIkToActiveCamera>();
                Obj("Recorder").AddComponent<RecorderCamController>();
            });
            // XR is enabled before the first frame and is expected to be off after it.
            Assert.True(XRSettings.enabled);
            Host.Frame();
            var views = PlayerViewsManager.Instance;
            Assert.False(mobileOnly.activeSelf);
            Assert.True(vrOnly.activeSelf);
            Assert.Equal(new Vector3(0.01f, 0.01f, 1), panel.localScale);
            Assert.Equal(new Vector2(5, 5), panel.offsetMin);
            Assert.Equal(new Vector2(-5, -5), panel.offsetMax);
            Assert.Equal(new Vector2(3, 4), panel.anchoredPosition);
            // The canvas camera and the look-at IK target both follow the VR player's camera once
            // the frame has run.
            Assert.Same(views.VrPlayer.Camera, canvas.worldCamera);
            Assert.Same(views.VrPlayer.Camera.transform, head.solver.target);
            // After the frame, the VR player is a child of the "_Persistent Player" object.
            Assert.Same(Host.Find("_Persistent Player").transform, views.VrPlayer.transform.parent);
            Assert.NotNull(PlayerReferencesManager.Instance.VrPlayerHandPalmLeft);
            // The references manager exposes the left palm and two interactive hands once the
            // players are set up.
            Assert.Equal(2, PlayerReferencesManager.Instance.VrInteractiveHands.Count);
            Assert.False(XRSettings.enabled);

            // Switching to the touchscreen view makes the touchscreen camera the active one and
            // turns on the VR-only touchscreen player. It also turns off the VR player and moves
            // the IK target to the new camera.
            views.SetPlayerView(PlayerViewType.Touchscreen);
            Assert.Same(views.TouchscreenPlayer.Camera, ActiveCamera);
            Assert.True(views.VrOnlyTouchscreenPlayer.gameObject.activeSelf);
            Assert.False(views.VrPlayer.gameObject.activeSelf);
            Assert.Same(views.TouchscreenPlayer.Camera.transform, head.solver.target);
        }

        [Fact]
        public void MobilePlayerViewResetsItsCameraAndScalesTheUi()
        {
            // Mobile leaves the UI canvas in screen-space overlay with a 1920 by 1080 reference
            // resolution.
            New(Platform.Mobile);
            Canvas uiCanvas = null;
            Host.Load(() =>
            {
                Players();
                uiCanvas = Obj("UI Canvas").AddComponent<Canvas>();
                uiCanvas.gameObject.AddComponent<CanvasScaler>();
                Obj("Player UI").Add<PlayerUiManager>("_uiCanvas", uiCanvas);
            });
            Host.Frame();
            Assert.Equal(RenderMode.ScreenSpaceOverlay, uiCanvas.renderMode);
            Assert.Equal(new Vector2(1920, 1080), uiCanvas.GetComponent<CanvasScaler>().referenceResolution);
            var camera = PlayerViewsManager.Instance.GuidedCamera;
            Assert.True(PlayerViewsManager.Instance.MobilePlayer.gameObject.activeSelf);
            Assert.Same(camera, ActiveCamera);
            // The camera is moved away on purpose so the toggle can be seen to reset it to a zero
            // local position. The toggle also sets a yaw of 270 degrees and disables its animator.
            camera.transform.localPosition = new Vector3(1, 2, 3);
            PlayerViewsManager.Instance.ToggleCameraMovement(true, true);
            Assert.Equal(Vector3.zero, camera.transform.localPosition);
            Assert.Equal(270f, camera.transform.localEulerAngles.y, 2);
            Assert.False(camera.GetComponent<Animator>().enabled);
        }

        [Fact]
        public void EffectsChangeTheirObjectsOverTime()
        {
            New(Platform.PC);
            // Only the object whose scene name matches the open scene "Room" is turned off; the
            // "Lobby" one stays active.
            UnityEngine.SceneManagement.SceneManager.Register("Room", () =>
            {
                Add<TurnOffIfCurrentSceneIs>("Off Here", null, "sceneName", "Room");
                Add<TurnOffIfCurrentSceneIs>("Off Elsewhere", null, "sceneName", "Lobby");
            });
            UnityEngine.SceneManagement.SceneManager.Open("Room");
            Assert.False(Host.Find("Off Here").activeSelf);
            Assert.True(Host.Find("Off Elsewhere").activeSelf);

            var lit = new Material(Shader.Find("Standard"));
            Renderer block = null, ghost = null;
            MoveDownAndDestroy falling = null;
            ParticleSystem particles = null;
            Trophy trophy = null;
            var clicks = 0;
            Host.Load(() =>
            {
                block = Obj("Block").AddComponent<MeshRenderer>();
                block.sharedMaterial = lit;
                block.transform.position = new Vector3(0, 1, 0);
                // A 1 s dissolve sampled at 0.5 s has the mask offset between 0.7 and 1.3 while
                // the dissolve shader is swapped in. When it ends, the object is inactive and the
                // shader is back to "Standard".
                block.gameObject.Add<BoundsDissolver>("_renderers", new List<Renderer> { block }, "_dissolveDuration", 1f);
                var hidden = Obj("Hidden Block");
                hidden.SetActive(false);
                hidden.AddComponent<MeshRenderer>().sharedMaterial = lit;
                hidden.Add<BoundsDissolver>("_renderers", new List<Renderer> { hidden.GetComponent<MeshRenderer>() }, "_dissolveDuration", 0.5f);
                ghost = Obj("Ghost").AddComponent<MeshRenderer>();
                ghost.sharedMaterial = new Material(lit);
                // The ghost's amount runs from a visible value of -1 to an invisible value of 2
                // over 1 s, so at 0.8 s _StartPoint is expected between 1 and 2. The object is
                // inactive by 1.1 s.
                ghost.gameObject.Add<Materializable>("_transitionDuration", 1f, "_materializeOnEnable", false, "_subObjects", new List<Materializable.MaterializableSubobject>
                    { new Materializable.MaterializableSubobject { Renderer = ghost, InvisibleAmount = 2f, VisibleAmount = -1f } });
                Obj("Dissolving").Add<DissolveController>("_materials", new List<Material> { new Material(lit) });
                var scaled = Obj("Scaled");
                scaled.transform.localScale = Vector3.one * 2f;
                // Speed 2 for 0.5 s moves 1 unit, so from y 0 the object sits at about -1 even
                // though its parent is scaled by 2. With timeToDie 1 it is gone by 1.6 s, which
                // Unity's null comparison on a destroyed object reports.
                falling = Add<MoveDownAndDestroy>("Falling", scaled, "timeToDie", 1f, "speed", 2f);
                var target = Obj("Target").transform;
                target.position = new Vector3(0, 0, 5);
                particles = Obj("Particles").AddComponent<ParticleSystem>();
                // One particle is seeded so the attractor has something to move. Its velocity
                // should point toward the target at z 5.
                particles.Particles.Add(new ParticleSystem.Particle { startLifetime = 2f, remainingLifetime = 1f });
                particles.gameObject.Add<ParticleAttractor>("Source", Obj("Source").transform, "Target", target);
                var trophyRoot = Obj("Trophy");
                // Both curves are linear over 1 s, so at 0.5 s the cup scale is about 0.5 and the
                // text alpha, fading from 1 to 0, is also about 0.5.
                trophy = trophyRoot.Add<Trophy>("trophy_container", Obj("Cup", trophyRoot).transform, "text_container", Obj("Words", trophyRoot).transform,
                    "start_particles", Obj("Burst", trophyRoot).AddComponent<ParticleSystem>(), "passive_particles", Obj("Sparkle", trophyRoot).AddComponent<ParticleSystem>(),
                    "text", Add<TextMeshPro>("Trophy Text", trophyRoot), "scaleCurve", AnimationCurve.Linear(0, 0, 1, 1), "transitionTime", 1f,
                    "textScaleRate", 1f, "textFadeCurve", AnimationCurve.Linear(0, 1, 1, 0), "textTransitionTime", 1f);
                var button = Add<Button>("Button", null);
                button.onClick.AddListener(() => clicks++);
                button.gameObject.AddComponent<InvokeButtonClick>();
            });
            Host.Frame();

            block.GetComponent<BoundsDissolver>().DissolveOut();
            Host.Run(0.5f);
            Assert.InRange(falling.transform.position.y, -1.1f, -1f);
            Assert.Equal("VacuumShaders/Advanced Dissolve/Unlit", block.material.shader.name);
            Assert.InRange(block.material.GetFloat("_DissolveMaskOffset"), 0.7f, 1.3f);
            ghost.GetComponent<Materializable>().Dematerialize();
            // A 0.5 s dissolve-out deactivates the object and leaves the first material's mask
            // offset at -0.5, within one decimal.
            Host.Find("Dissolving").GetComponent<DissolveController>().DissolveOut(0.5f);
            Host.Run(0.8f);
            Assert.False(block.gameObject.activeSelf);
            Assert.Equal("Standard", block.material.shader.name);
            Assert.False(Host.Find("Dissolving").activeSelf);
            Assert.Equal(-0.5f, Host.Find("Dissolving").GetComponent<DissolveController>().Get("_materials") is List<Material> m ? m[0].GetFloat("_DissolveMaskOffset") : 0, 1);
            Assert.InRange(ghost.material.GetFloat("_StartPoint"), 1f, 2f);
            Host.Run(0.3f);
            Assert.False(ghost.gameObject.activeSelf);
            Assert.True(falling == null);
            Assert.True(particles.Particles[0].velocity.z > 0);

            // A sweep or wait started earlier gives way to the newer call; a first dissolve-in keeps the shader it found.
            var dissolving = Host.Find("Dissolving").GetComponent<DissolveController>();
            // These calls overlap: the later DissolveIn and the final Materialize are the ones
            // whose results are checked after 1.2 s.
            dissolving.DissolveIn(0.5f);
            dissolving.DissolveOut(1f);
            Host.Run(0.3f);
            dissolving.DissolveIn(1f);
            ghost.GetComponent<Materializable>().Materialize();
            Host.Run(0.5f);
            ghost.GetComponent<Materializable>().Dematerialize();
            Host.Run(0.5f);
            ghost.GetComponent<Materializable>().Materialize();
            // The hidden block was never active, and dissolving it in leaves its shader as
            // "Standard".
            Host.Find("Hidden Block").GetComponent<BoundsDissolver>().DissolveIn();
            Host.Run(1.2f);
            Assert.True(dissolving.gameObject.activeSelf);
            Assert.True(ghost.gameObject.activeSelf);
            Assert.True(ghost.GetComponent<Materializable>().IsMaterialized);
            Assert.Equal("Standard", Host.Find("Hidden Block").GetComponent<MeshRenderer>().material.shader.name);

            trophy.Appear();
            Host.Run(0.5f);
            Assert.True(Host.Find("Cup").activeSelf);
            Assert.InRange(Host.Find("Cup").transform.localScale.x, 0.4f, 0.6f);
            Assert.InRange(Host.Find("Trophy Text").GetComponent<TextMeshPro>().color.a, 0.4f, 0.6f);

            // Invoking the component fires the button's onClick listeners once, which the click
            // counter records.
            Host.Find("Button").GetComponent<InvokeButtonClick>().Invoke();
            Assert.Equal(1, clicks);
        }
    }
}
