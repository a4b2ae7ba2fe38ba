/*
 * Builds the small scenes the tests run in, replacing scene loading with code. New resets Host and
 * the static settings the managers read (logging, sequence auto-start, time scale and platform),
 * and gives each call its own empty persistent-data folder, so it comes before any other helper in
 * a test. Players and Objectives register prefab factories and create the root objects whose
 * managers instantiate them; Player builds each player's camera and hand hierarchy. Obj and the
 * Add overloads create named, optionally parented objects and fill a component's serialized fields
 * from name/value pairs.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.InteractiveObjects;
using WelmeLin.Objectives;
using WelmeLin.Tweening;
using WelmeLin.Utils;
using WelmeLin.Logs;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;
using WelmeLin.Sequences;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelmeLin.Tests
{
    /// <summary>
    /// Builds the small scenes the tests run in: a fresh engine on a platform, objects with their
    /// serialized fields set as scene loading would.
    /// </summary>
    public static class SceneHelper
    {
        /// <summary>
        /// Read once when the class is initialised, so New can put the path back at the start of
        /// every test even if an earlier test replaced it.
        /// </summary>
        private static readonly string ShippedStreamingAssets = Application.streamingAssetsPath;

        public static void New(Platform platform)
        {
            Application.streamingAssetsPath = ShippedStreamingAssets;
            Host.Reset();
            LogManager.LoggingEnabled = true;
            SequenceManager.AutoStart = true;
            Time.timeScale = 1f;
            PlatformManager.CurrentPlatform = platform;
            // Registers the same platform as build settings under "Builds/BuildSettings", so code
            // that reads the platform from either place agrees.
            Resources.Register("Builds/BuildSettings", new BuildPlatformSettings { CurrentPlatform = platform });
            // GetRandomFileName gives each call a fresh folder under the temp directory, so data
            // saved by one test is never read by the next.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "welmelin-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        /// <summary>
        /// The player prefabs the views manager loads, the VR player with the hand hierarchy that
        /// PlayerReferencesManager looks up, and the managers that instantiate them.
        /// </summary>
        public static PlayerViewsManager Players()
        {
            // Each name becomes the prefab path "Player/Prefabs/<name>". Since C# 5 a foreach
            // variable is new on each pass, so each factory lambda builds its own name rather than
            // the last one.
            foreach (var name in new[] { "Mobile Player", "VR Player", "Touchscreen Camera", "VR Only Touchscreen Camera" })
                Resources.Register("Player/Prefabs/" + name, Host.Asset(() => Player(name)));
            var root = Obj("_Persistent Player");
            root.AddComponent<PlatformManager>();
            return root.AddComponent<PlayerViewsManager>();
        }

        /// <summary>The objectives root: its manager with the tooltip prefabs of both platforms, and TweenManager.</summary>
        public static GameObject Objectives()
        {
            var tooltip = Host.Asset(() =>
            {
                var go = Obj("Tooltip");
                go.AddComponent<LookAtActiveCamera>();
                // Arguments after the type are field name/value pairs. The icon, text and fill are
                // child objects, while the canvas group, follower and audio source sit on the
                // tooltip itself.
                return go.Add<ObjectivesTooltip>("_iconImage", Add<Image>("Icon", go), "_objectiveText", Add<Text>("Tooltip Text", go),
                    "_radialFillImage", Add<Image>("Fill", go), "_canvasGroup", go.AddComponent<CanvasGroup>(),
                    "_smoothFollow", go.AddComponent<SmoothFollow>(), "_audioSource", go.AddComponent<AudioSource>());
            });
            var touchscreenTooltip = Host.Asset(() =>
            {
                var go = Obj("Touchscreen Tooltip");
                // Matches the VR tooltip field for field, but without LookAtActiveCamera and with
                // SmoothFollowTouchscreen as the follower.
                return go.Add<ObjectivesTooltipTouchscreen>("_iconImage", Add<Image>("Icon", go), "_objectiveText", Add<Text>("Tooltip Text", go),
                    "_radialFillImage", Add<Image>("Fill", go), "_canvasGroup", go.AddComponent<CanvasGroup>(),
                    "_smoothFollow", go.AddComponent<SmoothFollowTouchscreen>(), "_audioSource", go.AddComponent<AudioSource>());
            });
            var root = Obj("Objectives");
            root.AddComponent<TweenManager>();
            root.Add<ObjectivesManager>("_objectivesTooltipPrefab", tooltip, "_objectivesTooltipTouchscreenPrefab", touchscreenTooltip);
            return root;
        }

        private static GameObject Player(string name)
        {
            var player = Obj(name);
            var camera = Obj("Camera", player);
            camera.AddComponent<Animator>();
            // The view's _name is the prefab name it was registered under, and its camera sits on
            // a child that also carries an Animator.
            player.Add<PlayerView>("_name", name, "_camera", camera.AddComponent<Camera>());
            var models = Obj("Hand Models", player);
            foreach (var side in new[] { "Right", "Left" })
            {
                var rig = Obj($"LoPoly_Hands_{side}_Rig", models);
                Obj($"LoPoly_Hand_Mesh_{side}", rig).AddComponent<SkinnedMeshRenderer>();
                // side[0] is the first letter, so the right hand's path is
                // LoPoly_Hands_Right_Rig/R_Wrist/R_Palm/RightInteractiveHand. The mesh renderer
                // sits on its own child of the rig.
                var palm = Obj($"{side[0]}_Palm", Obj($"{side[0]}_Wrist", rig));
                Obj($"{side}InteractiveHand", palm).AddComponent<InteractiveHand>();
            }
            return player;
        }

        public static GameObject Obj(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local position, rotation and scale as they are,
            // not its world placement. With no parent, the object stays at the scene root.
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static void Near(Vector3 expected, Vector3 actual)
        {
            // Passes when the two points are less than 0.01 units apart. The message prints each
            // coordinate separately.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected.x} {expected.y} {expected.z}, was {actual.x} {actual.y} {actual.z}");
        }

        /// <summary>Adds a component and sets its fields: name, value, name, value...</summary>
        public static T Add<T>(this GameObject go, params object[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            // Steps through the pairs two at a time. An odd count makes fields[i + 1] run past the
            // array, and a name that isn't a string fails the cast.
            for (var i = 0; i < fields.Length; i += 2)
                component.Set((string)fields[i], fields[i + 1]);
            return component;
        }

        public static T Add<T>(string name, GameObject parent, params object[] fields) where T : Component
        {
            // With a null parent the object is created at the scene root, as Seq does in the
            // tests.
            return Obj(name, parent).Add<T>(fields);
        }
    }
}
