// Stand-in for LeanTween (Dented Pixel tween library): the static tween calls the game makes, run each frame by a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    private static LeanTween s_runner;

    // --- the runner ---

    private void Update()
    {
        if (s_runner != this)
            return;
        float dt = Time.deltaTime;
        // Tweens started during this pass (from callbacks) run from the next frame.
        LTDescr[] running = s_tweens.ToArray();
        foreach (LTDescr tween in running)
        {
            if (tween.Step(dt))
                s_tweens.Remove(tween);
        }
    }

    /// <summary>Creates the hidden runner on first use, and again after it was destroyed (engine reset), dropping tweens of the old world.</summary>
    private static LTDescr Add(LTDescr tween)
    {
        if (s_runner == null)
        {
            s_tweens.Clear();
            GameObject holder = new GameObject("~LeanTween");
            DontDestroyOnLoad(holder);
            s_runner = holder.AddComponent<LeanTween>();
        }
        s_tweens.Add(tween);
        return tween;
    }

    private static LTDescr Tween(LTDescr.TweenAction action, GameObject gameObject, float time)
    {
        LTDescr tween = new LTDescr();
        tween.action = action;
        tween.target = gameObject;
        tween.hasTarget = true;
        tween.trans = gameObject.transform;
        tween.rect = gameObject.transform as RectTransform;
        tween.time = time;
        return tween;
    }

    // --- moves ---

    /// <summary>World position.</summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.Move, gameObject, time);
        tween.to = to;
        return Add(tween);
    }

    /// <summary>UI element: anchoredPosition.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.CanvasMove, rectTrans.gameObject, time);
        tween.rect = rectTrans;
        tween.to = to;
        return Add(tween);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.MoveLocal, gameObject, time);
        tween.to = to;
        return Add(tween);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.MoveLocalY, gameObject, time);
        tween.to = new Vector3(to, 0f, 0f);
        return Add(tween);
    }

    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.MoveLocalZ, gameObject, time);
        tween.to = new Vector3(to, 0f, 0f);
        return Add(tween);
    }

    // --- rotations ---

    /// <summary>World Y angle, the short way round.</summary>
    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.RotateY, gameObject, time);
        tween.to = new Vector3(to, 0f, 0f);
        return Add(tween);
    }

    /// <summary>Local Euler angles, each the short way round.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.RotateLocal, gameObject, time);
        tween.to = to;
        return Add(tween);
    }

    /// <summary>Adds add degrees about the world axis.</summary>
    public static LTDescr rotateAround(RectTransform rectTrans, Vector3 axis, float add, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.RotateAround, rectTrans.gameObject, time);
        tween.to = new Vector3(axis.x * add, axis.y * add, axis.z * add);
        return Add(tween);
    }

    /// <summary>Adds add degrees about the local axis.</summary>
    public static LTDescr rotateAroundLocal(RectTransform rectTrans, Vector3 axis, float add, float time)
    {
        return rotateAroundLocal(rectTrans.gameObject, axis, add, time);
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.RotateAroundLocal, gameObject, time);
        tween.to = new Vector3(axis.x * add, axis.y * add, axis.z * add);
        return Add(tween);
    }

    // --- scale, alpha, colour ---

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.Scale, gameObject, time);
        tween.to = to;
        return Add(tween);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    /// <summary>CanvasGroup alpha when the element has one, else the alpha of its Graphics (itself and children).</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.CanvasAlpha, rectTrans.gameObject, time);
        tween.to = new Vector3(to, 0f, 0f);
        return Add(tween);
    }

    /// <summary>Colour of the element's Graphic.</summary>
    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.CanvasColor, rectTrans.gameObject, time);
        tween.toColor = to;
        return Add(tween);
    }

    // --- values and calls ---

    /// <summary>Runs a float from..to, reported through setOnUpdate(Action&lt;float&gt;).</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.ValueFloat, gameObject, time);
        tween.from = new Vector3(from, 0f, 0f);
        tween.to = new Vector3(to, 0f, 0f);
        return Add(tween);
    }

    /// <summary>Runs a colour from..to, reported through setOnUpdate(Action&lt;Color&gt;).</summary>
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.ValueColor, gameObject, time);
        tween.fromColor = from;
        tween.toColor = to;
        return Add(tween);
    }

    /// <summary>Calls back after delayTime seconds; tied to no object, so cancel(GameObject) does not stop it.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr tween = new LTDescr();
        tween.action = LTDescr.TweenAction.Callback;
        tween.time = delayTime;
        tween.setOnComplete(callback);
        return Add(tween);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        LTDescr tween = Tween(LTDescr.TweenAction.Callback, gameObject, delayTime);
        tween.setOnComplete(callback);
        return Add(tween);
    }

    /// <summary>Stops every tween on the object where it stands; their onComplete does not run.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null))
            return;
        foreach (LTDescr tween in s_tweens.ToArray())
        {
            if (tween.hasTarget && ReferenceEquals(tween.target, gameObject))
            {
                tween.done = true;
                s_tweens.Remove(tween);
            }
        }
    }
}
