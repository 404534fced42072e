// Stand-in for the LeanTween tweening library: plain, not the package. A tween waits its delay and duration
// in game time, then sets its end value and calls its onComplete (one pass for ping-pong loops).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine,
    easeInOutSine, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack
}

public class LTDescr
{
    internal GameObject target;
    internal Action apply;
    internal Action onComplete;
    internal float start, delay, time;

    public LTDescr setEase(LeanTweenType easeType) => this;
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopPingPong(int loops) => this;
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject target, float time, Action apply)
    {
        var d = new LTDescr { target = target, time = time, apply = apply, start = Time.time };
        tweens.Add(d);
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(gameObject, time, () => gameObject.transform.position = to);
    public static LTDescr moveY(RectTransform rectTrans, float to, float time) =>
        Add(rectTrans.gameObject, time, () => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, to));
    /// <summary>To that angle around z.</summary>
    public static LTDescr rotate(RectTransform rectTrans, float to, float time) =>
        Add(rectTrans.gameObject, time, () => { Vector3 e = rectTrans.localEulerAngles; e.z = to; rectTrans.localEulerAngles = e; });
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(gameObject, time, () => gameObject.transform.localScale = to);
    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time) => Add(rectTrans.gameObject, time, () => rectTrans.sizeDelta = to);
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) => Add(canvasGroup.gameObject, time, () => canvasGroup.alpha = to);
    /// <summary>Drops the object's tweens, their onComplete not called.</summary>
    public static void cancel(GameObject gameObject) => tweens.RemoveAll(d => d.target == gameObject);

    // Run by EngineHost.Frame: tweens whose time is up end (those of destroyed objects are dropped).
    internal static void Advance()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            bool gone = d.target == null;
            if (!gone && Time.time + 1e-4f < d.start + d.delay + d.time) continue;
            tweens.Remove(d);
            if (gone) continue;
            try
            {
                d.apply();
                d.onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal static void Clear() => tweens.Clear();
}
