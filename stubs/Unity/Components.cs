// Stand-in for Unity's built-in components and assets (UnityEngine, .Playables, .Timeline). The renderer,
// audio, animation, timeline and particles are not rebuilt: each keeps the state set on it (clip, playing,
// parameters, weights), which is what the scripts read back. Cameras project for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>Screen pixels from the bottom left, and z the distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var scale = Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var depth = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(Screen.width * 0.5f + local.x / depth * scale, Screen.height * 0.5f + local.y / depth * scale, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var scale = Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((position.x - Screen.width * 0.5f) / scale, (position.y - Screen.height * 0.5f) / scale, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>Where a ray meets the collider, or a negative distance when it misses.</summary>
        internal virtual float Hit(Ray ray)
        {
            var s = transform.lossyScale;
            return HitSphere(ray, transform.position, 0.5f * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
        }

        internal static float HitSphere(Ray ray, Vector3 centre, float radius)
        {
            var along = Vector3.Dot(centre - ray.origin, ray.direction);
            var closest = ray.GetPoint(along);
            return along > 0 && Vector3.Distance(closest, centre) <= radius ? along : -1f;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal override float Hit(Ray ray)
        {
            var s = transform.lossyScale;
            return HitSphere(ray, transform.TransformPoint(center), radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
        }
    }

    /// <summary>
    /// Rays test this collider with the base sphere check, half the largest scale axis as the
    /// radius, unlike Unity, which tests against the box's own center and size.
    /// </summary>
    public class BoxCollider : Collider
    {
    }

    public class Rigidbody : Component
    {

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Sets the rotation at once, unlike Unity, where MoveRotation takes effect in the next
        /// physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, unlike Unity, which returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        public readonly HashSet<string> Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only the shader and name, not the color, floats or keywords, unlike Unity, whose
        /// copy constructor copies all of the source material's properties.
        /// </summary>
        public Material(Material source) : this(source.shader) { name = source.name; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string property, float value) { Floats[property] = value; }
        public float GetFloat(string property) { return Floats.TryGetValue(property, out var v) ? v : 0f; }
        public void EnableKeyword(string keyword) { Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { Keywords.Remove(keyword); }
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled = true;
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        public Material sharedMaterial { get; set; }

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (_material == null && sharedMaterial != null)
                    _material = new Material(sharedMaterial);
                return _material;
            }
            set { _material = sharedMaterial = value; }
        }

        public Bounds bounds
        {
            // Only scales and moves the local box and ignores rotation, unlike Unity, whose world
            // bounds enclose the rotated box.
            get { return new Bounds(transform.TransformPoint(localBounds.center), Vector3.Scale(localBounds.size, transform.lossyScale)); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public List<string> BlendShapes = new List<string>();

        public int GetBlendShapeIndex(string blendShapeName) { return BlendShapes.IndexOf(blendShapeName); }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _weights = new Dictionary<int, float>();

        public float GetBlendShapeWeight(int index) { return _weights.TryGetValue(index, out var w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { _weights[index] = value; }
    }

    public class LineRenderer : Renderer
    {
        public readonly Dictionary<int, Vector3> Positions = new Dictionary<int, Vector3>();

        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 position) { Positions[index] = position; }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Marks the source as playing even with no clip, and the flag stays set until Stop, unlike
        /// Unity, where isPlaying turns false when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which creates a temporary object that plays the
        /// clip at the position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    /// <summary>Curves that drive a field or property of a component, by path under the animated object.</summary>
    public class AnimationClip : Object
    {
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> Curves = new List<(string, Type, string, AnimationCurve)>();

        public float length { get { return Curves.Count == 0 ? 0f : Curves.Max(c => c.curve.keys.Length == 0 ? 0f : c.curve.keys[c.curve.keys.Length - 1].time); } }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { Curves.Add((relativePath, type, propertyName, curve)); }
    }

    /// <summary>Plays its clip in game time, setting what the clip's curves drive.</summary>
    public class Animation : Behaviour
    {
        internal static readonly List<Animation> Playing = new List<Animation>();
        private float _time;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = clip != null;
            _time = 0f;
            if (isPlaying && !Playing.Contains(this))
                Playing.Add(this);
            Sample();
            return isPlaying;
        }

        public void Stop()
        {
            isPlaying = false;
            Playing.Remove(this);
        }

        internal void Advance(float deltaTime)
        {
            if (this == null)
                Playing.Remove(this);
            if (this == null || !isActiveAndEnabled)
                return;
            _time += deltaTime;
            Sample();
            if (_time >= clip.length)
                Stop();
        }

        private void Sample()
        {
            if (clip == null)
                return;
            foreach (var (path, type, property, curve) in clip.Curves)
            {
                var target = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
                var component = target == null ? null : target.gameObject.GetComponent(type);
                if (component != null)
                    component.Set(property, curve.Evaluate(_time));
            }
        }
    }

    /// <summary>
    /// A class here, unlike Unity, where Keyframe is a struct, so keys copied from one curve into
    /// another share the same objects.
    /// </summary>
    [Serializable]
    public class Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Linear between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// A plain field that hands out the array itself, unlike Unity, whose keys getter returns a
        /// copy, so an edited element there only takes effect once keys is assigned again.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Interpolates straight between neighbouring keys, unlike Unity, which follows each key's
        /// tangents; with keys (0, 0) and (2, 10), time 1 gives 5 here.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Bool;
    }

    public class Animator : Behaviour
    {
        public List<AnimatorControllerParameter> Parameters = new List<AnimatorControllerParameter>();
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public string CurrentState { get; private set; }
        public int parameterCount { get { return Parameters.Count; } }
        public AnimatorControllerParameter GetParameter(int index) { return Parameters[index]; }
        public void SetBool(string parameterName, bool value) { Values[parameterName] = value; }
        public bool GetBool(string parameterName) { return Values.TryGetValue(parameterName, out var v) && (bool)v; }
        public void SetFloat(string parameterName, float value) { Values[parameterName] = value; }
        public float GetFloat(string parameterName) { return Values.TryGetValue(parameterName, out var v) ? (float)v : 0f; }
        public void Play(string stateName) { CurrentState = stateName; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }

        public List<Particle> Particles = new List<Particle>();

        public int particleCount { get { return Particles.Count; } }

        public int GetParticles(Particle[] particles)
        {
            var n = Math.Min(particles.Length, Particles.Count);
            Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size) { Particles = particles.Take(size).ToList(); }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
    }

    public class Canvas : Behaviour
    {
        public static int ForcedUpdates;

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        /// <summary>
        /// Only counts the calls, unlike Unity, which updates the layout of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { ForcedUpdates++; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public bool IsPlaying { get; private set; }
        /// <summary>
        /// Only sets the flag; the timeline never advances or ends, unlike Unity's director, which
        /// runs the asset.
        /// </summary>
        public void Play() { IsPlaying = true; }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : Playables.PlayableAsset
    {
    }
}
