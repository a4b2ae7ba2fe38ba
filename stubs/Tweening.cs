// Stand-in for the tweening libraries DOTween (DG.Tweening) and iTween: real tweens, advanced each frame in
// game time by the engine stand-in, with delay and ease. iTween calls its onupdate method by name; DOTween's
// Kill goes by the object a tween was started on (the transform or rigidbody for the shortcuts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InExpo, OutExpo, InOutExpo }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object Target;
        internal float Duration;
        internal float Delay;
        internal float Elapsed;
        internal Ease EaseType = Ease.OutQuad;
        internal TweenCallback Complete;
        internal Action Begin;
        internal Action<float> Apply;
        internal bool Started;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        internal static Tweener To(object target, float duration, Action begin, Action<float> apply)
        {
            var tween = new Tweener { Target = target, Duration = duration, Begin = begin, Apply = apply };
            Running.Add(tween);
            return tween;
        }

        /// <summary>Kills the tweens started on the target; with complete, they jump to their end first.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = Running.Where(t => Equals(t.Target, targetOrId)).ToList();
            foreach (var tween in killed)
            {
                Running.Remove(tween);
                if (complete)
                    Finish(tween);
            }
            return killed.Count;
        }

        private static void Finish(Tween tween)
        {
            if (!tween.Started)
                tween.Begin?.Invoke();
            tween.Apply(1f);
            tween.Complete?.Invoke();
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in Running.ToList())
            {
                if (!Running.Contains(tween))
                    continue;
                if (tween.Target is UnityEngine.Object o && o == null)
                {
                    Running.Remove(tween);
                    continue;
                }
                tween.Elapsed += deltaTime;
                var t = tween.Elapsed - tween.Delay;
                if (t < 0)
                    continue;
                if (!tween.Started)
                {
                    tween.Started = true;
                    tween.Begin?.Invoke();
                }
                if (t >= tween.Duration)
                {
                    Running.Remove(tween);
                    Finish(tween);
                }
                else
                {
                    tween.Apply(Tween.Evaluate(tween.EaseType, t / tween.Duration));
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Complete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            var start = Vector3.zero;
            return DOTween.To(target, duration, () => start = get(), p => set(Vector3.LerpUnclamped(start, end, p)));
        }

        /// <summary>
        /// The snapping argument is ignored here and in DOLocalMove, while in DOTween it rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotation(target, duration, () => target.rotation, q => target.rotation = q, () => Quaternion.Euler(endValue));
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            return Rotation(target, duration, () => target.rotation, q => target.rotation = q,
                () => Quaternion.LookRotation(towards - target.position, Vector3.up));
        }

        internal static Tweener Rotation(object target, float duration, Func<Quaternion> get, Action<Quaternion> set, Func<Quaternion> end)
        {
            var start = Quaternion.identity;
            var to = Quaternion.identity;
            return DOTween.To(target, duration, () =>
            {
                start = get();
                to = end();
            }, p => set(Quaternion.Lerp(start, to, p)));
        }
    }

    public static class DOTweenModulePhysics
    {
        /// <summary>
        /// Sets the position directly each frame and ignores snapping, unlike DOTween's physics
        /// module, which moves the body through MovePosition.
        /// </summary>
        public static Tweener DOMove(this Rigidbody target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return DOTween.To(target, duration, () => start = target.position, p => target.position = Vector3.LerpUnclamped(start, endValue, p));
        }

        public static Tweener DORotate(this Rigidbody target, Vector3 endValue, float duration)
        {
            return ShortcutExtensions.Rotation(target, duration, () => target.rotation, q => target.MoveRotation(q), () => Quaternion.Euler(endValue));
        }
    }
}

/// <summary>iTween: ValueTo calls its onupdate method by name on the target each frame.</summary>
public class iTween
{
    public enum EaseType { linear, easeInSine, easeOutSine, easeInOutSine, easeInQuad, easeOutQuad, easeInOutQuad, easeOutExpo }

    private sealed class Running
    {
        public GameObject Owner;
        public GameObject Target;
        public string OnUpdate;
        public float From;
        public float To;
        public float Time;
        public float Delay;
        public float Elapsed;
        public EaseType Ease;
    }

    private static readonly List<Running> Tweens = new List<Running>();

    /// <summary>
    /// easeType is cast straight to EaseType, so a string name such as "linear" throws an
    /// InvalidCastException in this stub, while iTween also accepts ease names given as strings.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Tweens.Add(new Running
        {
            Owner = target,
            Target = (args["onupdatetarget"] as GameObject) ?? target,
            OnUpdate = args["onupdate"] as string,
            From = Convert.ToSingle(args["from"]),
            To = Convert.ToSingle(args["to"]),
            Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f,
            Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f,
            Ease = args.ContainsKey("easeType") ? (EaseType)args["easeType"] : EaseType.easeOutExpo,
        });
    }

    public static void Stop(GameObject target) { Tweens.RemoveAll(t => t.Owner == target); }

    internal static void Update(float deltaTime)
    {
        foreach (var tween in Tweens.ToList())
        {
            if (!Tweens.Contains(tween))
                continue;
            if (tween.Owner == null || tween.Target == null)
            {
                Tweens.Remove(tween);
                continue;
            }
            if (!tween.Owner.activeInHierarchy)
                continue;
            tween.Elapsed += deltaTime;
            var t = tween.Elapsed - tween.Delay;
            if (t < 0)
                continue;
            var p = tween.Time <= 0 ? 1f : Math.Min(t / tween.Time, 1f);
            var eased = DG.Tweening.Tween.Evaluate(Map(tween.Ease), p);
            if (p >= 1f)
                Tweens.Remove(tween);
            if (tween.OnUpdate != null)
                Host.Send(tween.Target, tween.OnUpdate, tween.From + (tween.To - tween.From) * eased);
        }
    }

    private static DG.Tweening.Ease Map(EaseType ease)
    {
        switch (ease)
        {
            case EaseType.linear: return DG.Tweening.Ease.Linear;
            case EaseType.easeInSine: return DG.Tweening.Ease.InSine;
            case EaseType.easeOutSine: return DG.Tweening.Ease.OutSine;
            case EaseType.easeInOutSine: return DG.Tweening.Ease.InOutSine;
            case EaseType.easeInQuad: return DG.Tweening.Ease.InQuad;
            case EaseType.easeInOutQuad: return DG.Tweening.Ease.InOutQuad;
            case EaseType.easeOutQuad: return DG.Tweening.Ease.OutQuad;
            default: return DG.Tweening.Ease.OutExpo;
        }
    }

    internal static void Clear() { Tweens.Clear(); }
}
