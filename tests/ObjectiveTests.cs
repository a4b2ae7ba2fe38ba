/*
 * Takes each objective type from Begin to completion, mostly on the mobile build and on VR or PC
 * where a device or a list is involved. Scene builds the players, a parent manager and the
 * objectives root. It passes that root to the builder and runs one frame. Tests then move the
 * active camera, press buttons or drag. They check IsComplete along with the tooltip, the fill
 * image and the panels each objective drives. Several tests also check that one objective's
 * tooltip or progress fill does not carry over to the next.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using WelmeLin.ApplicationUtils;
using WelmeLin.FirstAid;
using WelmeLin.Interactions;
using WelmeLin.InteractiveObjects;
using WelmeLin.Objectives;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;
using WelmeLin.Sequences;
using Xunit;
using static WelmeLin.Tests.SceneHelper;

namespace WelmeLin.Tests
{
    public class ObjectiveTests
    {
        private static Camera ActiveCamera => PlayerViewsManager.Instance.ActiveCamera;

        /// <summary>
        /// The builder receives the objectives root so new objectives can be placed under it. The
        /// result is whatever the builder returns, often an array of objectives.
        /// </summary>
        private static T Scene<T>(Platform platform, System.Func<GameObject, T> build)
        {
            New(platform);
            var result = default(T);
            Host.Load(() =>
            {
                Players();
                Obj("Parents").AddComponent<ParentManager>();
                result = build(SceneHelper.Objectives());
            });
            Host.Frame();
            return result;
        }

        [Fact]
        public void ObjectiveStartedByASequenceCompletesOnItsConditionWithItsTooltip()
        {
            Sequence sequence = null;
            var objective = Scene(Platform.Mobile, root =>
            {
                var target = Obj("Patient").transform;
                target.position = new Vector3(0, 0, 3);
                var proximity = Add<CameraProximityObjective>("Approach", root, "Name", "Approach the patient", "TooltipTarget", target, "_target", target, "_rangeThreshold", 1f);
                sequence = Add<Sequence>("Sequence", null);
                // The sequence's step starts the proximity objective and waits for it, so the
                // sequence completes when the objective does.
                Add<StartObjectiveAndWait>("Start", sequence.gameObject, "_objective", proximity);
                return proximity;
            });
            var tooltip = Host.Find("Touchscreen Tooltip(Clone)");
            sequence.Play();
            Host.Run(0.5f);
            Assert.True(tooltip.activeSelf);
            Assert.Equal("Approach the patient", tooltip.GetComponentInChildren<Text>().text);
            // On mobile the tooltip is placed in screen space, within 10 units of the point
            // asserted here.
            Assert.True(Vector3.Distance(new Vector3(960, 740, 0), tooltip.transform.position) < 10f);
            Assert.False(objective.IsComplete);

            // At z 2.5 the camera is 0.5 from the target at z 3, which is inside the 1-unit
            // threshold.
            ActiveCamera.transform.position = new Vector3(0, 0, 2.5f);
            Host.Run(0.5f);
            Assert.True(objective.IsComplete);
            Assert.True(sequence.IsComplete);
            // The tooltip is still shown right after completion and is gone within one more
            // second.
            Assert.True(tooltip.activeSelf);
            Host.Run(1f);
            Assert.False(tooltip.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ButtonObjectivesCompleteOnTheirButtons()
        {
            Button ui = null, speech = null;
            InteractiveButtonProxy alternative = null;
            var objectives = Scene(Platform.Mobile, root =>
            {
                ui = Add<Button>("Ui", null);
                speech = Add<Button>("Speech", null);
                var main = Add<InteractiveButtonProxy>("Main", null);
                alternative = Add<InteractiveButtonProxy>("Alternative", null);
                return new Objective[]
                {
                    Add<UiButtonPressObjective>("Press", root, "_button", ui),
                    Add<SpeechCommandMobileObjective>("Say", root, "_speechCommandString", "Call 000", "_mobileSpeechPanel", Obj("Speech Panel"),
                        "_mobileSpeechButton", speech, "_mobileSpeechButtonText", Add<Text>("Speech Text", null)),
                    Add<ObjectTouchObjective>("Touch", root, "_interactiveButtonProxy", main, "_alternativeButtonProxy", alternative),
                };
            });
            foreach (var objective in objectives)
                objective.Begin();
            // Begin copies the command string onto the speech button's text.
            Assert.Equal("Call 000", Host.Find("Speech Text").GetComponent<Text>().text);

            Host.Click(ui.gameObject);
            Host.Click(speech.gameObject);
            // A press on the alternative proxy is enough for the touch objective; the main proxy
            // is never touched.
            Host.PointerDown(alternative.gameObject);
            Assert.All(objectives, o => Assert.True(o.IsComplete));
            // The speech panel is hidden again once its command has been given.
            Assert.False(Host.Find("Speech Panel").activeSelf);
        }

        [Fact]
        public void LookObjectivesFollowTheActiveCamera()
        {
            JointRotationObjective bend = null;
            DragJoint handle = null;
            var objectives = Scene(Platform.VR, root =>
            {
                var arm = Obj("Arm");
                var end = Obj("Arm End").transform;
                end.position = new Vector3(1, 0, 0);
                handle = Add<DragJoint>("Handle", null, "_effector", arm.transform);
                bend = Add<JointRotationObjective>("Bend", root, "_joint", arm.Add<MovableJoint>("_endPosition", end, "_dragHotspot", handle.transform, "DragJoint", handle));
                var head = Obj("Head").transform;
                head.position = new Vector3(0, 0, 2);
                return new Objective[]
                {
                    Add<LookDirectionObjective>("Look", root, "Name", "Look at the patient", "TooltipTarget", head, "_lookTarget", head, "_dotThreshold", 0.9f),
                    Add<CameraProximityAndLookObjective>("Near and look", root, "ShowTooltip", false, "_proximityTarget", head, "_rangeThreshold", 1f, "_lookTarget", head, "_dotThreshold", 0.9f),
                };
            });
            // A progress objective's tooltip, completed and still hiding when the next one shows.
            Host.Frame();
            handle.transform.position = new Vector3(0.5f, 0, 0);
            // The bend objective is started and completed through the manager, without Begin, so
            // its tooltip is still hiding when the look objectives start.
            ObjectivesManager.Instance.StartedObjective(bend);
            Host.Frame();
            ObjectivesManager.Instance.CompletedObjective(bend);
            foreach (var objective in objectives)
                objective.Begin();
            ActiveCamera.transform.position = new Vector3(0, 0, 1.5f);
            // Turned 180 degrees about y, the camera faces away from the head 0.5 ahead of it.
            // Proximity is met, but the look dot is about -1, below 0.9.
            ActiveCamera.transform.eulerAngles = new Vector3(0, 180, 0);
            Host.Run(1f);
            Assert.All(objectives, o => Assert.False(o.IsComplete));
            // The new tooltip's fill starts at zero and does not take over the bend's half.
            Assert.Equal(0f, Host.Find("Fill").GetComponent<Image>().fillAmount);
            var tooltip = Host.Find("Tooltip(Clone)").transform;
            Assert.Equal("Look at the patient", tooltip.GetComponentInChildren<Text>().text);
            // On VR the tooltip floats 0.15 above the look target.
            Assert.True(Vector3.Distance(tooltip.position, new Vector3(0, 0.15f, 2)) < 0.05f);
            // The tooltip's forward axis points along the line from the camera to the tooltip.
            Assert.True(Vector3.Dot(tooltip.forward, (tooltip.position - ActiveCamera.transform.position).normalized) > 0.99f);
            ActiveCamera.transform.eulerAngles = Vector3.zero;
            Host.Run(0.1f);
            // Facing +z, the dot toward the head is 1, so both objectives complete within 0.1 s.
            // ShowTooltip false keeps the second one from showing its own tooltip.
            Assert.All(objectives, o => Assert.True(o.IsComplete));
        }

        [Fact]
        public void JointObjectivesCompleteInsideTheirRangeAndPutTheHandleBack()
        {
            DragJoint handle = null, lever = null;
            JointSubstituteObjective tilt = null;
            UiButtonPressObjective press = null;
            var objective = Scene(Platform.Mobile, root =>
            {
                press = Add<UiButtonPressObjective>("Press", root, "_button", Add<Button>("Ui", null));
                var joint = Obj("Arm");
                var end = Obj("Arm End").transform;
                end.position = new Vector3(1, 0, 0);
                handle = Add<DragJoint>("Handle", null, "_effector", joint.transform);
                handle.gameObject.AddComponent<SphereCollider>();
                var movable = joint.Add<MovableJoint>("_endPosition", end, "_dragHotspot", handle.transform, "DragJoint", handle);

                var jaw = Obj("Jaw");
                var jawEnd = Obj("Jaw End").transform;
                jawEnd.position = new Vector3(0, 1, 0);
                var lineEnd = Obj("Line End").transform;
                lineEnd.position = new Vector3(0, 0, 1);
                lever = Add<DragJoint>("Lever", null, "_effector", jaw.transform);
                lever.gameObject.AddComponent<SphereCollider>();
                var substitute = jaw.Add<MovableJointSubstitute>("_jointEndPosition", jawEnd, "_dragStartPosition", Obj("Line Start").transform,
                    "_dragEndPosition", lineEnd, "_dragHotspot", lever.transform, "DragJoint", lever);
                tilt = Add<JointSubstituteObjective>("Tilt", root, "_jointSubstitute", substitute, "_requiredRangeMin", 0.4f, "_requiredRangeMax", 0.6f);
                return Add<JointRotationObjective>("Bend", root, "_joint", movable, "_requiredRangeMin", 0.4f, "_requiredRangeMax", 0.6f);
            });
            Host.Frame();
            tilt.Begin();
            objective.Begin();
            handle.transform.position = new Vector3(0.2f, 0, 0);
            Host.Frame();
            // The handle is 0.2 along the one-unit path to the arm's end, below the 0.4 minimum.
            Assert.Equal(0.2f, objective.ProgressPercentage, 3);
            Assert.False(objective.IsComplete);
            handle.transform.position = new Vector3(0.5f, 0, 0);
            // Both are now 0.5 along their paths, inside 0.4 to 0.6. The handle moves along x; the
            // lever moves along the line from the origin to (0, 0, 1).
            lever.transform.position = new Vector3(0, 0, 0.5f);
            Host.Frame();
            Assert.True(objective.IsComplete && tilt.IsComplete);
            Assert.Equal(new Vector3(0.5f, 0, 0), handle.transform.position);
            // Afterwards the lever sits halfway toward the jaw's end at (0, 1, 0), not where it
            // was dragged. The arm handle stays where it was put.
            Assert.Equal(new Vector3(0, 0.5f, 0), lever.transform.position);

            // The next tooltip, shown before the last one hid, fills from its own objective only.
            press.Begin();
            Host.Frame();
            // The press objective shows no progress, and its fill must not keep the 0.5 from the
            // joint objectives.
            Assert.Equal(0f, Host.Find("Fill").GetComponent<Image>().fillAmount);
        }

        [Fact]
        public void KeyPadObjectiveIgnoresWrongEntries()
        {
            var keys = new Dictionary<string, Button>();
            var objective = Scene(Platform.Mobile, root =>
            {
                var pad = Obj("Key Pad");
                foreach (var (name, character, type) in new[] { ("0", '0', KeyButtonType.Character), ("1", '1', KeyButtonType.Character), ("Enter", ' ', KeyButtonType.Enter) })
                {
                    var key = Add<KeyButton>(name, pad, "_character", character, "_type", type);
                    keys[name] = key.gameObject.AddComponent<Button>();
                    keys[name].onClick.AddListener(key.OnButtonPressed);
                }
                // A gap of 0.01 s between presses is short enough for the 20 ms sleeps below to
                // let every key through.
                pad.Add<KeyPad>("_uiText", Add<Text>("Display", pad), "_backspaceButton", Obj("Backspace", pad), "_minimumSecondsBetweenPresses", 0.01f);
                // The pad is left inactive here. The assertions below find it hidden again after
                // completion and after a forced completion.
                pad.SetActive(false);
                return Add<EnterKeyPadObjective>("Call", root, "_keyPad", pad.GetComponent<KeyPad>(), "_expectedString", "000");
            });
            objective.Begin();
            // The first Enter submits 010, which does not match 000 and leaves the objective
            // running. The second Enter submits 000.
            foreach (var key in new[] { "0", "1", "0", "Enter", "0", "0", "0", "Enter" })
            {
                Thread.Sleep(20);
                Assert.False(objective.IsComplete);
                Host.Click(keys[key].gameObject);
            }
            Assert.True(objective.IsComplete);
            Assert.False(Host.Find("Key Pad").activeSelf);

            objective.Begin();
            // Forcing completion also hides the pad.
            objective.ForceComplete();
            Assert.False(Host.Find("Key Pad").activeSelf);
        }

        [Fact]
        public void AnchoredObjectiveCompletesOnItsAnchorAndSnapsBackWhenLeftIdle()
        {
            InteractiveObjectProxy crate = null;
            InteractiveAnchor anchor = null;
            var objective = Scene(Platform.Mobile, root =>
            {
                crate = Add<InteractiveObjectProxy>("Crate", null);
                crate.gameObject.AddComponent<SphereCollider>();
                crate.transform.position = new Vector3(-0.5f, 0.5f, 0);
                anchor = Add<InteractiveAnchor>("Shelf", null);
                anchor.transform.position = new Vector3(0.5f, 0.5f, 0);
                crate.AnchorTargets.Add(anchor);
                return Add<InteractiveObjectAnchoredObjective>("Shelve", root, "_interactiveObjectProxy", crate,
                    "_possibleAnchors", new List<InteractiveAnchor> { anchor }, "_timeout", 1f);
            });
            ActiveCamera.transform.position = new Vector3(0, 0.5f, -2);
            crate.CanSelect = true;
            objective.Begin();

            Host.PressAt(ActiveCamera, ActiveCamera.WorldToScreenPoint(crate.transform.position));
            Input.mousePosition = ActiveCamera.WorldToScreenPoint(new Vector3(0, 1.5f, 0));
            Host.Frame();
            Host.ReleasePointer();
            // Released in free space, the crate stays at the pointer until the timeout passes.
            Assert.Equal(new Vector3(0, 1.5f, 0), crate.transform.position);
            Host.Run(1.6f);
            // By 1.6 s the 1 s timeout has passed, the crate is back at its start, and the
            // objective is still open.
            Assert.Equal(new Vector3(-0.5f, 0.5f, 0), crate.transform.position);
            Assert.False(objective.IsComplete);

            Host.PressAt(ActiveCamera, ActiveCamera.WorldToScreenPoint(crate.transform.position));
            Input.mousePosition = ActiveCamera.WorldToScreenPoint(new Vector3(0.4f, 0.5f, 0));
            Host.Frame();
            Host.ReleasePointer();
            // Dropped 0.1 from the anchor, the objective completes on release without waiting for
            // the timeout.
            Assert.True(objective.IsComplete);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CheckBreathingNeedsTheHoldForItsDurationWithinTheAllowance()
        {
            InteractiveButtonProxy chest = null;
            var objective = Scene(Platform.Mobile, root =>
            {
                var face = Obj("Face").transform;
                face.position = new Vector3(0, 0, 1);
                chest = Add<InteractiveButtonProxy>("Chest", null);
                // Tracking lost for up to 0.2 s is forgiven; a longer gap loses the progress made
                // so far.
                return Add<CheckBreathingObjective>("Check breathing", root, "_requiredDurationSeconds", 1f, "_chestButtonProxy", chest,
                    "_headProximityTarget", face, "_headProximityRange", 1.5f, "_headLookTarget", face, "_headLookDotThreshold", 0.9f,
                    "_progressFillImage", Add<Image>("Progress", null), "_lostTrackingTimeAllowance", 0.2f);
            });
            objective.Begin();
            Host.Frame();
            Assert.Equal(0f, Host.Find("Progress").GetComponent<Image>().fillAmount);
            Host.PointerDown(chest.gameObject);
            Host.RunRealTime(0.2f);
            Host.PointerUp(chest.gameObject);
            // The 0.1 s release is inside the allowance, so the two 0.2 s holds add up to 0.4 of
            // the required second.
            Host.RunRealTime(0.1f);
            Host.PointerDown(chest.gameObject);
            Host.RunRealTime(0.2f);
            Assert.True(objective.ProgressPercentage > 0.4f);
            Host.PointerUp(chest.gameObject);
            // The 0.4 s release goes past the allowance, so progress starts over. A further 0.6 s
            // of holding is not enough, though 0.4 + 0.6 would have been. Completion needs 1.1 s
            // of holding in all.
            Host.RunRealTime(0.4f);
            Host.PointerDown(chest.gameObject);
            Host.RunRealTime(0.6f);
            Assert.False(objective.IsComplete);
            Host.RunRealTime(0.5f);
            Assert.True(objective.IsComplete);
        }

        [Fact]
        public void MultipleObjectivesCompleteWhenAllChildrenDoAndChildrenGetNoTooltip()
        {
            Button first = null, second = null;
            UiButtonPressObjective child = null;
            var parent = Scene(Platform.Mobile, root =>
            {
                var all = Obj("All", root);
                first = Add<Button>("First", null);
                second = Add<Button>("Second", null);
                child = Add<UiButtonPressObjective>("One", all, "Name", "One", "_button", first);
                var other = Add<UiButtonPressObjective>("Two", all, "Name", "Two", "_button", second);
                return all.Add<MultipleObjectivesObjective>("Name", "Both", "_objectives", new List<Objective> { child, other });
            });
            parent.Begin();
            var tooltip = Host.Find("Touchscreen Tooltip(Clone)").GetComponentInChildren<Text>();
            // The parent's name is shown, not either child's.
            Assert.Equal("Both", tooltip.text);
            Host.Click(first.gameObject);
            Assert.True(child.IsComplete);
            Assert.False(parent.IsComplete);
            // A child completing leaves the parent's tooltip as it was.
            Assert.Equal("Both", tooltip.text);
            Host.Click(second.gameObject);
            Assert.True(parent.IsComplete);
        }

        [Fact]
        public void HeadsetHoverAndSliderObjectivesCompleteOnTheirDevices()
        {
            InteractiveObjectProxy proxy = null;
            Slider slider = null;
            var objectives = Scene(Platform.VR, root =>
            {
                root.AddComponent<PauseManager>();
                proxy = Add<InteractiveObjectProxy>("Bandage", null);
                slider = Add<Slider>("Slider", null);
                return new Objective[]
                {
                    Add<HeadsetMountObjective>("Wear", root, "_expectedState", HeadsetMountObjective.HeadsetState.OnHead),
                    Add<HoverObjectObjective>("Hover", root, "_objectProxy", proxy),
                    Add<InteractionSliderObjective>("Slide", root, "_slider", slider, "_expectedValue", 0.8f),
                };
            });
            // Events raised before Begin complete nothing.
            proxy.ThrowOnHoveredEvent();
            slider.value = 1f;
            XRDevice.userPresence = UserPresenceState.Present;
            Host.Frame();
            Assert.All(objectives, o => Assert.False(o.IsComplete));

            foreach (var objective in objectives)
                objective.Begin();
            // It is set to false here and is true again once the headset objective completes in
            // the next frame.
            PauseManager.Instance.CanChangePauseState = false;
            slider.value = 0.5f;
            Host.Frame();
            // A value of 0.5 is below the expected 0.8, so the slider objective stays open.
            Assert.False(objectives[2].IsComplete);
            Assert.True(objectives[0].IsComplete);
            Assert.True(PauseManager.Instance.CanChangePauseState);
            proxy.ThrowOnHoveredEvent();
            slider.value = 0.9f;
            // The hover and slider objectives complete on the events themselves, without another
            // frame.
            Assert.All(objectives, o => Assert.True(o.IsComplete));
        }

        [Fact]
        public void ForcedCompletionCountsOnceAndObjectivesListTicksIt()
        {
            GameObject list = null;
            var objective = Scene(Platform.PC, root =>
            {
                // The item is built as an asset for the list to create copies of, one per
                // objective.
                var item = Host.Asset(() =>
                {
                    var go = Obj("Item");
                    return go.Add<ObjectiveItem>("_checkbox", Add<Image>("Tick", go), "_objectivesText", Add<Text>("Item Text", go));
                });
                list = Obj("List");
                list.Add<ObjectivesList>("_objectiveItemPrefab", item);
                Add<HandWaveObjective>("Wave", root, "Name", "Wave");
                return Add<UiButtonPressObjective>("Press", root, "Name", "Press", "_button", Add<Button>("Button", null));
            });
            var completions = 0;
            objective.CompletedEvent += () => completions++;
            objective.Begin();
            objective.ForceComplete();
            objective.Complete();
            // Complete and ForceCompleteInstant called on an objective that has already finished
            // raise no further CompletedEvent.
            objective.ForceCompleteInstant();
            Assert.Equal(1, completions);
            var ticks = list.GetComponentsInChildren<ObjectiveItem>(true);
            // There is one item per objective under the root. Wave was never begun and stays
            // unticked, while Press is ticked.
            Assert.Equal(2, ticks.Length);
            Assert.Equal(new[] { false, true }, System.Array.ConvertAll(ticks, t => t.transform.Find("Tick").gameObject.activeSelf));
        }
    }
}
