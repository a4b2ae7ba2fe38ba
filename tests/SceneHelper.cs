using System.IO;
using UnityEngine;
using WelmeLin.Logs;
using WelmeLin.Platforms;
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
        public static void New(Platform platform)
        {
            Host.Reset();
            LogManager.LoggingEnabled = true;
            PlatformManager.CurrentPlatform = platform;
            Resources.Register("Builds/BuildSettings", new BuildPlatformSettings { CurrentPlatform = platform });
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "welmelin-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        public static GameObject Obj(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Adds a component and sets its fields: name, value, name, value...</summary>
        public static T Add<T>(this GameObject go, params object[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            for (var i = 0; i < fields.Length; i += 2)
                component.Set((string)fields[i], fields[i + 1]);
            return component;
        }

        public static T Add<T>(string name, GameObject parent, params object[] fields) where T : Component
        {
            return Obj(name, parent).Add<T>(fields);
        }
    }
}
