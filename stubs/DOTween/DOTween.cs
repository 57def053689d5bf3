// Stand-in for DOTween: the tweens the game makes, moving their values over scaled time on the
// stand-in player loop. Callbacks: OnStart on the first update, OnUpdate each update, OnComplete
// at the end, then OnKill; a tween whose target has been destroyed is dropped, and safe mode turns
// an exception in a callback into a warning.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
    }

    public abstract class Tween
    {
        internal object Target;
        internal TweenCallback StartCallback, UpdateCallback, CompleteCallback, KillCallback;
        internal Ease EaseType = Ease.OutQuad;
        internal float Duration, Elapsed;
        internal bool SpeedBased, Started, Killed, Nested, Completed;

        /// <summary>Reads the start value; a speed-based tween turns its speed into a duration here.</summary>
        internal virtual void Startup() { }

        internal virtual void Apply(float progress) { }

        private bool _inUpdate, _killPending;

        /// <summary>Advances the tween; true once it has ended. A kill from its own callbacks calls OnKill once they return.</summary>
        internal virtual bool Step(float dt)
        {
            if (Killed) return true;
            _inUpdate = true;
            try
            {
                if (!Started)
                {
                    Started = true;
                    Startup();
                    Call(StartCallback);
                }
                if (!Killed)
                {
                    Elapsed += dt;
                    float t = Duration <= 0f ? 1f : Math.Min(1f, Elapsed / Duration);
                    Apply(Eased(t));
                    Call(UpdateCallback);
                    if (!Killed && t >= 1f) Finish();
                }
            }
            finally
            {
                _inUpdate = false;
            }
            if (_killPending)
            {
                _killPending = false;
                Call(KillCallback);
            }
            return Killed;
        }

        private float Eased(float t)
        {
            return EaseType == Ease.Linear ? t : 1f - (1f - t) * (1f - t);
        }

        internal void Finish()
        {
            if (Killed) return;
            if (!Started)
            {
                Started = true;
                Startup();
                Call(StartCallback);
            }
            Apply(1f);
            Killed = Completed = true;
            Call(CompleteCallback);
            Call(KillCallback);
        }

        public void Kill(bool complete = false)
        {
            if (Killed) return;
            if (complete)
            {
                Finish();
                return;
            }
            Killed = true;
            if (_inUpdate) _killPending = true;
            else Call(KillCallback);
        }

        public bool IsComplete() => Completed;

        /// <summary>Safe mode: an exception in a callback is logged as a warning and the tween goes on.</summary>
        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogWarning("An error inside a tween callback was taken care of: " + e.Message); }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();
        private int _index;

        internal void Add(Tween child)
        {
            child.Nested = true;
            _children.Add(child);
        }

        internal override bool Step(float dt)
        {
            if (Killed) return true;
            if (!Started)
            {
                Started = true;
                Call(StartCallback);
            }
            while (_index < _children.Count && !Killed)
            {
                var child = _children[_index];
                if (!child.Step(dt)) return false;
                dt = Math.Max(0f, child.Elapsed - child.Duration);
                _index++;
            }
            Finish();
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        static DOTween()
        {
            PlayerLoop.Tick += Update;
            PlayerLoop.ResetHooks += Active.Clear;
        }

        private static void Update()
        {
            foreach (var tween in Active.ToList())
            {
                if (tween.Nested || tween.Target is UnityEngine.Object o && o == null || tween.Step(Time.deltaTime))
                    Active.Remove(tween);
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            Active.Add(tween);
            return tween;
        }

        internal static TweenerCore<T, T, TOptions> Make<T, TOptions>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, float> distance = null)
            where TOptions : struct =>
            Add(new TweenerCore<T, T, TOptions>(get, set, end, lerp, distance) { Target = target, Duration = duration });

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make<float, FloatOptions>(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => Math.Abs(b - a));

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make<int, NoOptions>(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => Math.Abs(b - a));

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float value = startValue;
            return To(() => value, v => setter(value = v), endValue, duration);
        }

        public static DG.Tweening.Sequence Sequence() => Add(new DG.Tweening.Sequence());
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            t.SpeedBased = true;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.StartCallback = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.UpdateCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.CompleteCallback = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.KillCallback = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t);
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.Lerp(a, b, t);
        private static float Distance(Vector3 a, Vector3 b) => Vector2.Distance(a, b);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make<Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp, Distance);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make<Vector3, VectorOptions>(target, () => target.position, v => target.position = v, endValue, duration, Lerp, Distance);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.Make<Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, t) => Lerp(a, b, t), (a, b) => Vector2.Distance(a, b));

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.Make<Color, ColorOptions>(target, () => target.color, c => target.color = new Color(target.color.r, target.color.g, target.color.b, c.a),
                new Color(0f, 0f, 0f, endValue), duration, (a, b, t) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * t));

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Make<float, FloatOptions>(target, () => target.alpha, v => target.alpha = v, endValue, duration, (a, b, t) => a + (b - a) * t);

        /// <summary>Shakes around the start position, vibrato times a second at most, and ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            var start = target.localPosition;
            return DOTween.Make<float, FloatOptions>(target, () => 0f, t =>
            {
                float amplitude = t >= 1f ? 0f : strength * (fadeOut ? 1f - t : 1f);
                target.localPosition = start + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * amplitude;
            }, 1f, duration, (a, b, t) => t).SetEase(Ease.Linear);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            var tweens = DOTween.Active.Where(t => ReferenceEquals(t.Target, target) && !t.Killed).ToList();
            tweens.ForEach(t => t.Finish());
            return tweens.Count;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> _get;
        private readonly Action<T1> _set;
        private readonly T1 _end;
        private readonly Func<T1, T1, float, T1> _lerp;
        private readonly Func<T1, T1, float> _distance;
        private T1 _start;

        internal TweenerCore(Func<T1> get, Action<T1> set, T1 end, Func<T1, T1, float, T1> lerp, Func<T1, T1, float> distance)
        {
            _get = get;
            _set = set;
            _end = end;
            _lerp = lerp;
            _distance = distance;
        }

        internal override void Startup()
        {
            _start = _get();
            if (SpeedBased && _distance != null) Duration = Duration <= 0f ? 0f : _distance(_start, _end) / Duration;
        }

        internal override void Apply(float progress) => _set(_lerp(_start, _end, progress));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct NoOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}
