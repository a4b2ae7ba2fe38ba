/*
 * Tests touch interaction on the mobile build. It covers dragging interactive objects onto
 * anchors, button proxies, drag handles that move joints, blend shapes and bodies, the key pad,
 * and hover effects. Scene builds the players, the parents and the objectives root in one load and
 * runs two frames. It then places the active camera two units behind the z = 0 plane, where the
 * test points lie. Drag converts world points to screen points through that camera, presses at the
 * first and moves the pointer to the second for one frame. It can leave the pointer down so a test
 * can check state in the middle of a drag.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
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
    /// <summary>Touchscreen input on the mobile build: pointer presses and drags through the active camera.</summary>
    public class InteractionTests
    {
        private static Camera ActiveCamera => PlayerViewsManager.Instance.ActiveCamera;
        /// <summary>
        /// These two points are one unit apart, level with the camera and on either side of it;
        /// many drags go between them.
        /// </summary>
        private static readonly Vector3 Left = new Vector3(-0.5f, 0.5f, 0);
        private static readonly Vector3 Right = new Vector3(0.5f, 0.5f, 0);

        private static T Scene<T>(System.Func<T> build)
        {
            New(Platform.Mobile);
            var result = default(T);
            Host.Load(() =>
            {
                Players();
                Obj("Parents").AddComponent<ParentManager>();
                SceneHelper.Objectives();
                result = build();
            });
            Host.Frame();
            Host.Frame();
            // Puts the camera two units behind the z = 0 plane where Left, Right and the drag
            // targets lie.
            ActiveCamera.transform.position = new Vector3(0, 0.5f, -2);
            return result;
        }

        private static void Drag(Vector3 from, Vector3 to, bool release = true)
        {
            // Crate and the drag handles are given colliders so that this press has something to
            // land on.
            Host.PressAt(ActiveCamera, ActiveCamera.WorldToScreenPoint(from));
            // The new pointer position is taken up in the frame that follows, which is the drag's
            // only frame before any release.
            Input.mousePosition = ActiveCamera.WorldToScreenPoint(to);
            Host.Frame();
            if (release)
                Host.ReleasePointer();
        }

        private static InteractiveObjectProxy Crate(Vector3 position, params InteractiveAnchor[] anchors)
        {
            // A zero enable delay makes the crate selectable straight away once it is enabled.
            var crate = Add<InteractiveObjectProxy>("Crate", null, "_enableDelay", 0f);
            crate.gameObject.AddComponent<SphereCollider>();
            crate.transform.position = position;
            // The listed anchors are the targets the crate is offered when it is released.
            crate.AnchorTargets.AddRange(anchors);
            return crate;
        }

        private static InteractiveAnchor Anchor(string name, Vector3 position)
        {
            var anchor = Add<InteractiveAnchor>(name, null);
            anchor.transform.position = position;
            // Anchors start hidden. The tests expect them to show while an object is dragged and
            // to hide again on release.
            anchor.gameObject.SetActive(false);
            return anchor;
        }

        [Fact]
        public void ObjectDraggedOntoItsAnchorEndsAnchoredThere()
        {
            AudioSource sounds = null;
            var grab = new AudioClip();
            var release = new AudioClip();
            InteractiveAnchor shelf = null;
            var crate = Scene(() =>
            {
                sounds = Obj("Sounds").AddComponent<AudioSource>();
                Obj("Interactions").Add<InteractionsManager>("_audioSource", sounds, "_objectGrabAudio", grab, "_objectReleaseAudio", release);
                shelf = Anchor("Shelf", Right);
                return Crate(Left, shelf);
            });
            var events = new List<string>();
            crate.OnSelectedEvent += p => events.Add("selected");
            crate.OnAnchoredEvent += p => events.Add("anchored");
            crate.CanSelect = true;

            // The pointer stays down so the mid-drag state can be checked: the anchor is shown,
            // the grab clip is loaded, a Line object exists and the crate sits exactly at the
            // pointer.
            Drag(Left, new Vector3(0.3f, 0.5f, 0), release: false);
            Assert.True(shelf.gameObject.activeSelf);
            Assert.Same(grab, sounds.clip);
            Assert.NotNull(Host.Find("Line"));
            Assert.Equal(new Vector3(0.3f, 0.5f, 0), crate.transform.position);
            Host.ReleasePointer();
            // The drop point is 0.2 from the anchor, which is close enough. Within one second the
            // crate ends at the anchor's position.
            Host.Run(1f);

            // Selection is reported before anchoring, and each is reported once.
            Assert.Equal(new[] { "selected", "anchored" }, events);
            Assert.Same(shelf, crate.CurrentAnchor);
            // The link is kept on both sides: the crate knows its anchor, and the anchor knows its
            // object.
            Assert.Same(crate.InteractiveObject, shelf.CurrentlyAnchoredObject);
            Assert.False(shelf.gameObject.activeSelf);
            Assert.Equal(Right, crate.transform.position);
            Assert.Same(release, sounds.clip);
            Assert.Null(Host.Find("Line"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ReleaseWithoutAFreeAnchorInRangeLeavesItUnanchored()
        {
            InteractiveAnchor occupied = null, free = null;
            Transform holder = null;
            var crate = Scene(() =>
            {
                holder = Obj("Holder").transform;
                occupied = Anchor("Occupied", Right);
                free = Anchor("Free", new Vector3(0.5f, 0.9f, 0));
                var crate = Crate(Left, occupied, free);
                crate.transform.SetParent(holder);
                return crate;
            });
            // Another object already sits on this anchor, so it has to be passed over even when
            // the crate is dropped right on it.
            occupied.CurrentlyAnchoredObject = Add<InteractiveObjectProxy>("Other", null).InteractiveObject;
            var enable = Add<ToggleInteractiveObjects>("Enable", null, "_state", true, "_interactiveObjectProxies", new List<InteractiveObjectProxy> { crate });
            // Playing the toggle with state true makes the crate selectable, instead of setting
            // CanSelect directly.
            enable.InternalPlay();
            var deselected = 0;
            crate.OnDeselectedEvent += p => deselected++;

            // Dropped at (-0.5, 1.5), the crate is not near enough to either anchor. It stays
            // unanchored, keeps its parent, and the free anchor is hidden again.
            Drag(Left, new Vector3(-0.5f, 1.5f, 0));
            Assert.Null(crate.CurrentAnchor);
            Assert.Equal(1, deselected);
            Assert.Same(holder, crate.transform.parent);
            Assert.False(free.gameObject.activeSelf);

            // Dropped on the occupied anchor, the crate goes to the free anchor 0.4 above it.
            Drag(new Vector3(-0.5f, 1.5f, 0), Right);
            Host.Run(1f);
            Assert.Same(free, crate.CurrentAnchor);

            // Turning the toggle off and skipping it disables the crate, so the last drag leaves
            // it where it is.
            enable.Set("_state", false).Skip();
            Drag(new Vector3(0.5f, 0.9f, 0), Left);
            Assert.Equal(new Vector3(0.5f, 0.9f, 0), crate.transform.position);
        }

        [Fact]
        public void ButtonPressesRelayThroughTheProxyWhilePressable()
        {
            Image art = null;
            AudioSource source = null;
            var pressed = 0;
            var button = Scene(() =>
            {
                art = Add<Image>("Art", null);
                source = Obj("Speaker").AddComponent<AudioSource>();
                // The 0.5 s enable delay starts again whenever the button's object is enabled.
                var proxy = Add<InteractiveButtonProxy>("Button", null, "_audioSource", source, "_audioClip", new AudioClip(), "buttonArt", art,
                    "IsUIButton", true, "pressColor", Color.red, "unpressedColor", Color.white, "_enableDelay", 0.5f);
                proxy.OnPress.AddListener(() => pressed++);
                return proxy;
            });
            var events = new List<string>();
            button.OnPressStartedEvent += () => events.Add("started");
            button.OnPressEndedEvent += () => events.Add("ended");

            // Holding the pointer down shows the press colour and starts the audio clip. Releasing
            // restores the unpressed colour, and OnPress fires once for the whole press.
            Host.PointerDown(button.gameObject);
            Assert.Equal(Color.red, art.color);
            Assert.True(source.isPlaying);
            Host.PointerUp(button.gameObject);
            Assert.Equal(Color.white, art.color);
            Assert.Equal(new[] { "started", "ended" }, events);
            Assert.Equal(1, pressed);

            button.CanPress = false;
            // With CanPress off, the click is ignored.
            Host.Click(button.gameObject);
            button.CanPress = true;
            button.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            // Just after the object is enabled again the delay has not passed, so this click is
            // ignored too. After 0.6 s a click counts.
            Host.Click(button.gameObject);
            Assert.Equal(1, pressed);
            Host.Run(0.6f);
            Host.Click(button.gameObject);
            Assert.Equal(2, pressed);
        }

        [Fact]
        public void DraggedJointFollowsTheHandleSnapsAndLocks()
        {
            MovableJoint joint = null;
            DragJoint handle = null;
            var objective = Scene(() =>
            {
                var arm = Obj("Arm");
                arm.transform.position = Left;
                var end = Obj("Arm End").transform;
                end.position = Right;
                // The end is turned 90 degrees about z, so halfway along the path the joint should
                // be at 45.
                end.eulerAngles = new Vector3(0, 0, 90);
                handle = Add<DragJoint>("Handle", null, "_effector", arm.transform, "_endPos", end);
                handle.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
                handle.transform.position = Left;
                joint = arm.Add<MovableJoint>("_endPosition", end, "_dragHotspot", handle.transform, "DragJoint", handle);
                // A minimum and maximum both equal to 1 mean that only the fully moved joint
                // completes this objective.
                return Add<JointRotationObjective>("Lift", Host.Find("Objectives"), "_joint", joint, "_requiredRangeMin", 1f, "_requiredRangeMax", 1f);
            });
            handle.Proxy.CanSelect = true;
            objective.Begin();

            // Dragging from Left to the origin covers half of the one-unit path to the end. That
            // gives a progress of 0.5 and 45 of the 90 degrees.
            Drag(Left, new Vector3(0, 0.5f, 0), release: false);
            Host.Frame();
            Assert.Equal(0.5f, joint.PercentageProgress, 2);
            Assert.Equal(45f, joint.transform.eulerAngles.z, 0);
            Input.mousePosition = ActiveCamera.WorldToScreenPoint(new Vector3(0.45f, 0.5f, 0));
            // The pointer is held 0.05 short of the end, and 0.7 s later the joint has snapped
            // fully to the end position.
            Host.Run(0.7f);
            Host.ReleasePointer();
            Assert.Equal(1f, joint.PercentageProgress);
            Near(Right, joint.transform.position);
            Assert.True(objective.IsComplete);
            Near(Right, handle.transform.position);

            // Once it has locked at its end, the joint ignores a drag back to Left.
            Drag(Right, Left);
            Host.Frame();
            Near(Right, joint.transform.position);
        }

        [Fact]
        public void BlendshapeAndBodyDragsDriveTheirObjectives()
        {
            SkinnedMeshRenderer face = null;
            RollableBody body = null;
            var objectives = Scene(() =>
            {
                var root = Host.Find("Objectives");
                // Tilt is the second shape, so its weight is read at index 1.
                var mesh = new Mesh { BlendShapes = new List<string> { "Open", "Tilt" } };
                face = Obj("Face").AddComponent<SkinnedMeshRenderer>();
                var jaw = Obj("Jaw");
                jaw.transform.position = Left;
                var jawEnd = Obj("Jaw End").transform;
                jawEnd.position = Right;
                var jawHandle = Add<DragBlendshape>("Jaw Handle", null, "_effector", jaw.transform, "_endPos", jawEnd);
                jawHandle.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
                var blendshape = jaw.Add<MovableBlendshape>("_blendshapes", new List<MovableBlendshape.Blendshape> { new MovableBlendshape.Blendshape { SkinnedMeshRenderer = face, Mesh = mesh } },
                    "_blendshapeName", "Tilt", "_endValue", 100f, "_endPosition", jawEnd, "_dragHotspot", jawHandle.transform, "DragBlendshape", jawHandle);

                var torso = Obj("Torso");
                torso.transform.position = new Vector3(-0.5f, -0.5f, 0);
                var rolled = Obj("Rolled").transform;
                rolled.position = new Vector3(0.5f, -0.5f, 0);
                var bodyHandle = Add<DragBody>("Body Handle", null, "_effector", torso.transform, "_endPos", rolled);
                bodyHandle.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
                body = torso.Add<RollableBody>("_endPosition", rolled, "_dragHotspot", bodyHandle.transform, "DragBody", bodyHandle);
                return new Objective[]
                {
                    Add<BlendshapeObjective>("Open airway", root, "_movableBlendshape", blendshape, "_requiredRangeMin", 0.3f, "_requiredRangeMax", 0.6f),
                    Add<RollBodyObjective>("Recovery position", root, "_rollableBody", body, "_requiredRangeMin", 0.3f, "_requiredRangeMax", 0.6f),
                };
            });
            Host.Find("Jaw Handle").GetComponent<InteractiveObjectProxy>().CanSelect = true;
            Host.Find("Body Handle").GetComponent<InteractiveObjectProxy>().CanSelect = true;
            foreach (var objective in objectives)
                objective.Begin();

            Drag(Left, new Vector3(-0.3f, 0.5f, 0), release: false);
            Host.Frame();
            // Moving 0.2 along the one-unit path scales the end value of 100 to a weight of 20.
            Assert.Equal(20f, face.GetBlendShapeWeight(1), 0);
            Input.mousePosition = ActiveCamera.WorldToScreenPoint(new Vector3(0f, 0.5f, 0));
            Host.Frame();
            Host.Frame();
            // Halfway along, a progress of 0.5 lies inside the 0.3 to 0.6 range, and the airway
            // objective completes within two frames.
            Assert.True(objectives[0].IsComplete);
            Host.ReleasePointer();
            // On release, the jaw handle goes back to where it started.
            Assert.Equal(Left, Host.Find("Jaw Handle").transform.position);
            var jaw = Host.Find("Jaw").GetComponent<MovableBlendshape>();
            jaw.MoveToEnd(0.3f);
            Host.Run(0.2f);
            // MoveToEnd over 0.3 s gives a weight between 90 and 100 at 0.2 s. By 0.5 s the weight
            // is back at zero.
            Assert.InRange(face.GetBlendShapeWeight(1), 90f, 100f);
            Host.Run(0.3f);
            Assert.Equal(0f, face.GetBlendShapeWeight(1));
            // With a duration of zero, the value is applied at once.
            jaw.MoveToValue(40f, 0f);
            Assert.Equal(40f, face.GetBlendShapeWeight(1));

            Drag(new Vector3(-0.5f, -0.5f, 0), new Vector3(0f, -0.5f, 0), release: false);
            Host.Frame();
            Assert.True(objectives[1].IsComplete);
            // The torso has moved from x -0.5 to 0, which is half of its one-unit path. A progress
            // of 0.5 falls inside the roll objective's 0.3 to 0.6 range.
            Assert.Equal(0.5f, body.PercentageProgress, 2);
            Host.ReleasePointer();
            Drag(new Vector3(0f, -0.5f, 0), new Vector3(0.45f, -0.5f, 0), release: false);
            Host.Run(0.7f);
            Host.ReleasePointer();
            // A second drag that stops 0.05 short of the rolled position lets the body snap onto
            // it.
            Near(new Vector3(0.5f, -0.5f, 0), body.transform.position);
        }

        [Fact]
        public void KeyPadKeepsToItsLimitBackspaceAndDebounce()
        {
            KeyPad pad = null;
            var keys = new Dictionary<string, KeyButton>();
            Scene(() =>
            {
                var go = Obj("Key Pad");
                foreach (var (name, character, type) in new[] { ("1", '1', KeyButtonType.Character), ("2", '2', KeyButtonType.Character), ("Back", ' ', KeyButtonType.Backspace), ("Enter", ' ', KeyButtonType.Enter) })
                    keys[name] = Add<KeyButton>(name, go, "_character", character, "_type", type);
                // The limit is two characters, so a third character press is ignored.
                return pad = go.Add<KeyPad>("_uiText", Add<Text>("Display", go), "_backspaceButton", Obj("Backspace", go), "_maxCharacters", 2);
            });
            var entered = new List<string>();
            pad.OnEnterPressed += entered.Add;
            pad.StartKeyPad("12");
            var display = Host.Find("Display").GetComponent<Text>();

            void Press(string key)
            {
                // Waits 250 ms so each press comes after the pad's minimum time between presses.
                Thread.Sleep(250);
                keys[key].OnButtonPressed();
            }

            Press("1");
            // This call comes right after the previous press with no wait, so it is dropped and
            // the display still shows "1".
            keys["2"].OnButtonPressed();
            Assert.Equal("1", display.text);
            Press("2");
            // This 2 would be a third character, so it is ignored.
            Press("2");
            Assert.Equal("12", display.text);
            Press("Back");
            Assert.Equal("1", display.text);
            Press("Back");
            // When the text is empty, the prompt returns and the backspace button is hidden.
            Assert.Equal("ENTER NUMBER:", display.text);
            Assert.False(Host.Find("Backspace").activeSelf);
            Press("2");
            Press("Enter");
            // Enter after a lone 2 raises no OnEnterPressed, and the display goes back to the
            // prompt.
            Assert.Empty(entered);
            Assert.Equal("ENTER NUMBER:", display.text);
            Press("2");
            Press("Enter");
            Assert.Empty(entered);

            // With the listener removed, Enter after 12 still clears the display back to the
            // prompt.
            pad.OnEnterPressed -= entered.Add;
            Press("1");
            Press("2");
            Press("Enter");
            Assert.Equal("ENTER NUMBER:", display.text);
        }

        [Fact]
        public void HoverEffectsSwapMaterialsOrShowTheSphere()
        {
            var original = new Material((Shader)null);
            var hover = new Material((Shader)null);
            Renderer crateRenderer = null, shelfRenderer = null;
            var crate = Scene(() =>
            {
                var shelf = Anchor("Shelf", Right);
                shelfRenderer = Obj("Shelf Mesh", shelf.gameObject).AddComponent<MeshRenderer>();
                shelfRenderer.sharedMaterial = original;
                shelf.gameObject.Add<InteractiveAnchorHoverEffect>("_hoverMaterial", hover,
                    "_hoverSubobjects", new List<InteractiveAnchorHoverEffect.HoverSubobject> { new InteractiveAnchorHoverEffect.HoverSubobject { Renderer = shelfRenderer } });
                var crate = Crate(Left, shelf);
                crateRenderer = crate.gameObject.AddComponent<MeshRenderer>();
                // _generateSphere has the effect create the "Sphere" object that is looked up
                // below.
                crate.gameObject.Add<InteractiveObjectHoverEffect>("_hoverMaterial", hover, "_generateSphere", true,
                    "_hoverSubobjects", new List<InteractiveObjectHoverEffect.HoverSubobject> { new InteractiveObjectHoverEffect.HoverSubobject { Renderer = crateRenderer } });
                return crate;
            });
            crate.CanSelect = true;
            var sphere = Host.Find("Sphere");
            // As soon as the crate can be selected, the sphere shows, using the hover material.
            Assert.True(sphere.activeSelf);
            Assert.Same(hover, sphere.GetComponent<Renderer>().material);

            Drag(Left, new Vector3(0.3f, 0.5f, 0), release: false);
            Host.Frame();
            // While the crate is dragged near the shelf anchor, the sphere is hidden and the
            // anchor's renderer takes the hover material.
            Assert.False(sphere.activeSelf);
            Assert.Same(hover, shelfRenderer.material);
            Input.mousePosition = ActiveCamera.WorldToScreenPoint(new Vector3(-0.5f, 1.5f, 0));
            Host.Frame();
            // Out of range of the anchor, the renderer loses the hover material, and the sphere
            // comes back on release.
            Assert.NotSame(hover, shelfRenderer.material);
            Host.ReleasePointer();
            Assert.True(sphere.activeSelf);
        }
    }
}
