// Stand-in of DOTween (DG.Tweening), the tween engine: own small replacement run each frame by a hidden kept component, DOTween isn't available here.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InOutQuart, OutExpo, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public class Tween
    {
        internal object target, id;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.Linear;
        internal bool relative, started, killed;
        internal TweenCallback onComplete;
        internal System.Action capture;        // reads the start value (and the end value when relative)
        internal System.Action<float> apply;   // sets the value at an eased fraction (0 = start, 1 = end)

        internal void Advance(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                started = true;
                capture();
            }
            if (duration <= 0f) { Finish(); return; }
            elapsed += dt;
            while (elapsed >= duration)
            {
                if (loops != -1 && loopsDone + 1 >= loops) { Finish(); return; }
                elapsed -= duration;
                loopsDone++;
            }
            float f = elapsed / duration;
            apply(Evaluate(ease, loopType == LoopType.Yoyo && loopsDone % 2 == 1 ? 1f - f : f));
        }

        // Jumps to the end of the last loop (the start value when a yoyo ends going back) and calls OnComplete once.
        internal void Finish()
        {
            if (!started) { started = true; capture(); }
            killed = true;
            int last = loops == -1 ? 0 : loops - 1;
            apply(loopType == LoopType.Yoyo && last % 2 == 1 ? 0f : 1f);
            onComplete?.Invoke();
        }

        internal static float Evaluate(Ease ease, float f)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.InOutQuart: return f < 0.5f ? 8f * f * f * f * f : 1f - Mathf.Pow(-2f * f + 2f, 4f) / 2f;
                case Ease.OutExpo: return f >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * f);
                case Ease.InBack: return c3 * f * f * f - c1 * f * f;
                case Ease.OutBack: return 1f + c3 * Mathf.Pow(f - 1f, 3f) + c1 * Mathf.Pow(f - 1f, 2f);
                default: return f;
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.Linear : ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => EnsureRunner();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        // Kills the tweens whose target or id is targetOrId.
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || targetOrId == null || !(ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                n++;
                t.killed = true;
            }
            tweens.RemoveAll(t => t.killed);
            return n;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            System.Func<T, T, float, T> lerp, System.Func<T, T, T> add)
        {
            var tw = new Tweener { target = target, duration = duration };
            T from = default, to = endValue;
            tw.capture = () => { from = getter(); to = tw.relative ? add(from, endValue) : endValue; };
            tw.apply = f => setter(lerp(from, to, f));
            EnsureRunner();
            tweens.Add(tw);
            return tw;
        }

        static void EnsureRunner()
        {
            if (runner != null) return;
            if (!ReferenceEquals(runner, null)) tweens.Clear();   // the host destroyed it (Reset): earlier tweens belong to a gone world
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenComponent>();
        }

        // One frame: advances every live tween; tweens added meanwhile (e.g. in OnComplete) start next frame.
        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.killed = true; continue; }
                Run(t, () => t.Advance(dt));
            }
            tweens.RemoveAll(t => t.killed);
        }

        static void Run(Tween t, System.Action a)
        {
            try { a(); }
            catch (System.Exception e) { t.killed = true; Debug.LogError("DOTween: " + e); }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }
}
