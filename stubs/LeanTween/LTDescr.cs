// Stand-in for LeanTween's LTDescr (Dented Pixel tween library): one running tween, its fluent setters, and the per-frame step.
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal enum TweenAction
    {
        Move, CanvasMove, MoveLocal, MoveLocalY, MoveLocalZ,
        RotateY, RotateLocal, RotateAround, RotateAroundLocal,
        Scale, CanvasAlpha, CanvasColor, ValueFloat, ValueColor, Callback
    }

    private enum LoopType { None, Clamp, PingPong }

    // Completion tolerance: frame times summed in floats land a hair short of the exact total.
    private const float Epsilon = 1e-4f;

    internal TweenAction action;
    internal GameObject target;     // the tween stops silently once this is destroyed
    internal bool hasTarget;
    internal Transform trans;
    internal RectTransform rect;
    internal Vector3 from, to;      // single-axis tweens use .x only
    internal Color fromColor, toColor;
    internal float time;

    private float _delay;
    private float _elapsed;
    private bool _started;
    private int _direction = 1;
    private LoopType _loopType = LoopType.None;
    private int _loopCount;         // passes left; -1 forever; for ping-pong one pass = one leg
    private LeanTweenType _ease = LeanTweenType.linear;
    private Action _onComplete, _onStart;
    private Action<float> _onUpdateFloat;
    private Action<Color> _onUpdateColor;
    private Graphic[] _graphics;
    private CanvasGroup _canvasGroup;

    internal bool done;

    public LTDescr setEase(LeanTweenType easeType)
    {
        _ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        _onStart = onStart;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        _onUpdateColor = onUpdate;
        return this;
    }

    /// <summary>Restarts from the beginning each time it ends; forever unless setLoopCount limits it.</summary>
    public LTDescr setLoopClamp()
    {
        _loopType = LoopType.Clamp;
        if (_loopCount == 0)
            _loopCount = -1;
        return this;
    }

    /// <summary>Runs there and back; forever unless setLoopCount limits it (each leg counts one).</summary>
    public LTDescr setLoopPingPong()
    {
        _loopType = LoopType.PingPong;
        if (_loopCount == 0)
            _loopCount = -1;
        return this;
    }

    public LTDescr setLoopCount(int loopCount)
    {
        if (_loopType == LoopType.None)
            _loopType = LoopType.Clamp;
        _loopCount = loopCount;
        return this;
    }

    /// <summary>Advances by dt seconds; true once the tween is over (completed, cancelled or its object destroyed).</summary>
    internal bool Step(float dt)
    {
        if (done)
            return true;
        if (hasTarget && TargetGone())
        {
            done = true;
            return true;
        }
        if (!_started)
        {
            _delay -= dt;
            if (_delay > Epsilon)
                return false;
            dt = _delay < 0f ? -_delay : 0f;
            _started = true;
            Begin();
            if (_onStart != null)
                _onStart();
            if (done || (hasTarget && TargetGone()))
            {
                done = true;
                return true;
            }
        }

        _elapsed += dt;
        if (time > 0f && _elapsed < time - Epsilon)
        {
            float ratio = _elapsed / time;
            Apply(Ease(_ease, _direction > 0 ? ratio : 1f - ratio));
            return false;
        }

        // One pass is over.
        if (_loopType != LoopType.None && (_loopCount < 0 || _loopCount > 1))
        {
            if (_loopCount > 0)
                _loopCount--;
            _elapsed = time > 0f ? Math.Max(0f, _elapsed - time) : 0f;
            if (_loopType == LoopType.PingPong)
                _direction = -_direction;
            float ratio = time > 0f ? Math.Min(1f, _elapsed / time) : 0f;
            Apply(Ease(_ease, _direction > 0 ? ratio : 1f - ratio));
            return false;
        }

        Apply(Ease(_ease, _direction > 0 ? 1f : 0f));
        done = true;
        if (_onComplete != null)
            _onComplete();
        return true;
    }

    private bool TargetGone()
    {
        if (target == null)
            return true;
        return trans == null && action != TweenAction.ValueFloat && action != TweenAction.ValueColor && action != TweenAction.Callback;
    }

    /// <summary>Reads the start values when the tween actually starts (after its delay).</summary>
    private void Begin()
    {
        switch (action)
        {
            case TweenAction.Move:
                from = trans.position;
                break;
            case TweenAction.CanvasMove:
                // Only x and y are taken here and only anchoredPosition is written in Apply, so
                // the target's z is ignored, whereas LeanTween tweens anchoredPosition3D for a
                // RectTransform move.
                from = new Vector3(rect.anchoredPosition.x, rect.anchoredPosition.y, 0f);
                break;
            case TweenAction.MoveLocal:
                from = trans.localPosition;
                break;
            case TweenAction.MoveLocalY:
                from = new Vector3(trans.localPosition.y, 0f, 0f);
                break;
            case TweenAction.MoveLocalZ:
                from = new Vector3(trans.localPosition.z, 0f, 0f);
                break;
            case TweenAction.RotateY:
                from = trans.eulerAngles;
                to = new Vector3(ClosestAngle(from.y, to.x), 0f, 0f);
                break;
            case TweenAction.RotateLocal:
                from = trans.localEulerAngles;
                to = new Vector3(ClosestAngle(from.x, to.x), ClosestAngle(from.y, to.y), ClosestAngle(from.z, to.z));
                break;
            case TweenAction.RotateAround:
                from = trans.eulerAngles;
                break;
            case TweenAction.RotateAroundLocal:
                from = trans.localEulerAngles;
                break;
            case TweenAction.Scale:
                from = trans.localScale;
                break;
            case TweenAction.CanvasAlpha:
                _canvasGroup = trans.GetComponent<CanvasGroup>();
                if (_canvasGroup != null)
                {
                    from = new Vector3(_canvasGroup.alpha, 0f, 0f);
                }
                else
                {
                    _graphics = trans.GetComponentsInChildren<Graphic>(true);
                    Graphic own = trans.GetComponent<Graphic>();
                    if (own == null && _graphics.Length > 0)
                        own = _graphics[0];
                    from = new Vector3(own != null ? own.color.a : 1f, 0f, 0f);
                }
                break;
            case TweenAction.CanvasColor:
                Graphic graphic = trans.GetComponent<Graphic>();
                _graphics = graphic != null ? new Graphic[] { graphic } : new Graphic[0];
                fromColor = graphic != null ? graphic.color : toColor;
                break;
        }
    }

    private void Apply(float r)
    {
        switch (action)
        {
            case TweenAction.Move:
                trans.position = LerpVector(from, to, r);
                break;
            case TweenAction.CanvasMove:
                rect.anchoredPosition = new Vector2(Lerp(from.x, to.x, r), Lerp(from.y, to.y, r));
                break;
            case TweenAction.MoveLocal:
                trans.localPosition = LerpVector(from, to, r);
                break;
            case TweenAction.MoveLocalY:
            {
                Vector3 p = trans.localPosition;
                trans.localPosition = new Vector3(p.x, Lerp(from.x, to.x, r), p.z);
                break;
            }
            case TweenAction.MoveLocalZ:
            {
                Vector3 p = trans.localPosition;
                trans.localPosition = new Vector3(p.x, p.y, Lerp(from.x, to.x, r));
                break;
            }
            case TweenAction.RotateY:
                trans.eulerAngles = new Vector3(from.x, Lerp(from.y, to.x, r), from.z);
                break;
            case TweenAction.RotateLocal:
                trans.localEulerAngles = LerpVector(from, to, r);
                break;
            case TweenAction.RotateAround:
                // to = axis * angle: the rotation added over the whole tween (about a principal axis, as the game uses).
                trans.eulerAngles = new Vector3(from.x + to.x * r, from.y + to.y * r, from.z + to.z * r);
                break;
            case TweenAction.RotateAroundLocal:
                trans.localEulerAngles = new Vector3(from.x + to.x * r, from.y + to.y * r, from.z + to.z * r);
                break;
            case TweenAction.Scale:
                trans.localScale = LerpVector(from, to, r);
                break;
            case TweenAction.CanvasAlpha:
            {
                float a = Lerp(from.x, to.x, r);
                if (_canvasGroup != null)
                {
                    _canvasGroup.alpha = a;
                }
                else
                {
                    foreach (Graphic g in _graphics)
                    {
                        if (g == null)
                            continue;
                        Color c = g.color;
                        g.color = new Color(c.r, c.g, c.b, a);
                    }
                }
                break;
            }
            case TweenAction.CanvasColor:
                foreach (Graphic g in _graphics)
                {
                    if (g != null)
                        g.color = LerpColor(fromColor, toColor, r);
                }
                break;
            case TweenAction.ValueFloat:
                if (_onUpdateFloat != null)
                    _onUpdateFloat(Lerp(from.x, to.x, r));
                break;
            case TweenAction.ValueColor:
                if (_onUpdateColor != null)
                    _onUpdateColor(LerpColor(fromColor, toColor, r));
                break;
        }
    }

    private static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    private static Vector3 LerpVector(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
    }

    private static Color LerpColor(Color a, Color b, float t)
    {
        return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
    }

    /// <summary>The target angle moved by whole turns so the rotation takes the short way.</summary>
    private static float ClosestAngle(float fromAngle, float toAngle)
    {
        float delta = (toAngle - fromAngle) % 360f;
        if (delta > 180f)
            delta -= 360f;
        else if (delta < -180f)
            delta += 360f;
        return fromAngle + delta;
    }

    /// <summary>Robert Penner's easing equations: progress t in 0..1 to eased progress.</summary>
    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return -t * (t - 2f);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
            case LeanTweenType.easeInCirc:
                return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
            case LeanTweenType.easeOutCirc:
                return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeOutBack:
            {
                const float s = 1.70158f;
                float u = t - 1f;
                return u * u * ((s + 1f) * u + s) + 1f;
            }
            case LeanTweenType.easeOutBounce:
                return OutBounce(t);
            case LeanTweenType.easeInBounce:
                return 1f - OutBounce(1f - t);
            case LeanTweenType.easeOutElastic:
            {
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                const float p = 0.3f, s = p / 4f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / p)) + 1f;
            }
            case LeanTweenType.easeInElastic:
            {
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                const float p = 0.3f, s = p / 4f;
                float u = t - 1f;
                return -(float)(Math.Pow(2, 10 * u) * Math.Sin((u - s) * (2 * Math.PI) / p));
            }
            case LeanTweenType.easeInOutElastic:
            {
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                const float p = 0.3f * 1.5f, s = p / 4f;
                float u = 2f * t - 1f;
                if (u < 0f)
                    return -0.5f * (float)(Math.Pow(2, 10 * u) * Math.Sin((u - s) * (2 * Math.PI) / p));
                return 0.5f * (float)(Math.Pow(2, -10 * u) * Math.Sin((u - s) * (2 * Math.PI) / p)) + 1f;
            }
            default:
                return t;
        }
    }

    private static float OutBounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d)
            return n * t * t;
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
