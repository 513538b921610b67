// Stand-in of DOTween's shortcut extensions (DOMove, DOFade, ...): own code over the DOTween stand-in, DOTween isn't available here.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
            => DOTween.Make(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
        static Tweener V2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration)
            => DOTween.Make(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
        static Tweener V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
            => DOTween.Make(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
        static Color Lerp(Color a, Color b, float f)
            => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
        static Tweener Fade(object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration)
            => F(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, duration);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => V3(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => F(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => F(t, () => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
            => V2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        public static Tweener DOAnchorPos3D(this RectTransform t, Vector3 endValue, float duration, bool snapping = false)
            => V3(t, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v, endValue, duration);

        public static Tweener DOColor(this Image t, Color endValue, float duration)
            => DOTween.Make(t, () => t.color, c => t.color = c, endValue, duration, Lerp, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        public static Tweener DOFade(this Image t, float endValue, float duration) => Fade(t, () => t.color, c => t.color = c, endValue, duration);
        public static Tweener DOFade(this Text t, float endValue, float duration) => Fade(t, () => t.color, c => t.color = c, endValue, duration);
        public static Tweener DOFade(this RawImage t, float endValue, float duration) => Fade(t, () => t.color, c => t.color = c, endValue, duration);
        public static Tweener DOFade(this CanvasGroup t, float endValue, float duration) => F(t, () => t.alpha, a => t.alpha = a, endValue, duration);

        // Shakes the local rotation by up to strength degrees, vibrato times over the duration (weaker towards the end with fadeOut), then returns to the start.
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var rnd = new System.Random();
            int n = Mathf.Max(1, vibrato);
            var points = new Vector3[n + 2];   // rest, n shakes, rest
            Vector3 dir = Vector3.right;
            for (int i = 1; i <= n; i++)
            {
                var jitter = new Vector3((float)rnd.NextDouble() * 2f - 1f, (float)rnd.NextDouble() * 2f - 1f, (float)rnd.NextDouble() * 2f - 1f);
                dir = (dir * -1f + jitter * (Mathf.Clamp(randomness, 0f, 180f) / 90f)).normalized;
                points[i] = dir * strength * (fadeOut ? 1f - (float)(i - 1) / n : 1f);
            }
            Quaternion start = Quaternion.identity;
            var tw = F(t, () => 0f, f =>
            {
                float k = Mathf.Clamp01(f) * (n + 1);
                int i = Mathf.Min((int)k, n);
                t.localRotation = start * Quaternion.Euler(points[i] + (points[i + 1] - points[i]) * (k - i));
            }, 1f, duration);
            var read = tw.capture;
            tw.capture = () => { start = t.localRotation; read(); };
            return tw;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }
}
